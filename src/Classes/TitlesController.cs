/*
 * Shows the titles text file in this object's Text on start, and loads the main menu on a left
 * click or Escape.
 */
using System.IO;
using GartaLin.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Classes
{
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
