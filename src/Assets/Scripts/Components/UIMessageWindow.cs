using GartaLin.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Components
{
    public class UIMessageWindow : BaseWindow
    {
        public static UIMessageWindow instance;

        public override void Awake()
        {
            base.Awake();
            instance = this;
            this.gameObject.SetActive(false);
        }

        public void Ok()
        {
            SoundManager.GetInstance().PlaySound("assign");
            Hide();
        }

        public void ShowDialog(string text, System.Action okCallback)
        {
            Show();
            transform.Find("window/list/Text").GetComponent<Text>().text = text;
        }

    }
}
