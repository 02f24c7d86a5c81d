/*
 * Drives one on-screen hint panel and, in a second namespace, routes mouse input through a stack
 * of open UI frames. ShowHintCmd fills the panel's sections from an IHintable, and command fields
 * override the target's values. HideHintCmd only lowers a target alpha, which Update fades the
 * CanvasGroup toward, while LateUpdate keeps a visible panel at its target and inside the screen.
 * InputService pushes and pops frame names and publishes PauseEvent as frames open and close. It
 * also turns clicks and hover into events and SendMessage calls on the object under the pointer.
 */
namespace GartaLin.Services
{
    using Classes;
    using Components;
    using Events;
    using Interfaces;

    using UnityEngine;
    using UnityEngine.UI;
    using uFrame.Kernel;
    using UniRx;

    /// <summary>
    /// Each override string replaces the target's value only when it is non-empty, and each
    /// override array only when it is non-null. workerType is read only when overrideRequire is
    /// set. The show flags hide a section even when it has content, and click reaches only the
    /// require section.
    /// </summary>
    public class ShowHintCmd
    {
        public IHintable target;
        public string overrideHeader;
        public string overrideDescription;
        public string overrideRequireString;
        public Resource[] overrideRequire;
        public WorkerEntity.eWorkerType workerType;
        public string overrideProduceString;
        public Resource[] overrideProduce;
        public string overrideWillProduceString;
        public Resource[] overrideWillProduce;
        public string overrideStackString;
        public Resource[] overrideStack;
        public bool click;
        public bool showHeader = true;
        public bool showDescription = true;
        public bool showRequire = true;
        public bool showProduce = true;
        public bool showWillProduce = true;
        public bool showStack = true;
        /// <summary>
        /// Dark gray by default: 50 of 255 in each channel, about 0.196.
        /// </summary>
        public Color headerColor = new Color(50f / 255f, 50f / 255f, 50f / 255f);
    }

    public class HideHintCmd
    {
        public IHintable target;
    }

    public class HintService : SystemServiceMonoBehavior
    {
        /// <summary>
        /// Screen margins in pixels that FitToScreen keeps the panel inside, applied at the top,
        /// right and left.
        /// </summary>
        public const float top_offset_c = 40f;
        public const float right_offset_c = 40f;
        public const float left_offset_c = 40f;

        /// <summary>
        /// Alpha change per second of unscaled time, so a full fade in or out takes about a third
        /// of a second.
        /// </summary>
        const float show_speed_c = 3f;

        Transform hintTransform;
        RectTransform hintRectTransform;
        CanvasGroup canvasGroup;
        /// <summary>
        /// Set only to 1 by OnShowHint and to 0 by OnHideHint; Update moves the CanvasGroup alpha
        /// toward it.
        /// </summary>
        float targetAlpha;

        Transform headerTransform;
        Transform descriptionTransform;
        Transform requireTransform;
        Transform produceTransform;
        Transform willProduceTransform;
        Transform stackTransform;

        /// <summary>
        /// Kept so EventResourcesChanged can rebuild the hint with the same overrides.
        /// </summary>
        ShowHintCmd lastShowCmd;
        IHintable target;
        bool isNeedToFit = true;

        public override void Setup()
        {
            base.Setup();

            this.OnEvent<ShowHintCmd>().Subscribe(OnShowHint);
            this.OnEvent<HideHintCmd>().Subscribe(OnHideHint);

            // GameObject.Find returns null for a missing or inactive object, so an active object
            // named ui-hint with a RectTransform and a CanvasGroup must exist when Setup runs.
            hintTransform = GameObject.Find("ui-hint").transform;
            hintRectTransform = hintTransform.gameObject.GetComponent<RectTransform>();
            canvasGroup = hintTransform.GetComponent<CanvasGroup>();
            // The panel starts invisible until the first ShowHintCmd raises targetAlpha.
            canvasGroup.alpha = 0f;

            headerTransform = hintTransform.Find("header");
            descriptionTransform = hintTransform.Find("description");
            requireTransform = hintTransform.Find("container/require");
            produceTransform = hintTransform.Find("container/produce");
            willProduceTransform = hintTransform.Find("container/willproduce");
            stackTransform = hintTransform.Find("container/stack");

            this.OnEvent<EventResourcesChanged>().Subscribe(x =>
            {
                // The command is replayed only while the hint is meant to be visible, so resource
                // changes refresh the shown figures but never rebuild a hidden hint.
                if (targetAlpha > 0f && lastShowCmd != null)
                    OnShowHint(lastShowCmd);
            });

            this.OnEvent<EventObjectMoved>().Subscribe(x =>
            {
                // Casting both sides to object compares references, so only the object the hint
                // belongs to moves the panel.
                if ((object)target == (object)x.target)
                    hintRectTransform.position = x.target.GetHintPosition();
            });
        }

