/*
 * Command that UpgradeBarService handles by releasing the bar shown for target.
 */
using GartaLin.Interfaces;

namespace GartaLin.Services
{
    public class HideUpgradeBarCmd
    {
        public IHintable target;
    }
}
