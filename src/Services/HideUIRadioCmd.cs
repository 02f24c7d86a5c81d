/*
 * Command that UIRadioService handles by releasing the radio hint shown for target.
 */
using GartaLin.Classes;

namespace GartaLin.Services
{
    public class HideUIRadioCmd
    {
        public RadioTower target;
    }
}
