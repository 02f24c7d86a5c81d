/*
 * Points the player at the main building at level start. If a MainBuilding exists when the service
 * is set up, each LevelGameStart publishes an arrow on it for 4 s at 1.5 scale. The building is
 * looked up only once, so one created after setup gets no arrow.
 */
using UnityEngine;
using System;
using GartaLin.Classes;
using uFrame.IOC;
using uFrame.Kernel;
using System.Xml.Serialization;
using UniRx;
using GartaLin;
using Container = GartaLin.Container;
using GartaLin.Components;
using Random = UnityEngine.Random;

namespace GartaLin.Services
{
	//Сервис отвечает за взаимодействие между классами
    public class StartHighlightService : SystemServiceMonoBehavior
    {
        public override void Setup()
        {
            base.Setup();

            MainBuilding building = GameObject.FindObjectOfType<MainBuilding>();

            if (building != null)
            {
                this.OnEvent<BriefingEndEvent> ().Subscribe (
                    (x) => 
                    {
                    });



                this.OnEvent <LevelGameStart>().Subscribe(
                    (x) =>
                    {
                        Publish(new ShowArrowCmd()
                        {
                            target = building,
                            timeout = 4,
                            scale = 1.5f
                        });
                    });
            }
        }
    }
}