        public void OnShowHint(ShowHintCmd cmd)
        {
            lastShowCmd = cmd;
            targetAlpha = 1f;
            target = cmd.target;
            // Each value below comes from the command when it is set, and otherwise from the
            // target.
            hintRectTransform.position = cmd.target.GetHintPosition();

            string header = string.IsNullOrEmpty(cmd.overrideHeader) ? cmd.target.GetHeader() : cmd.overrideHeader;
            string description = string.IsNullOrEmpty(cmd.overrideDescription) ? cmd.target.GetDescription() : cmd.overrideDescription;
            string requireString = string.IsNullOrEmpty(cmd.overrideRequireString) ? cmd.target.GetRequireString() : cmd.overrideRequireString;
            Resource[] require = cmd.overrideRequire == null ? cmd.target.GetRequire() : cmd.overrideRequire;
            // The worker type follows overrideRequire rather than a field of its own. A command
            // that overrides the require list also supplies its worker type, which is the enum's
            // default if left unset.
            WorkerEntity.eWorkerType workerType = cmd.overrideRequire == null ? cmd.target.GetWorkerType() : cmd.workerType;
            string produceString = string.IsNullOrEmpty(cmd.overrideProduceString) ? cmd.target.GetProduceString() : cmd.overrideProduceString;
            Resource[] produce = cmd.overrideProduce == null ? cmd.target.GetProduce() : cmd.overrideProduce;
            string willProduceString = string.IsNullOrEmpty(cmd.overrideWillProduceString) ? cmd.target.GetWillProduceString() : cmd.overrideWillProduceString;
            Resource[] willProduce = cmd.overrideWillProduce == null ? cmd.target.GetWillProduce() : cmd.overrideWillProduce;
            string stackString = string.IsNullOrEmpty(cmd.overrideStackString) ? cmd.target.GetStackString() : cmd.overrideStackString;
            Resource[] stack = cmd.overrideStack == null ? cmd.target.GetStack() : cmd.overrideStack;

            // A section is hidden when its text is empty or its show flag is off.
            if (string.IsNullOrEmpty(header) || !cmd.showHeader)
            {
                headerTransform.gameObject.SetActive(false);
            }
            else
            {
                headerTransform.gameObject.SetActive(true);
                Text headerText = headerTransform.gameObject.GetComponent<Text>();
                headerText.text = header;
                headerText.color = cmd.headerColor;
            }

            if (string.IsNullOrEmpty(description) || !cmd.showDescription)
            {
                descriptionTransform.gameObject.SetActive(false);
            }
            else
            {
                descriptionTransform.gameObject.SetActive(true);
                descriptionTransform.gameObject.GetComponent<Text>().text = description;
            }

            // The require section appears when there are resources to list. With an empty list it
            // still appears when the worker type is anything but WORKER; an empty list with WORKER
            // hides it.
            if (require.Length > 0 && cmd.showRequire)
            {
                requireTransform.gameObject.SetActive(true);
                requireTransform.Find("require-text").GetComponent<Text>().text = requireString;
                requireTransform.GetComponent<UIHintResources>().Setup(require, true, workerType, cmd.click);
            }
            else if (require.Length == 0 && cmd.showRequire && workerType != WorkerEntity.eWorkerType.WORKER)
            {
                requireTransform.gameObject.SetActive(true);
                requireTransform.Find("require-text").GetComponent<Text>().text = requireString;
                requireTransform.GetComponent<UIHintResources>().Setup(require, true, workerType, cmd.click);
            }
            else
            {
                requireTransform.gameObject.SetActive(false);
            }

            if (produce.Length > 0 && cmd.showProduce)
            {
                produceTransform.gameObject.SetActive(true);
                produceTransform.Find("produce-text").GetComponent<Text>().text = produceString;
                // Unlike require, the produce, will-produce and stack sections always pass false,
                // WORKER and no click.
                produceTransform.GetComponent<UIHintResources>().Setup(produce, false, WorkerEntity.eWorkerType.WORKER, false);
            }
            else
            {
                produceTransform.gameObject.SetActive(false);
            }

            if (willProduce.Length > 0 && cmd.showWillProduce)
            {
                willProduceTransform.gameObject.SetActive(true);
                willProduceTransform.Find("will-produce-text").GetComponent<Text>().text = willProduceString;
                willProduceTransform.GetComponent<UIHintResources>().Setup(willProduce, false, WorkerEntity.eWorkerType.WORKER, false);
            }
            else
            {
                willProduceTransform.gameObject.SetActive(false);
            }

            if (stack.Length > 0 && cmd.showStack)
            {
                stackTransform.gameObject.SetActive(true);
                stackTransform.Find("stack-text").GetComponent<Text>().text = stackString;
                stackTransform.GetComponent<UIHintResources>().Setup(stack, false, WorkerEntity.eWorkerType.WORKER, false);
            }
            else
            {
                stackTransform.gameObject.SetActive(false);
            }

            isNeedToFit = true;
        }

