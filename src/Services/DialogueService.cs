/*
 * Shows scripted dialogues as a queue of tooltip windows inside the "dialogues-panel" object.
 * ShowDialogue reads "icon:text:windowIndex" nodes from the "dialogues" config section, queues
 * them and shows the first one. In Update, a dialogue input that hits a direct child of the panel
 * hides the current tooltip and shows the next. When the queue is empty, it broadcasts
 * DIALOGUE_CLOSED to PlayMaker FSMs instead. While a tooltip is visible the level-time panel is
 * hidden, and a "dialogue" input frame may be pushed.
 */
using GartaLin;
using GartaLin.Classes;
using GartaLin.Components;
using UnityEngine;
using UnityEngine.UI;
using uFrame.IOC;
using uFrame.Kernel;
using UniRx;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System;

namespace GartaLin.Services
{
    public class ShowDialogueCmd
    {
        public string name;
        /// <summary>
        /// Applies only to the first node; later nodes, shown from Update, always push the input
        /// frame.
        /// </summary>
        public bool addInputLayer = true;
    }

    public class HideDialogueCmd
    {

    }

    public class DialogueService : SystemServiceMonoBehavior
    {
        struct sDialogue
        {
            public string icon;
            public string text;
            public int windowIndex;
        }

        [Inject] public InputService inputService;

        private Transform panelTransform;
        private UIDialogueTooltip[] windows;

        private List<sDialogue> showQueue = new List<sDialogue>();

        public DialogueService()
        {

        }

        public override void Setup()
        {
            base.Setup();
            // GameObject.Find and GetComponentsInChildren only see active objects, so the panel
            // and its windows must be active when Setup runs. The windows are therefore collected
            // before the panel is deactivated.
            panelTransform = GameObject.Find("dialogues-panel").transform;
            windows = panelTransform.gameObject.GetComponentsInChildren<UIDialogueTooltip>();
            panelTransform.gameObject.SetActive(false);

            OnEvent<ShowDialogueCmd>().Subscribe(x =>
            {
                ShowDialogue(x.name, x.addInputLayer);
            });

            OnEvent<HideDialogueCmd>().Subscribe(x =>
            {
                // The queue is cleared before hiding, so no further node appears.
                showQueue.Clear();
                HideTooltip();
            });
        }

        public void ShowDialogue(string name, bool addInputLayer = true)
        {
            var nodes = ConfigDatabase.instance.GetSection("dialogues", name).GetStringArray("node");
            foreach (var node in nodes)
            {
                // "guide:dialog.intro:1" gives icon "guide", text "dialog.intro" and window 1.
                // Nodes with any other number of colon-separated parts are skipped, and int.Parse
                // throws if the third part is not a number.
                var nodeSplit = node.Split(':');
                if (nodeSplit.Length == 3)
                {
                    showQueue.Add(new sDialogue()
                    {
                        icon = nodeSplit[0],
                        text = nodeSplit[1],
                        windowIndex = int.Parse(nodeSplit[2])
                    });
                }
            }

            // Nodes are appended to whatever is still queued, so any earlier leftover is shown
            // before the new dialogue.
            if (showQueue.Count > 0)
            {
                ShowTooltip(showQueue[0].icon, showQueue[0].text, showQueue[0].windowIndex, addInputLayer);
                showQueue.RemoveAt(0);
            }
        }

        public void ShowTooltip(string icon, string text, int windowIndex, bool addInputLayer = true)
        {
            panelTransform.gameObject.SetActive(true);
            for (int i = 0; i < windows.Length; i++)
            {
                // Only the window whose index matches is active, yet every window gets the same
                // icon and text. An out-of-range index leaves the panel visible with no window
                // shown.
                windows[i].gameObject.SetActive(i == windowIndex);
                windows[i].Setup("Icons/Dialogues/" + icon, text);
            }

            // Each shown tooltip may push a frame, and HideTooltip pops only when "dialogue" is on
            // top, which keeps pushes and pops paired.
            if (addInputLayer)
                inputService.Push("dialogue");

            Container.Resolve<LevelTimeService>().HidePanel();
        }

        public void HideTooltip()
        {
            panelTransform.gameObject.SetActive(false);
            if (inputService.GetCurrentFrame() == "dialogue")
                inputService.Pop();

            Container.Resolve<LevelTimeService>().ShowPanel();
        }

        public void Update()
        {
            if (uFrameKernel.IsKernelLoaded && panelTransform.gameObject.activeSelf)
            {
                if (inputService.GetInputDown("dialogue"))
                {
                    PointerEventData pointerData = new PointerEventData(EventSystem.current);
                    pointerData.position = Input.mousePosition;

                    List<RaycastResult> results = new List<RaycastResult>();
                    EventSystem.current.RaycastAll(pointerData, results);

                    bool isValid = false;
                    for (int i = 0; i < results.Count; i++)
                    {
                        // Only hits on direct children of the panel count, so a click elsewhere,
                        // or on a nested element of a window, leaves the dialogue open.
                        if (results[i].gameObject.transform.parent == this.panelTransform)
                        {
                            isValid = true;
                            break;
                        }
                    }

                    if (isValid)
                    {
                        HideTooltip();

                        if(showQueue.Count > 0)
                        {
                            // Later nodes use the default addInputLayer of true.
                            ShowTooltip(showQueue[0].icon, showQueue[0].text, showQueue[0].windowIndex);
                            showQueue.RemoveAt(0);
                        }
                        else
                            PlayMakerFSM.BroadcastEvent("DIALOGUE_CLOSED");

                    }
                }    
            }
        }

        public bool IsDialogShow()
        {
            return panelTransform.gameObject.activeSelf;
        }
    }
}
