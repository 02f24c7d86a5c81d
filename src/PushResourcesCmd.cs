/*
 * Command message with resources to push, flagged when they count as a player achievement.
 */
namespace GartaLin
{
    public class PushResourcesCmd
    {
        public Resource[] resources;
        public bool isPlayerAchievement;
    }
}
