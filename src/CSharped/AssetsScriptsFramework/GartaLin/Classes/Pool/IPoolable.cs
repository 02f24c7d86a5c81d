namespace GartaLin.Classes.Pool
{
    // An object PoolManager hands out again and again instead of creating and destroying it.
    public interface IPoolable
    {
        // The pool it belongs to (copies keep their original's name).
        string GetPoolName();

        void OnPoolFetch();

        void OnPoolRelease();
    }
}
