/*
 * Fills a row of resource slots with the cost of an action. When checkResources is set, any amount
 * the player can't afford turns red. For worker types other than WORKER, the first slot shows the
 * required worker and the resources move one slot to the right. The resource manager and worker
 * manager are resolved from the kernel container the first time they are used, unless they were
 * assigned earlier through their setters.
 */
using UnityEngine;
using UnityEngine.UI;
using GartaLin.Classes;
using uFrame.Kernel;

namespace GartaLin.Components
{
    public class UIHintResources : MonoBehaviour
    {
        /// <summary>
        /// Collected once in Awake in hierarchy order; Setup writes to them by index.
        /// </summary>
        private UIHintResourceSlot[] slots;
        private ResourceManager _resourceManager;
        private GartaLin.Services.WorkerManager _workerManager;
        private readonly Color mColor = new Color(0.1411765f, 0.03529412f, 0.003921569f, 255);

        public ResourceManager resourceManager
        {
            get
            {
                // Resolved on first use, so this must not run before the kernel container is
                // ready.
                if (_resourceManager == null)
                {
                    _resourceManager = uFrameKernel.Container.Resolve<ResourceManager>();
                }

                return _resourceManager;
            }
            set
            {
                _resourceManager = value;
            }
        }

        public GartaLin.Services.WorkerManager workerManager
        {
            get
            {
                if (_workerManager == null)
                {
                    _workerManager = uFrameKernel.Container.Resolve<GartaLin.Services.WorkerManager>();
                }

                return _workerManager;
            }
            set
            {
                _workerManager = value;
            }
        }

        public void Awake()
        {
            slots = GetComponentsInChildren<UIHintResourceSlot>();
        }

        /// <summary>
        /// Shows a count of "1" and an icon named after the lowercased worker type. If that worker
        /// is missing, the text turns red. When the action was clicked, a missing worker changes
        /// the text to "-1", while an available worker hides the slot.
        /// </summary>
        private void BrotherHandler(UIHintResourceSlot slot, WorkerEntity.eWorkerType workerType, bool click)
        {
            slot.gameObject.SetActive(true);

            slot.SetText("1");
            slot.SetIcon("Icons/SimpleResources/" + workerType.ToString().ToLower());
            slot.SetTextColor(mColor);

            if (!workerManager.IsHaveWorker(workerType))
            {
                slot.SetTextColor(Color.red);
                if (click)
                {
                    slot.SetText("-1");
                    MarkBuilding(workerType);
                }
            }
            else if (click)
            {
                slot.gameObject.SetActive(false);
            }
        }

        private void MarkBuilding(WorkerEntity.eWorkerType workerType)
        {
            LivingBuilding[] buildings = GameObject.FindObjectsOfType<LivingBuilding>();
            foreach (LivingBuilding building in buildings)
            {
            }
        }

        /// <summary>
        /// Resources that do not fit into the available slots are not shown. With WORKER, slot i
        /// shows resources[i]; extra slots are hidden.
        /// </summary>
        public void Setup(Resource[] resources, bool checkResources = false, WorkerEntity.eWorkerType workerType = WorkerEntity.eWorkerType.WORKER, bool click = false)
        {
            // Icons are looked up under "Icons/SimpleResources/" using the lowercased resource
            // type name.
            if (workerType == WorkerEntity.eWorkerType.WORKER)
            {
                for (int i = 0; i < slots.Length; i++)
                {
                    if (i < resources.Length)
                    {
                        slots[i].gameObject.SetActive(true);

                        slots[i].SetText(resources[i].Count.ToString());
                        slots[i].SetIcon("Icons/SimpleResources/" + resources[i].Type.ToString().ToLower());
                        slots[i].SetTextColor(mColor);

                        if (checkResources)
                        {
                            // Red means there is not enough in stock, or the listed amount is
                            // negative.
                            if (resourceManager.GetCount(resources[i].Type) < resources[i].Count || resources[i].Count < 0)
                            {
                                slots[i].SetTextColor(Color.red);
                            }
                        }
                    }
                    else
                    {
                        slots[i].gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                // Slot 0 is always used here, so at least one slot must exist.
                BrotherHandler(slots[0], workerType, click);
             
                for (int i = 1; i < slots.Length; i++)
                {
                    // Offset of one: with 3 resources and 5 slots, slots 1–3 show resources 0–2
                    // and slot 4 is hidden.
                    if (i < resources.Length + 1)
                    {
                        slots[i].gameObject.SetActive(true);

                        slots[i].SetText(resources[i - 1].Count.ToString());
                        slots[i].SetIcon("Icons/SimpleResources/" + resources[i - 1].Type.ToString().ToLower());
                        slots[i].SetTextColor(mColor);

                        if (checkResources)
                        {
                            if (resourceManager.GetCount(resources[i - 1].Type) < resources[i -1 ].Count || resources[i - 1].Count < 0)
                            {
                                slots[i].SetTextColor(Color.red);
                            }
                        }
                    }
                    else
                    {
                        slots[i].gameObject.SetActive(false);
                    }
                }
            }
        }

    }

    /// <summary>
    /// A single icon-and-amount cell that UIHintResources fills in.
    /// </summary>
    public class UIHintResourceSlot : MonoBehaviour
    {
        private Image icon;
        private Text text;

        public void Awake()
        {
            // Takes the first Image and Text found on this object or its children, starting with
            // the object itself.
            icon = this.GetComponentInChildren<Image>();
            text = this.GetComponentInChildren<Text>();
        }

        public void SetIcon(string path)
        {
            icon.sprite = GartaLin.Utils.SpriteDatabase.GetSprite(path);
        }

        public void SetText(string text)
        {
            this.text.text = text;
        }

        public void SetTextColor(Color color)
        {
            text.color = color;
        }
    }
}
