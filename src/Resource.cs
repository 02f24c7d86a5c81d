/*
 * Defines a resource as a type from a fixed enum plus a count; Clone returns an independent copy.
 */
using System;
using JetBrains.Annotations;
using GartaLin.Classes;
using UniRx;
using uFrame.Kernel;
using UnityEngine;

namespace GartaLin
{
    public class Resource
    {
        public enum eType
        {
            FOOD,
            MATERIALS,
            GOLD,
            AXE,
            UPGRADE,
            SECRET,
            ROPE,
            PINION,
            KEY,
            BOARD,
            IDOL,
            FRACTION,
            FEATHER,
            FLINT,
            EGG,
            STAR,
        }

        public eType Type;
        public int Count;

        public Resource(eType type, int count)
        {
            Type = type;
            Count = count;
        }

        /// <summary>
        /// Builds a new instance with the same type and count, so changing the copy's Count leaves
        /// the original unchanged.
        /// </summary>
        public Resource Clone() => new Resource(Type, Count);
    }
}
