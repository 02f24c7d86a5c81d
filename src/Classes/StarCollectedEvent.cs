/*
 * Empty event that StarResourceEntity publishes while the pointer is near a star during the
 * tutorial frame.
 */
namespace GartaLin.Classes
{
    public class StarCollectedEvent
    {

    }
}
