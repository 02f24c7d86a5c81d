/*
 * Pooled floating text label: Setup sets its string, and its CanvasGroup alpha is 0 after Awake
 * and on release and 1 on fetch, so it shows only while in use.
 */
using UnityEngine;
using UnityEngine.UI;
using GartaLin.Utils;

namespace GartaLin.Classes
{
	public class FloatTextEntity : Entity
	{
		private Text textMesh;
		private CanvasGroup canvasGroup;
		
		public FloatTextEntity()
		{
		}
		
		public override void Awake()
		{
			base.Awake();

			textMesh = GetComponentInChildren<Text>();
			canvasGroup = GetComponent<CanvasGroup>();
			canvasGroup.alpha = 0;
		}

		public void Setup(string text)
		{
			textMesh.text = text;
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
