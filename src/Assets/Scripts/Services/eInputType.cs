namespace GartaLin.Services
{
    // Which click: the value is the mouse button (InputService casts it for Input.GetMouseButton).
    public enum eInputType
    {
        NORMAL = 0,
        ALTERNATE = 1,
    }
}
