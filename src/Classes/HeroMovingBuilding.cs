/*
 * LivingBuilding that also implements IMoveableCharacter, reporting a fixed animator speed of 1
 * and its inspector-set moveSpeed, default 5, as its current speed.
 */
using UnityEngine;

using GartaLin.Classes;
using GartaLin.Interfaces;
using GartaLin.Services;
using GartaLin.Utils;

using uFrame.Kernel;
using UniRx;
using UnityEngine.UI;

namespace GartaLin.Classes
{
    public class HeroMovingBuilding : LivingBuilding, IMoveableCharacter
    {
    	public float moveSpeed = 5f;        
    	
    	public float GetAnimatorSpeed()
    	{
    		return 1f;
    	}

    	public float GetCurrentSpeed()
    	{
    		return moveSpeed;
    	}
    }
}
