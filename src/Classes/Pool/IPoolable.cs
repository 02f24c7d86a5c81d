/*
 * Lets PoolManager group items by pool name and notify them on fetch and release.
 */
namespace GartaLin.Classes.Pool
{
    public interface IPoolable
    {
        string GetPoolName();

        void OnPoolFetch();

        void OnPoolRelease();
    }
}
