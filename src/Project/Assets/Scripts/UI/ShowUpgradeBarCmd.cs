using GartaLin.Interfaces;

namespace GartaLin.Services
{
    // A building is being upgraded: show an UpgradeBarEntity over it.
    public class ShowUpgradeBarCmd
    {
        public IHintable target;
    }
}
