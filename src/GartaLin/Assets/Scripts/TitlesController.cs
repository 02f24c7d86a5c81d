using System.IO;
using GartaLin.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Classes
{
    // The credits ("titles" scene): the language's titles text; a click or Escape goes back to the main menu.
    public class TitlesController : MonoBehaviour
    {
        public void Start()
        {
            GetComponent<Text>().text = File.ReadAllText(TranslationsDataBase.GetTitlePath());
        }

        public void Update()
        {
            if (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Escape))
                PreloaderService.instance.LoadScene("mainmenu");
        }
    }
}
