/*
 * An achievement marker on the global map. It is drawn fully opaque if the current profile has
 * unlocked the achievement and half transparent if not. Hovering over it shows a map hint with a
 * localized header and description.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace GartaLin.Components
{
    public class UIGlobalMapAchievement : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {

        public string achievementId = "achievement_spell_0";

        public void Start()
        {
            // An empty id falls back to the GameObject's name, so markers can be named after their
            // achievement.
            if (string.IsNullOrEmpty(achievementId))
            {
                achievementId = this.name;
            }
            GartaLin.Classes.UserProfile profile = GartaLin.Classes.UserProfileManager.GetInstance().GetCurrentProfile(true);
            // Only alpha changes: 1 when unlocked, 0.5 when locked.
            GetComponent<Image>().color = profile.IsAchievementUnlocked(achievementId) ? new Color(1f, 1f, 1f, 1f) : new Color(1f, 1f, 1f, 0.5f);
        }

        public string GetHeader()
        {
            return "ui.map.achievement";
        }

        public string GetDescription()
        {
            // The achievement id is returned as is and used directly as the translation key for
            // the hint body.
            return achievementId;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            GartaLin.Services.UIMapHint.instance.ShowHint(GetComponent<RectTransform>().position, TR._(GetHeader()), TR._(GetDescription()));
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            GartaLin.Services.UIMapHint.instance.HideHint();
        }
    }
}
