/*
 * Two input modes with fixed values: NORMAL is 0 and ALTERNATE is 1.
 */
namespace GartaLin.Services
{
    public enum eInputType
    {
        NORMAL = 0,
        ALTERNATE = 1,
    }
}
