/*
 * Debug tooling aimed mainly at the editor. In every build it counts clicks as tasks created minus
 * tasks cancelled. In the editor it also shows that count with the play time, records the position
 * of each task target during play, and writes those positions to a per-level file on a three-star
 * win. The "guide" console command reads that file back and runs GuideWizard. GuideWizard steps
 * through the recorded positions with the arrow keys and shows task markers. Each Return press
 * there hands over to _PrepareRectangles, which lets the user draw highlight rectangles and saves
 * a screenshot as a guide image. The WBCommand methods are static and reach services through the
 * kernel container.
 */
using UnityEngine;
using System.Collections;
using GartaLin;
using GartaLin.Classes;
using System.IO;
using GartaLin.Utils;
using System.Linq;
using UniRx;
using System.Collections.Generic;
using UnityEngine.UI;
using uFrame.Kernel;

namespace GartaLin.Services
{
    public class DebugService : SystemServiceMonoBehavior
    {
        public GameObject guideEditor;
        public GameObject guideRect;
        public static bool openmap;
        /// <summary>
        /// Static, so once Cheat sets it the value stays for the rest of the session.
        /// </summary>
        public static bool ignorepath;
        /// <summary>
        /// Goes up for each EventTaskCreated and down for each EventTaskCancelled, in every build.
        /// </summary>
        public int clickCount;
        public Text statusText;
        /// <summary>
        /// Throttles the status-text refresh in Update through Tick.
        /// </summary>
        Timer timer = new Timer(1, -1);
        bool isEditorCoroutineStarted;
        /// <summary>
        /// Set by GuideWizard and not reset here, so after the wizard starts OnLevelWin no longer
        /// overwrites the recording.
        /// </summary>
        bool isGuideEditor;
        /// <summary>
        /// Suffix of the saved guide image name; it goes up after each capture, giving L_0.png,
        /// L_1.png and so on for level L.
        /// </summary>
        int currentGuide;

        /// <summary>
        /// Parallel to posRecords: the same index refers to the same task, which is why both lists
        /// are always added to and removed from together.
        /// </summary>
        List<ITaskTarget> taskRecords = new List<ITaskTarget>();
        List<Vector3> posRecords = new List<Vector3>();

        public DebugService()
        {

        }

        public override void Setup()
        {
            base.Setup();
            // These counters run in every build; the recording subscriptions below are added only
            // in the editor.
            OnEvent<EventTaskCreated>().Subscribe(x =>
            {
                clickCount++;
            });

            OnEvent<EventTaskCancelled>().Subscribe(x =>
            {
                clickCount--;
            });

            if (!Application.isEditor && statusText != null)
                statusText.gameObject.SetActive(false);

            if (Application.isEditor)
            {
                OnEvent<EventTaskCreated>().Subscribe(x =>
                {
                    OnTaskCreated(x.target);
                });
                OnEvent<EventTaskCancelled>().Subscribe(x =>
                {
                    OnTaskCancelled(x.target);
                });
                OnEvent<LevelGameWin3Stars>().Subscribe(x => 
                {
                    OnLevelWin();
                });
            }

        }

        private void OnLevelWin()
        {
            if (isGuideEditor)
                return;

            var lvl = Container.Resolve<LevelSettingsService>().currentLevel;
            // Same path the Guide command reads, e.g. level 5 gives "../../Rec/5.txt" resolved by
            // PathUtils.GetPath.
            var path = PathUtils.GetPath("../../Rec/" + lvl + ".txt");
            // Only positions are written, as a Vector3Serializable array, which Guide casts back
            // to; the task objects themselves are not saved.
            BinarySerializer.Serialize(path, posRecords.Select(Vector3Serializable.FromVector3).ToArray());
        }

        private void OnTaskCancelled(ITaskTarget target)
        {
            // LastIndexOf removes the most recent record of that target, so a target tasked twice
            // and cancelled once keeps its earlier entry.
            var idx = taskRecords.LastIndexOf(target);
            if (idx > -1)
            {
                taskRecords.RemoveAt(idx);
                posRecords.RemoveAt(idx);
            }
        }

        private void OnTaskCreated(ITaskTarget target)
        {
            taskRecords.Add(target);
            posRecords.Add(target.GetGameObject().transform.position);
        }

