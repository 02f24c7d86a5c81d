namespace GartaLin.Services
{
    // Closes the tutorial's overlay hole.
    public class HideHoleCmd
    {
    }
}
