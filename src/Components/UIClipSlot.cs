/*
 * A slot made of two children named "enabled" and "disabled", each with a SpriteRenderer, of which
 * ToggleEnabled shows exactly one. SwitchIcons swaps the sprite pairs between two slots. The child
 * lookup is repeated on demand because methods can be called before Awake, for example while the
 * slot is inactive.
 */
using UnityEngine;
using Button = UnityEngine.UI.Button;

namespace GartaLin.Components
{
    public class UIClipSlot : MonoBehaviour
    {
        private GameObject enabled;
        private GameObject disabled;

        public void Awake()
        {
            Init();
        }

        private void Init()
        {
            enabled = transform.Find("enabled").gameObject;
            disabled = transform.Find("disabled").gameObject;
        }

        public void ToggleVisible(bool flag)
        {
            gameObject.SetActive(flag);
        }

        public void ToggleEnabled(bool flag)
        {
            // Awake does not run on an inactive object, so the children are looked up here if they
            // are still missing.
            if (enabled == null || disabled == null) {
                Init();
            }

            if (enabled != null && disabled != null) {
                enabled.SetActive(flag);
                disabled.SetActive(!flag);
            }
        }

        public void UpdateClipSlot(Sprite newEnabledSprite, Sprite newDisabledSprite)
        {
            // Both sprites are required; if either is null, the slot keeps its current pair.
            if (newEnabledSprite != null && newDisabledSprite != null) {
                
                enabled.GetComponent<SpriteRenderer>().sprite = newEnabledSprite;
                disabled.GetComponent<SpriteRenderer>().sprite = newDisabledSprite;
            }
        }

        public Sprite[] GetSlotIcons()
        {
            if (enabled == null || disabled == null) {
                Init();
            }

            return new Sprite[]{enabled.GetComponent<SpriteRenderer>().sprite, disabled.GetComponent<SpriteRenderer>().sprite};
        }

        public void SwitchIcons(UIClipSlot slot)
        {
            // The other slot's sprites are read first, because the next line overwrites them with
            // this slot's sprites. GetSlotIcons also makes sure the other slot's children are
            // found before it is updated.
            Sprite[] temp = slot.GetSlotIcons();
            slot.UpdateClipSlot(enabled.GetComponent<SpriteRenderer>().sprite, disabled.GetComponent<SpriteRenderer>().sprite);
            this.UpdateClipSlot(temp[0], temp[1]);
        }
    }
}
