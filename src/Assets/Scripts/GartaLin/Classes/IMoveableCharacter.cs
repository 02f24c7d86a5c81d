namespace GartaLin.Interfaces
{
    // A character (or a building) that a Mover walks: the Mover asks it how fast to go.
    public interface IMoveableCharacter
    {
        float GetCurrentSpeed();

        float GetAnimatorSpeed();
    }
}
