/*
 * Prepares the shader highlight on this UI element at Start. After Timeout seconds, it starts the
 * highlight animation.
 */
using UnityEngine;
using System.Collections;
using GartaLin.Utils;

namespace GartaLin.Components
{
    public class UIHighlightOnStart : MonoBehaviour
    {
        public float Timeout;
        // Use this for initialization
        IEnumerator Start()
        {
            Extensions.UIShaderHighlightInitialize(this);
            yield return new WaitForSeconds(Timeout);

            Extensions.AnimateUIShaderHighlight(this);
        }
    }
}