        public void Update()
        {
            // Refreshes only in the editor and only on frames where timer.Tick() returns true, not
            // every frame.
            if (Application.isEditor && timer.Tick())
            {
                if (statusText != null)
                {
                    var info = string.Format("click: {0} time: {1}",
                        clickCount,
                        Container.Resolve<LevelTimeService>().GetFullTimePlay());

                    if (statusText.text != info)
                        statusText.text = info;
                }

            }
        }

        /// <summary>
        /// Records hold positions rather than objects, so each one is mapped back to whichever
        /// ResourceMapEntity is now closest in x and y (z is dropped by the Vector2 conversion).
        /// First throws InvalidOperationException when no such entity exists.
        /// </summary>
        ResourceMapEntity GetEntityByPosition(Vector3 position)
        {
            return FindObjectsOfType<ResourceMapEntity>()
                .OrderBy(x => Vector2.Distance(x.transform.position, position))
                .First();
        }

        public void HideUIElement(string elem)
        {
            // GameObject.Find returns null when no active object has that name, and the overload
            // below then does nothing.
            HideUIElement(GameObject.Find(elem));
        }

        public void HideUIElement(GameObject element)
        {
            if (element != null)
            {
                // Hides the element by setting the CanvasGroup alpha to 0 and adds a CanvasGroup
                // if one is missing. The object stays active, and the group's interactable and
                // blocksRaycasts settings are left as they are.
                var c = element.GetComponent<CanvasGroup>();
                if (c == null)
                {
                    c = element.AddComponent<CanvasGroup>();
                }
                c.alpha = 0;
            }
        }

        /// <summary>
        /// Runs one iteration per frame and never exits. RightArrow shows the marker for the next
        /// recorded position, and LeftArrow hides the current one and steps back. A mouse click
        /// toggles markers. Return starts the rectangle editor and then completes every shown task.
        /// </summary>
        public IEnumerator GuideWizard(Vector3[] records)
        {
            isGuideEditor = true;
            var taskMarkers = Container.Resolve<TaskMarkerService>();
            var inputService = Container.Resolve<InputService>();
            inputService.Push("guidewizard");

            HideUIElement("level-time-panel");
            HideUIElement("goals-panel");
            HideUIElement("resource-manager");
            HideUIElement("ui-spell-panel");
            HideUIElement("ui-menu-button-container");
            HideUIElement("guide-help");
            HideUIElement("simple-bar-service");
            HideUIElement("timebar-service");
            HideUIElement("ui-hint");

            statusText.enabled = false;
            // Turns off the level's rule controller so gameplay rules do not act while the guide
            // is being staged.
            Container.Resolve<LevelRuleController>().enabled = false;

            var currentObjects = new List<ResourceMapEntity>();

            // Ranges from -1 to records.Length: -1 means no record shown yet, and records.Length
            // means past the last one.
            var idx = -1;

            while (true)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    // TASK PICK
                    var picked = inputService.GetObjectUnderMouse();
                    if (picked != null)
                    {
                        var target = picked.GetComponent<ResourceMapEntity>();
                        if (target != null)
                        {
                            // Clicking a marked entity hides its marker. Clicking an unmarked one
                            // re-shows it only if it was added in the current step. The entity
                            // stays in currentObjects either way.
                            if (taskMarkers.HaveMarker(target))
                            {
                                Publish(new HideTaskMarkerCmd()
                                {
                                    target = target
                                });
                            }
                            else if (currentObjects.IndexOf(target) > -1)
                            {
                                Publish(new ShowTaskMarkerCmd()
                                {
                                    target = target
                                });
                            }
                        }
                    }
                }

                if (Input.GetKeyDown(KeyCode.RightArrow))
                {
                    // With 3 records, presses move idx from -1 to 0, 1 and 2, showing each record.
                    // The fourth press makes it 3 and shows nothing. A later press would make it
                    // 4, which the clamp below returns to 3.
                    idx++;
                    if (idx < records.Length && idx > -1)
                    {
                        var entity = GetEntityByPosition(records[idx]);
                        Publish(new ShowTaskMarkerCmd()
                        {
                            target = entity,
                            isNormal = true
                        });
                        currentObjects.Add(entity);
                    }

                    if (idx > records.Length)
                        idx = records.Length;
                }

                if (Input.GetKeyDown(KeyCode.LeftArrow))
                {
                    // The marker at idx is hidden before stepping back. From idx 3 with 3 records,
                    // the first LeftArrow only moves to 2, and the second hides record 2.
                    if (idx < records.Length && idx > -1)
                    {
                        var entity = GetEntityByPosition(records[idx]);
                        Publish(new HideTaskMarkerCmd()
                        {
                            target = entity
                        });
                        currentObjects.Remove(entity);
                    }

                    idx--;
                    if (idx < -1)
                        idx = -1;
                }

