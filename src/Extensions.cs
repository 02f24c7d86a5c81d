/*
 * Unity helper extensions for shader highlight sweeps on sprites and UI images, array removal,
 * entry-point lookups that fall back when no MapEntity is present, and renderer toggling. Each
 * highlight method gathers the materials under an object and runs a coroutine on the caller. That
 * coroutine sweeps the highlight across the materials, fading it in and then out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin
{
	public static class Extensions
	{
		public static void AnimateShaderHighlight(this MonoBehaviour self)
		{
			SpriteRenderer[] renderers = self.gameObject.GetComponentsInChildren<SpriteRenderer>();
			Material[] materials = new Material[renderers.Length];
			for (int i = 0; i < materials.Length; i++)
			{
				// Reading SpriteRenderer.material gives each renderer its own material instance,
				// so the sweep affects only this object.
				materials[i] = renderers[i].material;
			}
			self.StartCoroutine(_AnimateShaderHighlight(renderers, materials));
		}

		public static void UIShaderHighlightInitialize(this MonoBehaviour self)
		{
			Image[] renderers = self.gameObject.GetComponentsInChildren<Image>();
			for (int i = 0; i < renderers.Length; i++)
			{
				// Each Image gets its own material copy, so highlight values set later do not
				// change other images that shared the material.
				renderers[i].material = UnityEngine.Object.Instantiate(renderers[i].material);

				// Set sprite bounds
				if (renderers[i].sprite != null)
				{
					Rect rect = renderers[i].sprite.textureRect;
					int textureWidth = renderers[i].sprite.texture.width;
					int textureHeight = renderers[i].sprite.texture.height;

					// Bounds are the sprite's rect within its texture as fractions; x 64 and width
					// 32 in a 256-wide texture give 0.25 and 0.125.
					renderers[i].material.SetVector("_SpriteBounds",
						new Vector4(rect.xMin / textureWidth, rect.yMin / textureHeight, rect.width / textureWidth, rect.height/textureHeight));
				}

				renderers[i].material.SetFloat("_HighlightVisibility", 0);
				renderers[i].material.SetFloat("_HighlightU", 0);
			}
		}
		
		public static void AnimateUIShaderHighlight(this MonoBehaviour self)
		{
			Image[] renderers = self.gameObject.GetComponentsInChildren<Image>();
			Material[] materials = new Material[renderers.Length];
			for (int i = 0; i < materials.Length; i++)
			{
				materials[i] = renderers[i].material;
			}
			self.StartCoroutine(_AnimateUIShaderHighlight(materials));
		}

		public static IEnumerator _AnimateUIShaderHighlight(Material[] materials)
		{
			yield return null;
			float timeout = 1f;

			float maxTimeout = 1f;
			while (timeout > 0f)
			{
				float progress = 1f - timeout / maxTimeout;

				for (int i = 0; i < materials.Length; i++)
				{
					if (materials[i].HasProperty("_HighlightTexture"))
					{
						// Visibility peaks mid-sweep: progress 0 and 1 give 0, and progress 0.5
						// gives 1.
						materials[i].SetFloat("_HighlightVisibility", 1 - Mathf.Abs(progress - 0.5f) * 2);
						materials[i].SetFloat("_HighlightU", -progress * 0.4f);
						materials[i].SetFloat("_HighlightV", progress * 1.2f - 0.5f);
					}
				}
				// Scaling time by 0.6 stretches the sweep to about 1.67 seconds.
				timeout -= Time.deltaTime * 0.6f;
				
				yield return null;
				// Visibility is reset to 0 after each frame's yield, so it ends at 0 when the loop
				// finishes.
				for (int i = 0; i < materials.Length; i++)
				{
					if (materials[i].HasProperty("_HighlightTexture"))
					{
						materials[i].SetFloat("_HighlightVisibility", 0);
					}
				}
			}
		}
		
		public static IEnumerator _AnimateShaderHighlight(SpriteRenderer[] renderers, Material[] materials)
		{
			yield return null;
			float timeout = 1f;

			float maxTimeout = 1f;
			while (timeout > 0f)
			{
				float progress = 1f - timeout / maxTimeout;

				for (int i = 0; i < materials.Length; i++)
				{
					if (materials[i].HasProperty("_HighlightTexture") && renderers[i].sprite != null)
					{
						// Set sprite bounds
						Rect rect = renderers[i].sprite.textureRect;
						int textureWidth = renderers[i].sprite.texture.width;
						int textureHeight = renderers[i].sprite.texture.height;

						materials[i].SetVector("_SpriteBounds",
							new Vector4(rect.xMin / textureWidth, rect.yMin / textureHeight, rect.width / textureWidth, rect.height/textureHeight));

						materials[i].SetFloat("_HighlightVisibility", 1 - Mathf.Abs(progress - 0.5f) * 2);
						materials[i].SetFloat("_HighlightU", -progress * 0.2f);
						materials[i].SetFloat("_HighlightV", progress - 0.5f);
					}
				}
				// This sweep runs in real time, taking about one second.
				timeout -= Time.deltaTime;
				
				yield return null;
			}
		}
		
		public static T[] RemoveFromArray<T>(this T[] original, T itemToRemove)
		{
			// Only the first matching element is removed; if the item is absent, the same array
			// instance is returned unchanged.
			int index = Array.IndexOf(original, itemToRemove);
			if (index == -1)
			{
				return original;
			}
    
			List<T> list = new List<T>(original);
			list.RemoveAt(index);
			return list.ToArray();
		}
		
		public static Vector3 GetEntryPoint(this GameObject gameObject, int idx)
		{
			MapEntity entity = gameObject.GetComponent<MapEntity>();

			if (entity != null)
			{
				return entity.GetEntryPoint(idx);
			}
			
			// Objects without a MapEntity use their own position for any entry index.
			return gameObject.transform.position;
		}

		public static bool HaveEntryPoint(this GameObject gameObject, int idx)
		{
			MapEntity entity = gameObject.GetComponent<MapEntity>();

			if (entity != null)
			{
				return entity.HaveEntryPoint(idx);
			}
				
			return false;
		}

		// Toggles all components with specified component type
		public static void ToggleComponents<T>(this GameObject gameObject, bool flag) where T:Renderer
		{
			// Covers renderers on this object and on its active children.
			T[] renderers = gameObject.GetComponentsInChildren<T>();
			for (int i = 0; i < renderers.Length; i++)
			{
				renderers[i].enabled = flag;
			}
		}
	}
}