        /// <summary>
        /// Only the target alpha changes; target and lastShowCmd stay set, so the content remains
        /// while Update fades it out.
        /// </summary>
        public void OnHideHint(HideHintCmd cmd)
        {
            targetAlpha = 0f;
        }

        public void LateUpdate()
        {
            // Tracking runs only while the panel is shown or fading in, so it stops as soon as
            // OnHideHint sets targetAlpha to 0, even while the fade-out is still visible.
            if (uFrameKernel.IsKernelLoaded && hintTransform.gameObject.activeSelf && targetAlpha > 0f && canvasGroup.alpha > 0f && target != null)
            {
                hintRectTransform.position = target.GetHintPosition();
                // The rect is forced to update before FitToScreen reads its world corners, and
                // again after FitToScreen has moved it.
                hintRectTransform.ForceUpdateRectTransforms();
                FitToScreen(target.GetPosition());
                isNeedToFit = false;
                hintRectTransform.ForceUpdateRectTransforms();
            }
        }

        public void Update()
        {
            // Example: from alpha 0.95, a 0.033 s frame adds about 0.1 and reaches 1.05, which
            // Clamp01 turns into exactly 1, so the check stops; this works because targetAlpha is
            // only ever 0 or 1.
            if (uFrameKernel.IsKernelLoaded && canvasGroup.alpha != targetAlpha)
            {
                if (canvasGroup.alpha > targetAlpha)
                    canvasGroup.alpha -= Time.unscaledDeltaTime * show_speed_c;
                else
                    canvasGroup.alpha += Time.unscaledDeltaTime * show_speed_c;

                canvasGroup.alpha = Mathf.Clamp01(canvasGroup.alpha);
            }
        }

        public void FitToScreen(Vector3 originalPosition)
        {
            // The panel's corners and the screen margins are both taken in world space, so they
            // can be compared directly.
            Vector3[] corners = new Vector3[4];
            hintRectTransform.GetWorldCorners(corners);

            // Screen points (40, 0) and (width - 40, height - 40), mapped to world space, bound
            // the allowed box.
            Vector3 min = Camera.main.ScreenToWorldPoint(new Vector3(left_offset_c, 0f));
            Vector3 max = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width - right_offset_c, Screen.height - top_offset_c));

            float offset = 0f;
            // Finds the largest overshoot above the top margin among the four corners.
            for (int i = 0; i < corners.Length; i++)
            {
                float top = max.y;
                if (corners[i].y > top)
                {
                    float delta = corners[i].y - top;
                    if (delta > offset)
                        offset = delta;
                }
            }

