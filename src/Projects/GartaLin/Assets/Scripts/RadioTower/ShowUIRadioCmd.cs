using GartaLin.Classes;

namespace GartaLin.Services
{
    // The radio tower waits for the player to pick a resource: show its buttons (UIRadioEntity).
    public class ShowUIRadioCmd
    {
        public RadioTower target;
    }
}
