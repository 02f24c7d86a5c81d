/*
 * Command that UIRadioService handles by placing a pooled radio hint at the target.
 */
using GartaLin.Classes;

namespace GartaLin.Services
{
    public class ShowUIRadioCmd
    {
        public RadioTower target;
    }
}
