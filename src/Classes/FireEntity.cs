/*
 * Fire that can only be worked once a well is usable. When work is available, a tap proceeds as a
 * normal repair if no Well-tagged object exists or the well's level is above 0. Otherwise the well
 * is pulsed and highlighted, and a hint saying the well is needed is shown instead.
 */
using GartaLin.Classes;
using GartaLin.Classes.Pool;
using GartaLin.Interfaces;
using GartaLin.Services;
using UnityEngine;
using GartaLin.Utils;

namespace GartaLin.Classes
{
	public class FireEntity : ResourceRepairable
	{
		public FireEntity()
		{
		}

		public override void OnInputDown()
		{
			if (IsWorkAvailable())
			{
				GameObject well = GameObject.FindGameObjectWithTag("Well");
				if (well == null || well.GetComponent<ResourceRepairable>().level > 0)
				{
					base.OnInputDown();
				}
				else
				{
					if (well != null)
					{
						well.SendMessage("PunchHighlight", SendMessageOptions.DontRequireReceiver);
						iTween.PunchScale(well, iTween.Hash("amount", Vector3.one * 0.1f));
					}

					Publish(new ShowHintCmd()
					{
						target = GetComponent<IHintable>(),
						overrideHeader = TR._("hint.default.requirewell"),
						workerType = GetComponent<ITaskTarget>().GetWorkerType(),
						showRequire = false,
						showDescription = false,
						showProduce = false,
						click = true,
						showWillProduce = false,
						headerColor = new Color(188f / 255f, 11f / 255f, 11f / 255f)
					});
				}
			}
		}
	}
}
