/*
 * Command that UpgradeBarService passes on as progress to the bar shown for target.
 */
using GartaLin.Interfaces;

namespace GartaLin.Services
{
    public class ProgressUpgradeBarCmd
    {
        public IHintable target;
        public float progress;
    }
}
