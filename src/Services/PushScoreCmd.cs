/*
 * Command message carrying a single score value; it only holds data.
 */
namespace GartaLin.Services
{
    public class PushScoreCmd
    {
        public int score;
    }
}