                if (Input.GetKeyDown(KeyCode.Return))
                {
                    // Waits until the rectangle editor has finished and saved its screenshot
                    // before the shown tasks are completed.
                    yield return StartCoroutine(_PrepareRectangles());

                    for (int i = 0; i < currentObjects.Count; i++)
                    {
                        Publish(new HideTaskMarkerCmd()
                        {
                            target = currentObjects[i]
                        });
                        // Each entity shown in this step has its marker hidden and is completed
                        // with SimulateTaskComplete, and the list is then reset so the next step
                        // starts empty.
                        currentObjects[i].SimulateTaskComplete();
                    }
                    currentObjects.Clear();
                }


                // Yields once per frame; without it the endless loop would block the main thread.
                yield return null;

            }
        }

        public IEnumerator _PrepareRectangles()
        {
            // This coroutine starts on the frame Return was pressed, so waiting one frame stops
            // GetKeyDown(Return) from ending the loop at once.
            yield return null;
            Container.Resolve<InputService>().Push("guide-editor");
            guideEditor.SetActive(true);

            var rectangles = new List<GameObject>();

            while (!Input.GetKeyDown(KeyCode.Return))
            {
                if (Input.GetMouseButtonDown(0))
                {
                    // Clones the guideRect template under the same parent, leaving the template
                    // itself untouched.
                    var newRect = Instantiate(guideRect, guideRect.transform.parent);
                    newRect.SetActive(true);
                    var rect = newRect.GetComponent<RectTransform>();

                    var startInput = Input.mousePosition;

                    // Resizes the rectangle every frame while the button is held. Position is the
                    // top-left in world space (smaller x, larger y), and size is taken from the
                    // screen-space drag. A drag from (100,300) to (250,200) gives width 150 and
                    // height 100.
                    while (Input.GetMouseButton(0))
                    {
                        var startPposition = Camera.main.ScreenToWorldPoint(startInput);

                        var currentInput = Input.mousePosition;
                        var currentPosition = Camera.main.ScreenToWorldPoint(currentInput);

                        var sx = Mathf.Min(startPposition.x, currentPosition.x);
                        var sy = Mathf.Max(startPposition.y, currentPosition.y);

                        var width = Mathf.Abs(startInput.x - currentInput.x);
                        var height = Mathf.Abs(startInput.y - currentInput.y);

                        rect.position = new Vector3(sx, sy, rect.position.z);
                        rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
                        rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);

                        yield return null;
                    }

                    rectangles.Add(newRect);
                }

                // Right-click deletes the first rectangle whose world bounds strictly contain the
                // cursor; the break stops the loop right after RemoveAt shifts the indexes.
                if (Input.GetMouseButtonDown(1))
                {
                    for (int i = 0; i < rectangles.Count; i++)
                    {
                        var rect = rectangles[i].GetComponent<RectTransform>();
                        var corners = new Vector3[4];
                        rect.GetWorldCorners(corners);
                        var minX = corners.Select(x => x.x).Min();
                        var minY = corners.Select(y => y.y).Min();

                        var maxX = corners.Select(x => x.x).Max();
                        var maxY = corners.Select(y => y.y).Max();

                        var pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                        if (pos.x > minX && pos.x < maxX && pos.y > minY && pos.y < maxY)
                        {
                            Destroy(rectangles[i]);
                            rectangles.RemoveAt(i);
                            break;
                        }
                    }

                }

                yield return null;
            }

            // The cursor is hidden, and the capture waits for the end of the frame because
            // ReadPixels needs a fully rendered frame to read from.
            Cursor.visible = false;
            yield return new WaitForEndOfFrame();

            // Reads the whole screen into a texture, encodes it as PNG, and destroys the texture
            // before writing the file.
            var texture = new Texture2D(Screen.width, Screen.height);
            texture.ReadPixels(new Rect(0, 0, texture.width, texture.height), 0, 0);
            var lvl = Container.Resolve<LevelSettingsService>().currentLevel;

            var bytes = texture.EncodeToPNG();
            Destroy(texture);

            // For example, level 5 with currentGuide 2 is written to "../../Guides/5_2.png".
            File.WriteAllBytes(PathUtils.GetPath(string.Format("../../Guides/{0}_{1}.png",
                lvl,
                currentGuide)), bytes);

            // The rectangles are destroyed only after the capture, so they appear in the saved
            // image and then disappear from the scene.
            for (int i = 0; i < rectangles.Count; i++)
            {
                Destroy(rectangles[i]);
            }

            rectangles.Clear();
            guideEditor.SetActive(false);
            // Pops the "guide-editor" input frame pushed at the start of this coroutine.
            Container.Resolve<InputService>().Pop();

            currentGuide++;

            Cursor.visible = true;
        }

        public static bool maxalways = false;

        /// <summary>
        /// Sets "comics0_open" through "comics9_open" to true, ten keys, and saves the profile.
        /// </summary>
        [WBCommand("opencomics", "Unlock all comicses")]
        public static void OpenComicses(object[] args)
        {
            var profile = UserProfileManager.GetInstance().GetCurrentProfile();
            for (int i = 0; i < 10; i++)
            {
                profile.storage[string.Format("comics{0}_open", i)] = true;
            }

            UserProfileManager.GetInstance().Save();
        }

        /// <summary>
        /// Being static, the command resolves the DebugService instance from the container to run
        /// GuideWizard as a coroutine on it.
        /// </summary>
        [WBCommand("guide", "Start guide wizard")]
        public static void Guide(object[] args)
        {
            var lvl = uFrameKernel.Container.Resolve<LevelSettingsService>().currentLevel;
            var path = PathUtils.GetPath("../../Rec/" + lvl + ".txt");

            if (File.Exists(path))
            {
                var deserialized = BinarySerializer.Deserialize(path);
                var data = deserialized as Vector3Serializable[];
                var records = data.Select(x => x.ToVector3()).ToArray();
                uFrameKernel.Container.Resolve<DebugService>().StartCoroutine(uFrameKernel.Container.Resolve<DebugService>().GuideWizard(records));
            }
            else
            {
                WBConsole.LogError("No record founded for this level! Can't start guide wizard.");
            }

        }

        /// <summary>
        /// args[1] holds the multiplier, so "setspeed 2" sets Time.timeScale to 2 and "setspeed 0"
        /// pauses scaled time. float.TryParse uses the current culture's decimal separator.
        /// </summary>
        [WBCommand("setspeed", "Setting timescale\nUsage: setspeed [floatmultiplier]")]
        public static void SetSpeed(object[] args)
        {
            if (args.Length > 1)
            {
                var val = args[1] as string;
                float xmul = 1f;
                if (float.TryParse(val, out xmul))
                {
                    Time.timeScale = xmul;
                }
                else
                {
                    WBConsole.LogError("Error to parse [multiplier]: " + args[1]);
                }
            }
            else
                WBConsole.LogError("Usage: setspeed [multiplier]");
        }

        /// <summary>
        /// bool.TryParse accepts "true" or "false" in any letter case; anything else is reported as
        /// a parse error.
        /// </summary>
        [WBCommand("ai", "Enable AI\nUsage: ai true|false")]
        public static void AI(object[] args)
        {
            if (args.Length > 1)
            {
                var val = args[1] as string;
                bool flag = false;
                if (bool.TryParse(val, out flag))
                {
                    uFrameKernel.Container.Resolve<BotService>().Toggle(flag);
                }
                else
                {
                    WBConsole.LogError("Error to parse [flag]: " + args[1]);
                }
            }
            else
                WBConsole.LogError("Require argument [flag]");
        }

        /// <summary>
        /// Marks 50 pieces as collected, with keys "0_0" through "4_9" (k from 0 to 4, l from 0 to
        /// 9).
        /// </summary>
        [WBCommand("collectpuzzles", "Collect all puzzle pieces")]
        public static void CollectPuzzlePieces(object[] args)
        {
            var profile = UserProfileManager.GetInstance().GetCurrentProfile();
            for (int k = 0; k < 5; k++)
            {
                for (int l = 0; l < 10; l++)
                {
                    profile.SetPuzzleCollected(k + "_" + l);
                }
            }

            UserProfileManager.GetInstance().Save();
        }

        [WBCommand("maxresources", "Setup max resources")]
        public static void MaxResources(object[] args)
        {
            uFrameKernel.Container.Resolve<ResourceManager>().SetMax();
        }

        /// <summary>
        /// Same as maxresources, and it also sets the static ignorepath flag.
        /// </summary>
        [WBCommand("cheat", "Setup max resources and ignorepath")]
        public static void Cheat(object[] args)
        {
            uFrameKernel.Container.Resolve<ResourceManager>().SetMax();
            ignorepath = true;
        }
    }
}
