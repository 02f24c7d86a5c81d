/*
 * A UI resource counter with an icon, a text and star particle effects. Awake finds the children
 * by name, stops the particles and records the text colour as the default. PunchColor pulses the
 * scale and briefly tints the text to a colour and back.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin
{
	public class UIResourceSlot : UIEntity 
	{
		public Color defaultColor;
		public ParticleSystem[] pSystems;
		
		private Image image;
		private Text text;
		public Resource.eType rType;
		
		public override void Awake()
		{
			this.image = this.transform.Find("Image").GetComponent<Image>();
			this.text = this.transform.Find("Text").GetComponent<Text>();
			// Replaces any particle systems assigned in the inspector with those found under
			// fx-stars-bonus.
			this.pSystems = this.transform.Find("fx-stars-bonus").GetComponentsInChildren<ParticleSystem>();

			this.StopEmission();
			
			// The colour set in the editor is recorded so that every tint returns to it.
			this.defaultColor = this.text.color;
		}

		public void SetIcon(string path)
		{
			this.image.sprite = Utils.SpriteDatabase.GetSprite(path);
		}

		public void SetText(string txt)
		{
			this.text.text = txt;
		}

		public virtual void StartEmission()
		{
			for (int i = 0; i < this.pSystems.Length; i++)
			{
				// Each system is cleared and restarted through Simulate before playing, so old
				// particles do not carry over.
				this.pSystems[i].Clear(true);
				
				this.pSystems[i].Simulate(0.0001f, true, true);
				
				this.pSystems[i].Play(true);
			}
		}
		
		public virtual void StopEmission()
		{
			for (int i = 0; i < this.pSystems.Length; i++)
			{
				this.pSystems[i].Stop(true);
			}
		}

		public void PunchColor(Color c)
		{
			iTween.PunchScale(this.gameObject, iTween.Hash("amount", Vector3.one * 0.2f));
			
			// Two 0.3 second colour tweens run one after the other: toward c, then back to the
			// default after a 0.3 second delay, so the tint lasts 0.6 seconds.
			iTween.ValueTo(this.gameObject, iTween.Hash("onupdate", "OnColorTween", "time", 0.3f, "from", this.defaultColor, "to", c));
			iTween.ValueTo(this.gameObject, iTween.Hash("delay", 0.3f, "onupdate", "OnColorTween", "time", 0.3f, "from", c, "to", this.defaultColor));
		}

		/// <summary>
		/// iTween calls this by its name in the onupdate parameter, so renaming it silently stops
		/// the colour tween.
		/// </summary>
		public void OnColorTween(Color value)
		{
			this.text.color = value;
		}
	}
}
