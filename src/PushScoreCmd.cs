namespace GartaLin.Services
{
    // Adds points to the level's score (ScoreService).
    public class PushScoreCmd
    {
        public int score;
    }
}