            if (offset > 0f)
            {
                hintTransform.position += Vector3.down * offset;
                // A push of more than 0.1 world units also shifts the panel 3 units sideways, away
                // from the side of x = 0 where the target lies: a target at x = 2 moves it left.
                if (offset > 0.1f)
                {
                    if (originalPosition.x > 0f)
                        hintTransform.position += Vector3.left * 3f;
                    else
                        hintTransform.position += Vector3.right * 3f;
                }
                // Corners are refreshed here so the side checks see the pushed-down panel; they
                // are not refreshed between the left and right shifts.
                hintRectTransform.GetWorldCorners(corners);
            }

            offset = 0f;
            for (int i = 0; i < corners.Length; i++)
            {
                if (corners[i].x < min.x)
                {
                    // For example, min.x = -8 and a corner at -9 give a delta of 1, so the panel
                    // moves 1 unit right.
                    float delta = -corners[i].x + min.x;
                    if (delta > offset)
                        offset = delta;
                }
            }

            if (offset > 0f)
                hintTransform.position += Vector3.right * offset;

            offset = 0f;
            for (int i = 0; i < corners.Length; i++)
            {
                if (corners[i].x > max.x)
                {
                    float delta = corners[i].x - max.x;
                    if (delta > offset)
                        offset = delta;
                }
            }

            if (offset > 0f)
                hintTransform.position += Vector3.left * offset;
        }
    }
}

namespace GartaLin
{
    using Classes;
    using Components;
    using Events;
    using Services;

    using System.Collections.Generic;

    using UnityEngine;
    using UnityEngine.UI;
    using uFrame.IOC;
    using uFrame.Kernel;

    /// <summary>
    /// InputService publishes this with flag true when a pausing frame is pushed. It publishes it
    /// with flag false when the stack is left empty or topped by null or a win frame.
    /// </summary>
    public class PauseEvent
    {
        public bool flag;
    }

    /// <summary>
    /// InputService publishes this for a click that found no object or hit an object the filter
    /// rejects; it leaves gameObject unset.
    /// </summary>
    public class InputHitEmptyEvent
    {
        public GameObject gameObject;
        public eInputType inputType;
    }

    public class InputHitObjectEvent
    {
        public GameObject gameObject;
        public eInputType inputType;
    }

	/// <summary>
	/// Only the frame on top of the stack may read the mouse, and world clicks and hover are
	/// handled only while no frame is open.
	/// </summary>
	public class InputService : SystemServiceMonoBehavior
	{
        /// <summary>
        /// The top entry is the frame that owns input; an empty stack means the game world owns it.
        /// A null entry also counts as an open frame.
        /// </summary>
        Stack<string> frameStack = new Stack<string>();

        float noInputTimeout;

        GameObject currentObject;

        /// <summary>
        /// When set, only this object receives hit events and OnInputEnter; clicks on any other
        /// object are reported as empty.
        /// </summary>
        public GameObject filter;

        public override void Setup()
        {
            base.Setup();

            frameStack.Clear();
        }

        public string GetCurrentFrame()
        {
            if (this.frameStack.Count > 0)
                return this.frameStack.Peek();

            return null;
        }

        public void Push(string frame)
        {
            frameStack.Push(frame);

            // The win frames and null do not pause; any other frame publishes a pause, even when
            // one is already in effect.
            if (frame != "ui-win" && frame != "ui-win-panel" && frame != null)
                uFrameKernel.Instance.Publish(new PauseEvent() { flag = true });
        }

        public void Pop()
        {
            if (frameStack.Count > 0)
                frameStack.Pop();

            // Unpauses when the new top is null, a win frame, or nothing at all; this also
            // publishes when the stack was already empty.
            if (GetCurrentFrame() == null || GetCurrentFrame() == "ui-win" || GetCurrentFrame() == "ui-win-panel")
                uFrameKernel.Instance.Publish(new PauseEvent() { flag = false });
        }

        public bool GetInputDown(string frame = null, eInputType inputType = eInputType.NORMAL)
        {
            // Input reaches a caller only if it names the top frame, or passes null while no frame
            // is open. With frame A on top, GetInputDown("A") reads the mouse and GetInputDown()
            // returns false. The enum's integer value serves as the mouse button index.
            if ((frameStack.Count == 0 && frame == null) || (frameStack.Count != 0 && frame == frameStack.Peek()))
            {
                return Input.GetMouseButtonDown((int)inputType);
            }

            return false;
        }

