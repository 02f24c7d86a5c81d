/*
 * Represents a building that spawns a resource pickup object beside itself each time its task
 * finishes, up to count times, instead of granting produce. KernelLoaded resolves the equipment
 * service, gathers the child transforms as visual states and shows child 0; child 1 is shown once
 * the uses run out. The most recent spawned object is kept in producedResource. While that object
 * is active, hovering is ignored and clicking publishes an arrow hint pointing at it. A new task
 * can therefore only start after the previous pickup is gone or inactive.
 */
using System;
using GartaLin.Interfaces;
using GartaLin.Services;
using UnityEngine;

namespace GartaLin.Classes
{
    public class MineProducingBuilding : ResourceMapEntity
    {
        /// <summary>
        /// Uses left. Each finished task that has produce lowers it by one, and hover, click and
        /// IsWorkAvailable all refuse work once it reaches zero.
        /// </summary>
        public int count = 3;
        
        /// <summary>
        /// When set, each finish spawns a single UPGRADE pickup instead of the produced type.
        /// </summary>
        public bool giveToolbox;

        private EquipmentService equipmentService;

        private Transform[] stateTransforms;

        private GameObject producedResource;

        [HideInInspector]
        public Vector3 producePoint;

        public MineProducingBuilding()
            : base()
        {

        }

        public override void Awake()
        {
            base.Awake();

            this.deactivateOnFinished = false;
            this.removeFromPathOnFinished = false;
        }

        public virtual void InitializeStates()
        {
            this.stateTransforms = new Transform[this.transform.childCount];
            for (int i = 0; i < this.stateTransforms.Length; ++i)
            {
                this.stateTransforms[i] = this.transform.GetChild(i);
                this.stateTransforms[i].gameObject.SetActive(false);
            }
        }

        public virtual void SetState(int idx)
        {
            for (int i = 0; i < stateTransforms.Length; ++i)
            {
                stateTransforms[i].gameObject.SetActive(i == idx);
            }
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();

            // Resolved here, so OnTaskFinished depends on KernelLoaded having run before any task
            // finishes.
            equipmentService = uFrame.Kernel.uFrameKernel.Container.Resolve<EquipmentService>();

            this.InitializeStates();
            this.SetState(0);
        }

        public override void OnInputEnter()
        {
            if (this.producedResource == null || !this.producedResource.gameObject.activeSelf)
            {
                if (this.count > 0)
                    base.OnInputEnter();
            }
        }

        public override bool IsWorkAvailable()
        {
            return this.count > 0 && base.IsWorkAvailable();
        }

        public override void OnInputDown()
        {
            if (this.count > 0)
            {
                if (this.producedResource == null || !this.producedResource.gameObject.activeSelf)
                {
                    if (this.IsWorkAvailable() == true)
                    {
                        base.OnInputDown();
                    }
                }
                else
                {
                    // A pickup from the last finish is still active, so the click points the
                    // player to it instead of starting new work.
                    this.Publish(new ShowArrowCmd() { target = this.producedResource.GetComponent<IHintable>() });
                }
            }
        }

        public override Resource[] GetProduce()
        {
            // Reports no produce; output reaches the player only through the object Spawn creates
            // in OnTaskFinished.
            return new Resource[0];
        }

        public override void OnTaskFinished()
        {
            base.OnTaskFinished();

            if (this.produce != null && this.produce.Length > 0)
            {
                Resource.eType resourceType = Resource.eType.FOOD;
                // SECRET means ResourceManager picks the type at finish time; any other type is
                // used as given. FOOD is only the starting value before that choice is made.
                if (this.produce[0].Type == Resource.eType.SECRET)
                {
                    ResourceManager resourceManager = uFrame.Kernel.uFrameKernel.Container.Resolve<ResourceManager>();
                    resourceType = resourceManager.GetSecretResourceType();
                }
                else
                {
                    resourceType = this.produce[0].Type;
                }

                this.count--;

                if (this.giveToolbox)
                {
                    this.producedResource = this.Spawn(Resource.eType.UPGRADE, 1);

                }
                else
                {
                    // Spawns 3 units, or 5 while the current equipment is COOL_DOG; Spawn maps
                    // these counts to the _big and _very_big prefabs.
                    this.producedResource = this.Spawn(resourceType, 3 + (equipmentService.GetCurrentEquipment() == EquipmentService.eEquipmentType.COOL_DOG ? 2 : 0));
                }

                // With the default count of 3, this is reached on the third finish, and child 1
                // then marks the building as used up.
                if (this.count <= 0)
                {
                    this.SetState(1);
                }
            }
        }

        public virtual GameObject Spawn(Resource.eType type, int count)
        {
            // The prefab name is the lower-cased type plus a size suffix: 1 adds nothing, 2 adds
            // _middle, 3 adds _big and any other count adds _very_big. UPGRADE with 1 gives
            // upgrade, and FOOD with 5 gives food_very_big.
            string resourceName = type.ToString().ToLower();
            if (count == 1)
            {

            }
            else if (count == 2)
            {
                resourceName += "_middle";
            }
            else if (count == 3)
            {
                resourceName += "_big";
            }
            else
            {
                resourceName += "_very_big";
            }

            // Loads the prefab of that name from SimpleResources inside a Resources folder and
            // instantiates a copy.
            var newResourceGO = GameObject.Instantiate(Resources.Load("SimpleResources/" + resourceName)) as GameObject;
            // Sent without DontRequireReceiver, so the prefab is expected to have a component that
            // handles OnSceneLoaded.
            newResourceGO.SendMessage("OnSceneLoaded");

            // Placed under the building's own parent, as a sibling, so it is not counted among
            // this building's children.
            newResourceGO.transform.parent = this.transform.parent;
            newResourceGO.transform.position = this.transform.position + producePoint;

            iTween.PunchScale(newResourceGO, iTween.Hash("amount", Vector3.one * 0.3f));
            newResourceGO.gameObject.SendMessage("PunchHighlight", SendMessageOptions.DontRequireReceiver);

            this.Publish(new PlayFXCmd() { fxName = "fx-barrier-small-fin", position = this.transform.position });

            return newResourceGO;
        }
    }
}
