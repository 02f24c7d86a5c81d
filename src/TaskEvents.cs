/*
 * Message types passed through the event kernel for tasks. Three are notifications naming the
 * target of a completed, created or cancelled task, and three are commands to request, push or
 * cancel a task. The request and push commands also carry a result field.
 */
using System.Threading.Tasks;
using GartaLin.Classes;
using UnityEngine;
using uFrame.IOC;
using uFrame.Kernel;
using System.Xml.Serialization;
using UniRx;
using GartaLin.Services;

namespace GartaLin
{
	public class RequestTaskWorkerFreeEvent
	{
		public bool isFree;
	}

    public class EventTaskCompleted
    {
        public ITaskTarget target;
    }

    public class EventTaskCreated
    {
        public ITaskTarget target;
    }

    public class EventTaskCancelled
    {
        public ITaskTarget target;
    }

    public class RequestTaskCmd
    {
        public ITaskTarget taskTarget;
        public Task result;
    }

    public class PushTaskCmd
    {
        public ITaskTarget taskTarget;
        public bool result;
    }

    public class CancelTaskCmd
    {
        public ITaskTarget taskTarget;
    }
}
