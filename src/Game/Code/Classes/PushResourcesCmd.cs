namespace GartaLin
{
    // Add resources to the level's stock (ResourceManager); isPlayerAchievement when the player gathered them.
    public class PushResourcesCmd
    {
        public Resource[] resources;
        public bool isPlayerAchievement;
    }
}
