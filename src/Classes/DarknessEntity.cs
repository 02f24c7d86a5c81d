/*
 * Darkness overlay that can be hidden and shown. Hide stops emission on all child particle
 * systems, disables the collider and sets the fade target to 0; Show reverses each of these.
 * Update eases the sprite alpha toward the target.
 */
using UnityEngine;
using UnityEngine.UI;
using uFrame.Kernel;
using GartaLin.Services;
using GartaLin.Utils;

namespace GartaLin.Classes
{
	public class DarknessEntity : MapEntity
	{
		private ParticleSystem[] particleSystems;
		private ParticleSystem.EmissionModule[] emissionModules;
		public bool enableAutoAlign;
		private float targetAlpha = 1;
		private float currentAlpha = 1;
		private SpriteRenderer sprite;
		private Collider2D collider;
		
		public DarknessEntity()
		{
		}
		
		public override void Awake()
		{
			base.Awake();
			particleSystems = GetComponentsInChildren<ParticleSystem>();
			
			// EmissionModule is a struct that writes through to its particle system, so the stored
			// copies let Hide and Show toggle emission without fetching the modules again.
			emissionModules = new ParticleSystem.EmissionModule[particleSystems.Length];
			for (int i = 0; i < particleSystems.Length; i++)
			{
				emissionModules[i] = particleSystems[i].emission;
			}
			
			sprite = GetComponentInChildren<SpriteRenderer>();
			collider = GetComponent<Collider2D>();
			isNeedAutoalign = enableAutoAlign;
			
			Vector3 pos = transform.position;
			pos.z = -1000;
			transform.position = pos;
		}

		public void Hide()
		{
			for (int i = 0; i < emissionModules.Length; i++)
			{
				emissionModules[i].enabled = false;
			}

			targetAlpha = 0;
			collider.enabled = false;
		}
		
		public void Show()
		{
			for (int i = 0; i < emissionModules.Length; i++)
			{
				emissionModules[i].enabled = true;
			}
			
			targetAlpha = 1;
			collider.enabled = true;
		}

		public override void Update()
		{
			base.Update();

			if (targetAlpha != currentAlpha)
			{
				// Lerping by deltaTime*5 closes a share of the gap each frame, about 8% at 60 fps,
				// which gives an easing fade rather than a fixed-rate one.
				currentAlpha = Mathf.Lerp(currentAlpha, targetAlpha, Time.deltaTime * 5);
				sprite.color = new Color(1, 1, 1, currentAlpha);
			}
		}
	}
}
