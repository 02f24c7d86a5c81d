/*
 * Shows pooled markers over task targets in response to commands. ShowTaskMarkerCmd places a
 * normal or alternate marker, HideTaskMarkerCmd returns one to the pool, and
 * ShowTaskMarkerErrorCmd places an error marker that Update releases once the marker reports it is
 * done. Both marker lists match targets by reference. Scene unload empties the lists without
 * releasing their entities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GartaLin.Classes;
using UnityEngine;
using uFrame.IOC;
using uFrame.Kernel;
using System.Xml.Serialization;
using UniRx;
using GartaLin;

namespace GartaLin.Services
{
	//Сервис отвечает за взаимодействие между классами
    

    public class ShowTaskMarkerErrorCmd
    {
        public ITaskTarget target;
    }

	public class ShowTaskMarkerCmd
	{
        public ITaskTarget target;
		public bool isNormal = true;
	}

    public class HideTaskMarkerCmd
    {
        public ITaskTarget target;
    }

    public class TaskMarkerService : SystemServiceMonoBehavior
    {
		[Inject]
		public PoolService poolService;

        private List<TaskMarkerEntity> taskMarkers = new List<TaskMarkerEntity>();
        private List<TaskMarkerNoEntity> taskMarkerErrors = new List<TaskMarkerNoEntity>();

		public TaskMarkerEntity original;
        public TaskMarkerNoEntity originalError;

        public override void Setup()
        {
            base.Setup();
            // Both prefabs are registered with a count of 5; markers are later fetched by the
            // prefab's name.
            poolService.Register (original, 5);
            poolService.Register(originalError, 5);

            this.OnEvent<ShowTaskMarkerErrorCmd>().Subscribe(
                (x) =>
                {
                    ShowErrorMarker(x.target);
                });

            this.OnEvent<ShowTaskMarkerCmd>().Subscribe(
                (x) => 
                {
					ShowMarker(x.target, x.isNormal);
                });

            this.OnEvent<HideTaskMarkerCmd>().Subscribe(
                (x) =>
                {
                    HideMarker(x.target);
                });

            this.OnEvent<SceneLoaderEvent>().Where(x => x.State == SceneState.Unloaded).Subscribe(
                (x) =>
                {
                    taskMarkers.Clear();
                    taskMarkerErrors.Clear();
                });
        }

        /// <summary>
        /// Each call adds a new marker, even for a target that already has one.
        /// </summary>
        void ShowMarker (ITaskTarget target, bool isNormal = true)
        {
            TaskMarkerEntity entity = poolService.Fetch (original.name) as TaskMarkerEntity;
            entity.transform.position = target.GetTaskMarkerPosition ();
            entity.target = target;

			entity.SetNormal (isNormal);

            taskMarkers.Add (entity);
        }

        void ShowErrorMarker(ITaskTarget target)
        {
            TaskMarkerNoEntity entity = poolService.Fetch(originalError.name) as TaskMarkerNoEntity;
            entity.transform.position = target.GetTaskMarkerPosition();
            entity.target = target;

            taskMarkerErrors.Add(entity);
        }

        public void Update ()
        {
            // Releases one finished error marker per frame; the break also keeps the index valid
            // after RemoveAt.
            if (taskMarkerErrors.Count > 0)
            {
                for (int i = 0; i < taskMarkerErrors.Count; i++)
                {
                    if (taskMarkerErrors[i].IsNeedRelease())
                    {
                        poolService.Release(taskMarkerErrors[i]);
                        taskMarkerErrors.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Releases only the first marker for the target, so a target shown twice needs two hides;
        /// a target with no marker is left alone.
        /// </summary>
        void HideMarker (ITaskTarget target)
        {
            for (int i = 0; i < taskMarkers.Count; i++)
            {
                if(taskMarkers[i].target == target)
                {
                    poolService.Release(taskMarkers[i]);
                    taskMarkers.RemoveAt(i);
                    break;
                }
            }
        }

        /// <summary>
        /// Updates every marker whose target is the task's target. Task here resolves to
        /// GartaLin.Task, which takes precedence over the System.Threading.Tasks import.
        /// </summary>
        public void SetMarkerIndex(Task task, int idx)
        {
            for (int i = 0; i < taskMarkers.Count; i++)
            {
                if (taskMarkers[i].target == task.target)
                {
                    taskMarkers[i].SetIndex(idx);
                }
            }
        }

        public bool HaveMarker (ITaskTarget target)
        {
            for (int i = 0; i < taskMarkers.Count; i++)
            {
                if (taskMarkers[i].target == target)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
