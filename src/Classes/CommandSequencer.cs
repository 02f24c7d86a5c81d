/*
 * Runs queued commands one at a time in insertion order. Each call to Update advances only the
 * head command and removes it once its Update returns true.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GartaLin.Classes
{
	public class CommandSequencerAction
    {
        /// <summary>
        /// True means finished; the base command finishes on its first update.
        /// </summary>
        public virtual bool Update()
        {
            return true;
        }
    }

    public class CommandSequencer
    {
        public CommandSequencer()
        {

        }

        public void PushCmd(CommandSequencerAction cmd)
        {
            commandQueue.Enqueue(cmd);
        }

        /// <summary>
        /// Does nothing on an empty queue. Only one command is updated per call, so a command is
        /// never dequeued in the same call as the one before it.
        /// </summary>
        public void Update()
        {
            if (commandQueue.Count > 0)
            {
                var cmd = commandQueue.Peek();
                if (cmd.Update())
                {
                    commandQueue.Dequeue();
                }
            }
        }

        private Queue<CommandSequencerAction> commandQueue = new Queue<CommandSequencerAction>();
    }

}
