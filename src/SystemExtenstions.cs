/*
 * In-place Fisher–Yates shuffle for arrays, drawing from a shared generator that is reseeded from
 * its own next value on every call.
 */
using System;
using UnityEngine;

using Object = System.Object;

public static class SystemExtenstions
{

    static System.Random rng = new System.Random();

    public static void Shuffle<T>(this T[] array)
    {
		rng = new System.Random(rng.Next());
        int n = array.Length;
        while (n > 1)
        {
            int k = rng.Next(n);
            n--;
            var value = array[n];
            array[n] = array[k];
            array[k] = value;
        }
    }
   
}
