/*
 * Command that UpgradeBarService handles by attaching one pooled bar to the target.
 */
using GartaLin.Interfaces;

namespace GartaLin.Services
{
    public class ShowUpgradeBarCmd
    {
        public IHintable target;
    }
}
