/*
 * Trades a building's price for its produce on a timer. While its level is above zero and no timer
 * runs, it publishes ShowUIAlchemyCmd once. OnCommand pays the price if the player has it, hides
 * that UI and starts a timer of restoreTime. OnUpdate then drives a simple bar, and when the timer
 * ends it pushes the produce, plays an effect and offers the command again.
 */
using GartaLin.Services;
using uFrame.Kernel;
using UnityEngine;

namespace GartaLin.Classes
{
    public class AlchemyBuilding : BaseBuilding
    {
        public string buttonHeader;

        public Sprite icon;

        private Resource[] price = new Resource[0];

        private float timeout;

        private bool isShown;

        public override void LoadConfig()
        {
            base.LoadConfig();
            // Without a config database or config, or when "price" is absent, the price stays
            // empty. HasResources then passes and OnCommand pops nothing.
            if (ConfigDatabase.instance != null && config != null)
                price = config.GetResources("price") ?? new Resource[0];
        }

        public override void OnSceneLoaded()
        {
            base.OnSceneLoaded();
            ShowCommand();
        }

        public override void OnLevelIncrease()
        {
            base.OnLevelIncrease();
            ShowCommand();
        }

        private void ShowCommand()
        {
            // isShown stops a second show command on later scene loads or level rises while the UI
            // is already up. OnCommand clears it.
            if (IsWaitingCommand() && !isShown)
            {
                isShown = true;
                Publish(new ShowUIAlchemyCmd() { target = this });
            }
        }

        public Resource[] GetPrice()
        {
            return price;
        }

        public bool IsWaitingCommand()
        {
            return level > 0 && timeout <= 0f;
        }

        public void OnCommand()
        {
            if (!IsWaitingCommand() || !uFrameKernel.Container.Resolve<ResourceManager>().HasResources(price))
                return;

            Publish(new PopResourcesCmd() { resources = price });
            Publish(new ShowFloatResources() { resources = price, position = GetPosition(), color = new Color(1f, 0.2509804f, 0.2509804f, 1f), prefix = "-" });
            Publish(new HideUIAlchemyCmd() { target = this });
            isShown = false;

            // A zero or negative restoreTime becomes 0.01 s, so the finish step in OnUpdate still
            // fires and the progress division below never divides by zero.
            timeout = restoreTime > 0f ? restoreTime : 0.01f;
            Publish(new ShowSimplebarCmd() { target = this });
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            if (timeout > 0f)
            {
                timeout -= Time.deltaTime;
                if (timeout > 0f)
                {
                    // Example: restoreTime 10 with 2.5 s left gives progress 0.75.
                    Publish(new ProgressSimplebarCmd() { target = this, progress = 1f - timeout / (restoreTime > 0f ? restoreTime : 0.01f) });
                }
                else
                {
                    Publish(new HideSimplebarCmd() { target = this });
                    Publish(new PushResourcesCmd() { resources = produce, isPlayerAchievement = true });
                    Publish(new ShowFloatResources() { resources = produce, position = GetPosition() });
                    Publish(new PlayFXCmd() { fxName = "fx-build-up", position = GetFXPosition() });
                    ShowCommand();
                }
            }
        }
    }
}
