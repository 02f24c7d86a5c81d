using GartaLin.Classes;

namespace GartaLin.Services
{
    /// <summary>
    /// WorkerManager removes this worker from its registry; a worker that is unknown or null is
    /// ignored.
    /// </summary>
    public class UnRegisterWorkerCmd
    {
        public WorkerEntity worker;
    }
}
