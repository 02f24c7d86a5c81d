/*
 * Speeds a character supplies to Mover: one for movement, one for animation.
 */
namespace GartaLin.Interfaces
{
    public interface IMoveableCharacter
    {
        float GetCurrentSpeed();

        float GetAnimatorSpeed();
    }
}
