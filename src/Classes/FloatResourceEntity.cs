/*
 * Pooled floating label that shows a resource amount with its icon. Its CanvasGroup keeps it
 * invisible until it is fetched from the pool, and it becomes invisible again on release.
 */
using UnityEngine;
using UnityEngine.UI;
using GartaLin.Utils;

namespace GartaLin.Classes
{
	public class FloatResourceEntity : Entity
	{
		private Text textMesh;
		private Image sprite;
		private CanvasGroup canvasGroup;
		
		public FloatResourceEntity()
		{
		}
		
		public override void Awake()
		{
			base.Awake();

			textMesh = GetComponentInChildren<Text>();
			sprite = transform.Find("Image").GetComponentInChildren<Image>();
			canvasGroup = GetComponent<CanvasGroup>();
			canvasGroup.alpha = 0;
		}

		/// <summary>
		/// The text is the prefix followed by the count, so prefix "+" and count 5 give "+5"; the
		/// icon path uses the lowercased type name.
		/// </summary>
		public void Setup(Resource resource, Color color, string prefix)
		{
			textMesh.text = prefix + resource.Count.ToString();
			textMesh.color = color;
			sprite.sprite = SpriteDatabase.GetSprite("Icons/SimpleResources/" + resource.Type.ToString().ToLower());
		}

		public override void OnPoolFetch()
		{
			base.OnPoolFetch();
			canvasGroup.alpha = 1;
		}

		public override void OnPoolRelease()
		{
			base.OnPoolRelease();
			canvasGroup.alpha = 0;
		}
	}
}
