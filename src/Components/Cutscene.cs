using System.Collections;
using UnityEngine;

namespace GartaLin.Components
{
    public class Cutscene : MonoBehaviour {
        /// <summary>
        /// Base version yields one frame; subclasses override with their own sequence.
        /// </summary>
        public virtual IEnumerator RunSceneFinal() {
            yield return null;
        }
    }
}
