/*
 * When its task finishes, unlocks this entity's equipment type, passing whether that type was
 * still locked, and then runs the base finish handling.
 */
using System.ComponentModel;
using uFrame.Kernel;
using uFrame.IOC;
using UnityEngine;
using GartaLin.Services;

namespace GartaLin.Classes
{
	public class EquipmentEntity : ResourceMapEntityFlying
	{
		public EquipmentService.eEquipmentType equipmentType;
		
		public EquipmentEntity()
		{
		}

		public override void OnTaskFinished()
		{
			EquipmentService svc = uFrameKernel.Container.Resolve<EquipmentService>();
			svc.UnlockEquipment(equipmentType, !svc.IsEquipmentUnlocked(equipmentType));
			base.OnTaskFinished();
		}
	}
}
