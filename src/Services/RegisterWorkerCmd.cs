/*
 * Command that WorkerManager handles by adding the worker once and ignoring null.
 */
using GartaLin.Classes;

namespace GartaLin.Services
{
    public class RegisterWorkerCmd
    {
        public WorkerEntity worker;
    }
}
