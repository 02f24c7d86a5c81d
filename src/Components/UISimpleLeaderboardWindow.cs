/*
 * Leaderboard window that shows the top five score records for the current level.
 */
namespace GartaLin.Components
{
    using GartaLin.Classes;
    using GartaLin.Services;
    using UnityEngine;
    using UnityEngine.UI;

    public class UISimpleLeaderboardWindow : BaseWindow
    {
        public static UISimpleLeaderboardWindow instance;
    
        public Text[] profileColumn;
        public Text[] timeColumn;
        public Text[] scoreColumn;

        public override void Awake()
        {
            base.Awake();
            gameObject.SetActive(false);

            instance = this;
        }

        public override void Show()
        {
            // The level comes from LevelSettingsService, and the table is filled before base Show
            // makes the window visible.
            UILeaderboardWindow.sScoreRecord[] scoreboard = UILeaderboardWindow.GetScoreBoard(uFrame.Kernel.uFrameKernel.Container.Resolve<LevelSettingsService>().currentLevel); 
            FillTable(scoreboard);
            base.Show();
        }

        public void FillTable(UILeaderboardWindow.sScoreRecord[] records)
        {
            // Five rows are always filled, so records and all three column arrays must hold at
            // least five entries.
            for (int i = 0; i < 5; i++)
            {
                profileColumn[i].text = records[i].profile;
                // The record flagged as current is shown in bold in all three columns, and the
                // rest use normal style.
                profileColumn[i].fontStyle = records[i].current ? FontStyle.Bold : FontStyle.Normal;
                timeColumn[i].text = UILeaderboardWindow.FormatTime(records[i].time);
                timeColumn[i].fontStyle = records[i].current ? FontStyle.Bold : FontStyle.Normal;
                scoreColumn[i].text = records[i].score.ToString();
                scoreColumn[i].fontStyle = records[i].current ? FontStyle.Bold : FontStyle.Normal;
            }
        }
    }
}
