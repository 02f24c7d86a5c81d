/*
 * Shows a trade flag with resource icons: a small flag for one required resource or a big flag for
 * two, each with one produced icon. Icons are chosen by the resource type's position in a fixed
 * list. Both flags start hidden. SetupFlag does nothing unless both flags, exactly three sprites
 * and non-empty resource arrays are present.
 */
using System;
using System.Collections.Generic;
using GartaLin;
using UnityEngine;

public class TraderFlagComponent : MonoBehaviour
{
	public Sprite[] resourceSprites;
	public GameObject bigFlag;
	public GameObject smallFlag;
	
	/// <summary>
	/// The position in this list is the sprite index: FOOD 0, MATERIALS 1, GOLD 2, in the same
	/// order as resourceSprites.
	/// </summary>
	private List<Resource.eType> typesRequare = new List<Resource.eType>(){ Resource.eType.FOOD, Resource.eType.MATERIALS, Resource.eType.GOLD };

	public void Awake()
	{
		this.bigFlag.SetActive(false);
		this.smallFlag.SetActive(false);
	}

	public void SetupFlag(Resource[] requare, Resource[] produce)
	{
		if (this.bigFlag == null || this.smallFlag == null || this.resourceSprites == null || this.resourceSprites.Length != 3 || 
		    requare == null || produce == null || requare.Length == 0 || produce.Length == 0)   
		{
			return;
		}
		
		// Only the required count chooses the flag, and only the first produced resource is shown.
		switch (requare.Length)
		{
			case 1:
			{
				this.smallFlag.SetActive(true);
				
				// Child objects named requare_0 and produce_0 must exist under the flag.
				SpriteRenderer sprReq_0 = this.smallFlag.transform.Find("requare_0").GetComponent<SpriteRenderer>();
				SpriteRenderer sprProd_0 = this.smallFlag.transform.Find("produce_0").GetComponent<SpriteRenderer>();
			
				sprReq_0.sprite = this.resourceSprites[this.typesRequare.IndexOf(requare[0].Type)];
				sprProd_0.sprite = this.resourceSprites[this.typesRequare.IndexOf(produce[0].Type)];
			}
				break;
			
			case 2:
			{
				this.bigFlag.SetActive(true);
				
				SpriteRenderer sprReq_0 = this.bigFlag.transform.Find("requare_0").GetComponent<SpriteRenderer>();
				SpriteRenderer sprReq_1 = this.bigFlag.transform.Find("requare_1").GetComponent<SpriteRenderer>();
				SpriteRenderer sprProd_0 = this.bigFlag.transform.Find("produce_0").GetComponent<SpriteRenderer>();
			
				sprReq_0.sprite = this.resourceSprites[this.typesRequare.IndexOf(requare[0].Type)];
				sprReq_1.sprite = this.resourceSprites[this.typesRequare.IndexOf(requare[1].Type)];
				sprProd_0.sprite = this.resourceSprites[this.typesRequare.IndexOf(produce[0].Type)];	
			}
				break;
			
			default:
				// Three or more required resources show no flag at all.
				this.bigFlag.SetActive(false);
				this.smallFlag.SetActive(false);
				break;
		}
	}
}
