/*
 * Profile picker that shows one list slot per stored profile. Awake caches the child transforms of
 * listTransform as slots and hides them. RefreshState turns on one slot per profile and sets its
 * name, then updates the highlight and the create and remove buttons. Clicking a slot under the
 * mouse changes selectedIndex. Select makes that profile current and saves. Remove asks for
 * confirmation through the prompt window, then removes the profile and, if it was current, selects
 * the first remaining one.
 */
namespace GartaLin.Components
{
    using System;
    using System.Collections.Generic;
    using GartaLin.Classes;
    using GartaLin.Services;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.EventSystems;

    public class UIProfileSelectWindow : BaseWindow
    {
        public static UIProfileSelectWindow instance;
        /// <summary>
        /// Index into both the slots and the manager's profiles array, starting as the current
        /// profile's index.
        /// </summary>
        public int selectedIndex;
        public Button createProfileButton;
        public Button removeProfileButton;
        public Button selectProfileButton;
        public Transform listTransform;
        public Transform[] slots;

        public override void Awake()
        {
            base.Awake();
            instance = this;
            // The number of slots is fixed by how many children the list has in the scene.
            slots = new Transform[this.listTransform.childCount];
            for (int i = 0; i < this.listTransform.childCount; i++)
            {
                slots[i] = this.listTransform.GetChild(i);
                slots[i].gameObject.SetActive(false);
            }
            gameObject.SetActive(false);
            var pm = UserProfileManager.GetInstance();
            selectedIndex = pm.GetCurrentProfileIndex();
        }

        public void Cancel()
        {
            // Cancelling discards any click selection and goes back to the current profile.
            selectedIndex = UserProfileManager.instance.GetCurrentProfileIndex();
            this.RefreshState();
            Hide();
        }

        public void RefreshState()
        {
            var pm = UserProfileManager.GetInstance();
            for (int i = 0; i < this.slots.Length; i++)
            {
                if (i < pm.profiles.Length)
                {
                    slots[i].gameObject.SetActive(true);
                    slots[i].GetComponentInChildren<Text>(true).text = pm.profiles[i].name;
                }
                else
                {
                    slots[i].gameObject.SetActive(false);
                }
            }
            UpdateSelection();
            // Example: with 2 profiles and 4 slots, slots 0 and 1 are shown and 2 and 3 are
            // hidden. Create is enabled (2 < 4) and remove is enabled (2 > 1), so the last profile
            // can never be removed here.
            createProfileButton.interactable = pm.profiles.Length < this.slots.Length;
            removeProfileButton.interactable = pm.profiles.Length > 1;
        }

        public void UpdateSelection()
        {
            for (int i = 0; i < this.slots.Length; i++)
            {
                if (slots[i].gameObject.activeSelf)
                {
                    // The selected slot is drawn at full alpha with black text, and the others at
                    // 0.3 alpha with grey text. Hidden slots are skipped.
                    slots[i].GetComponent<Image>().color = new Color(1f, 1f, 1f, ((selectedIndex == i) ? 1f : 0.3f));
                    slots[i].GetComponentInChildren<Text>(true).color = ((selectedIndex == i) ? Color.black : Color.grey);
                }
            }
        }

        public void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                int clickedIdx = GetSlotIndexUnderCursor();
                // Clicks that do not land on a slot return -1 and leave the selection unchanged.
                if (clickedIdx > -1)
                {
                    this.selectedIndex = clickedIdx;
                    this.UpdateSelection();
                }
            }
        }

        public int GetSlotIndexUnderCursor()
        {
            PointerEventData pointer = new PointerEventData(EventSystem.current);
            pointer.position = Input.mousePosition;
            List<RaycastResult> raycastResults = new List<RaycastResult>();
            EventSystem.current.RaycastAll(pointer, raycastResults);
            if (raycastResults.Count > 0)
            {
                // Only the topmost hit is checked, and it counts only if its transform is a slot
                // itself. A hit on a slot's child, or on anything else, gives -1.
                return Array.IndexOf(slots, raycastResults[0].gameObject.transform);
            }
            return -1;
        }

        public void OnCreate()
        {
			SoundManager.GetInstance().PlaySound("assign");
            // With four or more profiles, a message is shown instead of opening the create dialog.
            if (UserProfileManager.GetInstance().profiles.Length > 3)
            {
                UIMessageWindow.instance.ShowDialog(TR._("ui.message.maxprofilecount"), null);
            }
            else
            {
                UIProfileCreateWindow.instance.Show();
            }
        }

        public void OnRemove()
        {
			SoundManager.GetInstance().PlaySound("assign");
            // Only an active slot, meaning one with a profile, can be removed.
            if (this.slots[this.selectedIndex].gameObject.activeSelf)
            {
                UIPromptWindow.instance.ShowPrompt(TR._("ui.message.suredeleteprofile"), delegate
                {
                    bool recalcuateCurrent = false;
                    // Whether the removed profile was current must be read before removal, because
                    // indices shift afterwards.
                    if (UserProfileManager.instance.profiles[selectedIndex].selected)
                    {
                        recalcuateCurrent = true;
                    }
                    UserProfileManager.instance.RemoveProfile(selectedIndex); 
                    selectedIndex = UserProfileManager.instance.GetCurrentProfileIndex();
                    if (recalcuateCurrent)
                    {
                        // After the current profile is removed, the first remaining profile
                        // becomes current. The display and difficulty button are then refreshed to
                        // match it.
                        UserProfileManager.instance.SelectProfile(UserProfileManager.instance.profiles[0]);
                        this.RefreshState();
                        UIProfileDisplay.instance.Refresh();
                        FindObjectOfType<DifficultyButton>().Setup();
                    }
                    else
                    {
                        this.RefreshState();
                    }
                }, delegate
                {
                });
            }
        }

        public void OnSelect()
        {
			SoundManager.GetInstance().PlaySound("assign");
            // Selecting refreshes the display and difficulty button, then saves profiles before
            // closing.
            UserProfileManager.instance.SelectProfile(UserProfileManager.instance.profiles[this.selectedIndex]);
            UIProfileDisplay.instance.Refresh();
            FindObjectOfType<DifficultyButton>().Setup();
            UserProfileManager .GetInstance().Save();
            this.Hide();
        }
    }
}