        public bool GetIsInputDown(string frame = null, eInputType inputType = eInputType.NORMAL)
        {
            if ((frameStack.Count == 0 && frame == null) || (frameStack.Count != 0 && frame == frameStack.Peek()))
            {
                return Input.GetMouseButton((int)inputType);
            }

            return false;
        }

        public Vector3 GetPointerPosition()
        {
            // z is zeroed so the point lies on the 2D plane that the raycasts use.
            Vector3 v = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            v.z = 0f;
            return v;
        }

        public bool IsObjectAllowed(GameObject obj)
        {
            return filter == null || filter == obj;
        }

        public void Update()
        {
            if (uFrameKernel.IsKernelLoaded)
            {
                // Passing a null frame means world clicks are handled only when the frame stack is
                // empty.
                if (GetInputDown(null, eInputType.NORMAL))
                {
                    var obj = GetObjectUnderMouse();
                    if (obj != null && IsObjectAllowed(obj))
                    {
                        Publish(new InputHitObjectEvent() { gameObject = obj, inputType = eInputType.NORMAL });
                        // DontRequireReceiver lets objects without an OnInputDown handler be
                        // clicked without an error.
                        obj.SendMessage("OnInputDown", SendMessageOptions.DontRequireReceiver);
                    }
                    else
                    {
                        Publish(new InputHitEmptyEvent() { inputType = eInputType.NORMAL });
                    }
                }

                if (GetInputDown(null, eInputType.ALTERNATE))
                {
                    var obj = GetObjectUnderMouse();
                    if (obj != null && IsObjectAllowed(obj))
                    {
                        Publish(new InputHitObjectEvent() { gameObject = obj, inputType = eInputType.ALTERNATE });
                        obj.SendMessage("OnInputDownAlternate", SendMessageOptions.DontRequireReceiver);
                    }
                    else
                    {
                        Publish(new InputHitEmptyEvent() { inputType = eInputType.ALTERNATE });
                    }
                }

                GameObject overObject = null;
                // Hover is tracked only while no frame is open. Opening one makes overObject null,
                // which sends OnInputExit to the object that was hovered.
                if (frameStack.Count == 0)
                {
                    overObject = GetObjectUnderMouse();
                }

                if (overObject != currentObject)
                {
                    if (currentObject != null)
                    {
                        currentObject.SendMessage("OnInputExit", SendMessageOptions.DontRequireReceiver);
                    }

                    currentObject = overObject;

                    // OnInputExit goes to any previous object, but OnInputEnter only to allowed
                    // ones. currentObject still records a disallowed object, so it is not treated
                    // as new on every frame.
                    if (currentObject != null && IsObjectAllowed(currentObject))
                    {
                        currentObject.SendMessage("OnInputEnter", SendMessageOptions.DontRequireReceiver);
                    }
                }

                noInputTimeout += Time.deltaTime;
            }
        }

        public GameObject GetObjectUnder(Vector3 position)
        {
            if (Camera.main != null)
            {
                // A raycast with a zero direction tests only the given point.
                var hit = Physics2D.Raycast(position, Vector2.zero);
                if (hit.transform != null)
                {
                    // A ProxyCollider stands in for another object, so its parent is returned
                    // instead of the collider's own object.
                    var proxy = hit.transform.gameObject.GetComponent<ProxyCollider>();
                    if (proxy != null)
                        return proxy.parent;
                    else
                        return hit.transform.gameObject;
                }
            }

            return null;
        }

        public GameObject GetObjectUnderMouse()
        {
            if (Camera.main != null)
            {
                var pointer = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
                pointer.position = Input.mousePosition;

                var results = new System.Collections.Generic.List<UnityEngine.EventSystems.RaycastResult>();
                UnityEngine.EventSystems.EventSystem.current.RaycastAll(pointer, results);

                // Any UI element tagged RaycastBlock under the pointer hides the world below it,
                // so no game object is returned.
                foreach (var result in results)
                {
                    if (result.gameObject.CompareTag("RaycastBlock"))
                        return null;
                }

                RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);

                if (hit.transform != null)
                {
                    var proxy = hit.transform.gameObject.GetComponent<ProxyCollider>();
                    if (proxy != null)
                    {
                        return proxy.parent;
                    }
                    else
                        return hit.transform.gameObject;
                }
            }

            return null;
        }
	}
}
