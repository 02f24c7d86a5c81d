/*
 * Counts pandas delivered to this home: its children start hidden, each Receive reveals the next
 * one in child order, and once all are shown further calls only raise the count.
 */
using GartaLin.Classes;
using GartaLin.Components;
using GartaLin.Interfaces;
using UnityEngine;
using UniRx;
using GartaLin.Services;
using uFrame.Kernel;

namespace GartaLin.Classes
{
public class PandaHome : ResourceMapEntity
{
    int currentCount;
    Transform[] childs;

    public override void Awake()
    {
        base.Awake();
        childs = new Transform[transform.childCount];
        for (int i = 0; i < childs.Length; i++)
        {
            childs[i] = transform.GetChild(i);
            childs[i].gameObject.SetActive(false);
        }
    }

    public void Receive()
    {
        if (childs.Length > currentCount)
        {
            childs[currentCount].gameObject.SetActive(true);
        }
        currentCount++;
    }
}
}
