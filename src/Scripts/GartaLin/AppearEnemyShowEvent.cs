namespace GartaLin.Classes
{
    // An AppearEnemy starts to show itself after delay seconds.
    public class AppearEnemyShowEvent
    {
        public float delay;
    }
}
