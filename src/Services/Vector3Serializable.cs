/*
 * Holds Vector3 components in a serializable struct, with conversion both ways so positions can be
 * stored and restored.
 */
using System;
using UniRx;
using UnityEngine;
using uFrame.Kernel;
using GartaLin.Utils;

namespace GartaLin.Services {
    [Serializable]
    public struct Vector3Serializable {

        public float x;
        public float y;
        public float z;

        public Vector3Serializable(float x, float y, float z) {

            this.x  = x;
            this.y  = y;
            this.z  = z;
        }

        /// <summary>
        /// Builds a new Vector3 from the stored fields, so later changes to it do not touch this
        /// struct.
        /// </summary>
        public Vector3 ToVector3() {
            return new Vector3 (x, y, z);
        }

        public static Vector3Serializable FromVector3(Vector3 vec) {
            return new Vector3Serializable (vec.x, vec.y, vec.z);
        }
    }
}
