/*
 * Keeps track of which single piece of equipment the current user profile has selected and which
 * pieces it has unlocked. Both are kept in the profile's storage and saved, and every change is
 * announced with ChangeEquipmentEvent. Setup subscribes to SetEquipmentCmd and then restores the
 * selection from "equipment_idx". If that key is absent, it falls back to SPEED_UP or NONE
 * depending on "any_unlocked". KernelLoaded then publishes that starting selection. Names and
 * hints are localization keys built from the lowercase enum name, and sprites are looked up by the
 * enum's numeric value.
 */
using GartaLin;
using GartaLin.Classes;
using GartaLin.Components;
using UnityEngine;
using UnityEngine.UI;
using uFrame.Kernel;
using UniRx;

/// <summary>
/// Published by SetEquipment on every change and once from KernelLoaded with the restored
/// selection.
/// </summary>
public class ChangeEquipmentEvent
{
    public EquipmentService.eEquipmentType equipment;
}

/// <summary>
/// Handled in EquipmentService.Setup by calling SetEquipment, so sending it also saves the profile
/// and publishes ChangeEquipmentEvent.
/// </summary>
public class SetEquipmentCmd
{
    public EquipmentService.eEquipmentType equipment;
}

public class EquipmentService : SystemServiceMonoBehavior
{
    /// <summary>
    /// The numeric values are what "equipment_idx" stores and what indexes sprites, and the
    /// lowercase names build keys: SLOW_BOMBS gives "slow_bombs_unlocked",
    /// "equipment.name.slow_bombs" and "equipment.hint.slow_bombs". Renumbering or renaming members
    /// changes which saved data and texts are found.
    /// </summary>
    public enum eEquipmentType
    {
        NONE            = 0,
        SPEED_UP        = 1,
        SPEED_CRAFT     = 2,
        SLOW_BOMBS      = 3,
        COOL_DOG        = 4,
        SECRET_1        = 5,
        SECRET_2        = 6,
        CLOCK           = 7,
        THERMOMETER     = 8
    }

    public UIEquipmentUnlockedWindow unlockedWindow;

    /// <summary>
    /// Indexed by (int)eEquipmentType, so element 0 belongs to NONE and THERMOMETER needs at least
    /// 9 entries.
    /// </summary>
    public Sprite[] sprites;

    public eEquipmentType current;

    public EquipmentService()
    {

    }

    public override void Setup()
    {
        base.Setup();
        OnEvent<SetEquipmentCmd>().Subscribe(x => 
        {
            SetEquipment(x.equipment);
        });

        var profile = UserProfileManager.GetInstance().GetCurrentProfile();

        // A stored selection takes precedence, so the unlock-based fallback below only applies to
        // profiles where SetEquipment has never run.
        if (profile.storage.ContainsKey("equipment_idx"))
        {
            current = (eEquipmentType)profile.GetStorageInt("equipment_idx");
            return;
        }

        if (IsAnyEquipmentUnlocked())
        {
            current = eEquipmentType.SPEED_UP;
        }
        else
        {
            current = eEquipmentType.NONE;
        }
    }

    public override void KernelLoaded()
    {
        base.KernelLoaded();
        Publish(new ChangeEquipmentEvent()
        {
            equipment = current
        });
    }

    public eEquipmentType GetCurrentEquipment()
    {
        return current;
    }

    public void SetEquipment(eEquipmentType equipmentType)
    {
        current = equipmentType;
        // Stored as an int, which Setup reads back with GetStorageInt and casts to the enum.
        UserProfileManager.GetInstance().GetCurrentProfile().storage["equipment_idx"] = (int)current;
        UserProfileManager.GetInstance().Save();
        Publish(new ChangeEquipmentEvent()
        {
            equipment = current
        });
    }

    public string GetCurrentHint() { return TR._(string.Format("equipment.hint.{0}", current.ToString().ToLower())); }
    public string GetNameFor(eEquipmentType equipmentType) { return TR._(string.Format("equipment.name.{0}", equipmentType.ToString().ToLower())); }
    public string GetHintFor(eEquipmentType equipmentType) { return TR._(string.Format("equipment.hint.{0}", equipmentType.ToString().ToLower())); }

    public string GetCurrentName() { return TR._(string.Format("equipment.name.{0}", current.ToString().ToLower())); }

    public bool IsEquipmentUnlocked(eEquipmentType equipmentType)
    {
        var profile = UserProfileManager.GetInstance().GetCurrentProfile();
        return profile.GetStorageBool(equipmentType.ToString().ToLower() + "_unlocked");
    }

    public void UnlockEquipment(eEquipmentType equipmentType, bool showWindow = true)
    {
        // The first unlock also equips the item; SetEquipment saves and publishes before the
        // unlock flag below is written.
        if (GetCurrentEquipment() == eEquipmentType.NONE)
            SetEquipment(equipmentType);


        var profile = UserProfileManager.GetInstance().GetCurrentProfile();
        profile.storage[equipmentType.ToString().ToLower() + "_unlocked"] = true;
        // "any_unlocked" is the flag Setup and IsAnyEquipmentUnlocked read; it is set here and
        // never cleared.
        profile.storage["any_unlocked"] = true;
        UserProfileManager.GetInstance().Save();

        // The window shows the sprite, localized name and hint for the unlocked item;
        // unlockedWindow must be assigned when showWindow is true.
        if (showWindow)
            unlockedWindow.ShowAdvanced(GetSpriteFor(equipmentType), GetNameFor(equipmentType), GetHintFor(equipmentType));
    }

    public bool IsAnyEquipmentUnlocked()
    {
        var profile = UserProfileManager.GetInstance().GetCurrentProfile();
        return profile.GetStorageBool("any_unlocked");
    }

    public Sprite GetCurrentSprite()
    {
        // Throws IndexOutOfRangeException if sprites has fewer entries than (int)current + 1.
        return sprites[(int)current];
    }

    public Sprite GetSpriteFor(eEquipmentType equipmentType)
    {
        return sprites[(int)equipmentType];
    }
}
