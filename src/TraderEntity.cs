/*
 * An NPC trader that stays enabled after interaction. Once its config loads, it shows its trade on
 * an optional flag, and it plays a named animation as soon as its task is running.
 */
using GartaLin;
using GartaLin.Classes;
using GartaLin.Services;
using UnityEngine;

public class TraderEntity : NPCCharacterEntity
{
	public string interactAnimationName;
	public TraderFlagComponent flagComponent;

	public override void Awake()
	{
		// Set before base.Awake, so the base setup already sees the new value.
		this.disableOnInteract = false;
		
		base.Awake();
	}

	public override void LoadConfig()
	{
		base.LoadConfig();
		
		if (this.flagComponent != null)
		{
			this.flagComponent.SetupFlag(this.require, this.produce);
		}
	}

	public override void OnTaskStatus(Task.eTaskStatus taskStatus)
	{
		if (taskStatus == Task.eTaskStatus.RUNNING && string.IsNullOrEmpty(this.interactAnimationName) == false)
		{
			// A fade time of 0 switches to the animation state at once.
			this.animator.CrossFade(this.interactAnimationName, 0f);
		}
		
		base.OnTaskStatus(taskStatus);
	}
}
