/*
 * Short-lived marker that counts one second down after each pool fetch and then reports that it
 * should be released.
 */
namespace GartaLin.Classes
{
    public class TaskMarkerNoEntity : TaskMarkerEntity
    {
        private float timeout;

        public override void OnPoolFetch()
        {
            base.OnPoolFetch();
            this.timeout = 1f;
        }

        /// <summary>
        /// Replaces the base Update, so this marker never animates _ClipFactor.
        /// </summary>
        public override void Update()
        {
            this.timeout -= UnityEngine.Time.deltaTime;
        }

        public bool IsNeedRelease()
        {
            // Becomes true a little over one second after the fetch.
            return this.timeout < 0f;
        }
    }
}
