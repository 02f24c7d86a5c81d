/*
 * Drops pooled spell stars into the scene. A ThrowStarsCmd spawns one star per count at its
 * position, but only when the level has spell slots, and SECRET_1 equipment adds two more. Each
 * star is fetched from the pool registered for original, set to the SPELL type and tracked until
 * ReturnStar gives it back. Scene unload forgets the tracked stars without releasing them to the
 * pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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

	public class ThrowStarsCmd
	{
		public Vector3 position;
		public int count;
	}

    public class StarGeneratorService : SystemServiceMonoBehavior
    {
		[Inject]
		public PoolService poolService;
		[Inject]
		public LevelRuleController levelRuleController;
		[Inject]
		public SpellService spellService;
		[Inject]
		public EquipmentService equipmentService;

		private List<StarResourceEntity> entities = new List<StarResourceEntity> ();

		public StarResourceEntity original;

		private float dropChance;
		private float dropHitChance;
		private float scoreChance;
		private float daytimeChance;
		private float leveltimeChance;

		private float spellChance;

        public override void Setup()
        {
            base.Setup();

            // Registers the prefab with the pool under a count of 0; the throw methods fetch it
            // back by original.name.
            poolService.Register(original, 0);
            //Очистка списка при выходе из уровня
            this.OnEvent <SceneLoaderEvent>().Where(x => x.State == SceneState.Unloaded).Subscribe(
			        (x) =>
			        {
				        entities.Clear ();
                    });

            


			this.OnEvent<ThrowStarsCmd> ().Subscribe (
				(x) => 
				{
					if (spellService.IsHaveAnySpell()) 
					{
						int count = x.count;

						// For example, a count of 3 with SECRET_1 throws 5 stars.
						if (equipmentService.GetCurrentEquipment () == EquipmentService.eEquipmentType.SECRET_1) {
							count += 2;
						}

						for (int i = 0; i < count; i++) 
						{
							ThrowStars (x.position);
						}
					}
				});
        }

		/// <summary>
		/// Works like the position overload, but drops the star from the target's FX position.
		/// </summary>
		public void ThrowStars (ResourceMapEntity target)
		{
            StarResourceEntity entity = poolService.Fetch(original.name) as StarResourceEntity;

            entity.starType = StarResourceEntity.eStarType.SPELL;

			//появление(?) звёздочек спелов
			entity.DropFrom (target.GetFXPosition());

			entities.Add (entity);
		}

		public void ThrowStars(Vector3 position)
		{
			StarResourceEntity entity = poolService.Fetch(original.name) as StarResourceEntity;

			entity.starType = StarResourceEntity.eStarType.SPELL;

			//появление(?) звёздочек спелов
			entity.DropFrom(position);

			entities.Add(entity);
		}

		/// <summary>
		/// Takes a star produced by the throw methods, removes it from tracking and puts it back in
		/// the pool.
		/// </summary>
		public void ReturnStar (StarResourceEntity entity)
		{
			entities.Remove (entity);
			poolService.Release (entity);

		}
	}
}
