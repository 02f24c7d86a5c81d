/*
 * Draggable jigsaw piece whose position and links are saved per scene in the user profile. A press
 * starts _Drag, which gives the piece the smallest z and moves it with the pointer, along with
 * every piece in its group, while input is held. It then clamps the piece to the screen, joins
 * matching neighbours through JigsawPartSlot children, checks for a win and saves every piece.
 * UpdatePosition moves the whole group by one delta, and Check rebuilds every member's group when
 * a join happens. When ten pieces are joined, the puzzle is marked completed, all pieces are reset
 * and hidden, and the full image fades in.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using uFrame.Kernel;

using UniRx;

using GartaLin.Services;

namespace GartaLin.Classes
{
    public class JigsawPart : MapEntity
    {
        /// <summary>
        /// Prevents a second press from starting another drag while one is running.
        /// </summary>
        bool isDragging = false;
        /// <summary>
        /// Lists the other pieces joined to this one, excluding itself. After a join, every
        /// member's array lists all the others.
        /// </summary>
        public JigsawPart[] group = new JigsawPart[0];
        /// <summary>
        /// The solved position, applied when the puzzle is completed or was already completed.
        /// </summary>
        public Vector3 defaultPosition;
        public JigsawPart[] links;

        int puzzleNumber;

        public override void Awake()
        {
            base.Awake();
            this.isNeedAutoalign = false;

            // Pieces whose name the profile has not marked as collected are deactivated.
            if (!UserProfileManager.GetInstance().GetCurrentProfile().IsPuzzleCollected(this.name))
            {
                gameObject.SetActive(false);
            }

            // Parsed from the scene name as in JigsawFullImage: the text after the first
            // underscore must be an integer.
            this.puzzleNumber = int.Parse(Application.loadedLevelName.Split('_')[1]);
        }

        protected override IEnumerator Start()
        {
            // Load runs before the base Start coroutine is returned, so the saved position is in
            // place first.
            this.Load();
            return base.Start();
        }

        public override void OnInputDown()
        {
            base.OnInputDown();
            if (!this.isDragging)
            {
                this.StartCoroutine(this._Drag());
            }
        }

        IEnumerator _Drag()
        {
            this.isDragging = true;

            MoveUp();

            InputService inputService = uFrameKernel.Container.Resolve<InputService>();
            float time = 0f;
            Vector3 originalPosition = transform.position;

            // The offset keeps the grab point under the pointer instead of jumping the piece's
            // origin to it.
            Vector3 offset = inputService.GetPointerPosition() - transform.position;

            while (inputService.GetIsInputDown())
            {
                UpdatePosition(inputService.GetPointerPosition() - offset);
                time += Time.deltaTime;
                yield return null;
            }

            // The piece is clamped first so joining checks its final place, then joins and the win
            // check run, and only then is everything saved.
            AlignToScreen();
            CheckGroup();
            SaveAll();

            isDragging = false;
        }

        private void SetDefaultPosition()
        {
            this.transform.position = this.defaultPosition;
        }

        private void SaveAll()
        {
            // Every piece is saved, because one drag can move and regroup several pieces; the
            // profile is written once afterwards.
            FindObjectsOfType<JigsawPart>().ToList().ForEach(x => x.Save());
            UserProfileManager.GetInstance().Save();

        }

        private void Load()
        {
            UserProfile profile = UserProfileManager.GetInstance().GetCurrentProfile();

            if (profile.storage.ContainsKey(Application.loadedLevelName + "_jigsaw_" + this.name))
            {
                System.Collections.Hashtable save = profile.storage[Application.loadedLevelName + "_jigsaw_" + this.name] as System.Collections.Hashtable;
                // The coordinates are stored boxed, so the casts need them to be floats. The saved
                // zrot is not restored here.
                this.transform.position = new Vector3((float)save["x"], (float)save["y"], (float)save["z"]);
                // Group members are looked up by name with GameObject.Find, which only finds
                // active objects; a missing one makes GetComponent fail.
                this.group = (save["group"] as string[]).Select(x => GameObject.Find(x).GetComponent<JigsawPart>()).ToArray();
            }
            // For a completed puzzle, the piece is placed at its solved position and its collider
            // and renderer are turned off, overriding the saved position.
            if (profile.IsPuzzleCompleted(puzzleNumber))
            {
                this.GetComponent<Collider2D>().enabled = false;
                this.transform.position = this.defaultPosition;
                this.gameObject.GetComponent<SpriteRenderer>().enabled = false;
            }
            
        }

        private void Save()
        {
            UserProfile profile = UserProfileManager.GetInstance().GetCurrentProfile();

            System.Collections.Hashtable saveItem = new System.Collections.Hashtable();
            saveItem.Add("group", this.group.Select(x => x.name).ToArray());
            saveItem.Add("x", this.transform.position.x);
            saveItem.Add("y", this.transform.position.y);
            saveItem.Add("z", this.transform.position.z);
            saveItem.Add("zrot", this.transform.eulerAngles.z);

            // The key is the scene name plus "_jigsaw_" plus the piece name, so piece p1 in scene
            // jig_2 is stored under jig_2_jigsaw_p1.
            profile.storage[Application.loadedLevelName + "_jigsaw_" + this.name] = saveItem;
        }

        public void MoveUp()
        {
            // Gives this piece and its group a z 0.1 below the smallest z, then renumbers every
            // piece from -10 in steps of 0.1 in that order, so z values do not drift on each drag.
            // Example: pieces at -10, -9.9 and -9.8, with the last one dragged, go to -10.1, then
            // to -10, -9.9 and -9.8 respectively.
            float z = FindObjectsOfType<JigsawPart>().Select(x => x.transform.position.z).Min();
            this.UpdatePosition(new Vector3(this.transform.position.x, this.transform.position.y, z - 0.1f));
            var parts = FindObjectsOfType<JigsawPart>().OrderBy(x => x.transform.position.z).ToArray();
            for (int i = 0; i < parts.Length; i++)
            {
                parts[i].transform.position = new Vector3(parts[i].transform.position.x, parts[i].transform.position.y, -10f + i * 0.1f);
            }
        }

        public void CheckGroup()
        {
            Check();
            // group is read after this piece's own Check, so newly joined pieces are checked too.
            // The loop keeps the array it started with even if checks replace group. Only active
            // members are checked.
            foreach (JigsawPart linked in group)
            {
                if (linked.gameObject.activeSelf)
                {
                    linked.Check();
                }
            }

            CheckWin();
        }

        public void CheckWin()
        {
            // A win needs this piece joined with nine others, a fixed total of ten pieces.
            if (this.group.Length + 1 == 10)
            {
                this.StartCoroutine(this.WinCoroutine());
            }
        }

        public IEnumerator WinCoroutine()
        {
            SoundManager.GetInstance().PlaySound("complete_puzzle");
            UserProfile profile = UserProfileManager.GetInstance().GetCurrentProfile();
            // The flag reaches storage through SaveAll below.
            profile.SetPuzzleCompleted(puzzleNumber);
                
            foreach (var part in FindObjectsOfType<JigsawPart>())
            {
                part.SetDefaultPosition();
                part.GetComponent<Collider2D>().enabled = false;
                part.GetComponent<SpriteRenderer>().enabled = false;

            }

            // A JigsawFullImage must exist in the scene, or this call fails.
            FindObjectOfType<JigsawFullImage>().Complete();
            this.SaveAll();

            NextButtonMap();

            yield return null;
        }

        private void NextButtonMap()
        {
            // Puzzles 1 to 3 store 41 to 43, puzzle 4 stores 54, and any other number leaves the
            // key unchanged.
            if (puzzleNumber <= 3)
            {
                UserProfileManager.GetInstance().GetCurrentProfile().storage["latest_map_button"] = puzzleNumber + 40;
            }
            else if (puzzleNumber == 4)
            {
                UserProfileManager.GetInstance().GetCurrentProfile().storage["latest_map_button"] = 40 + 10 + 4;
            }
        }

        public void Check()
        {
            JigsawPartSlot[] childSlots = this.GetComponentsInChildren<JigsawPartSlot>();
            // Slots whose target piece is already in the group are skipped.
            childSlots = childSlots.Where(x => !this.group.Contains(x.slotObject)).ToArray();
            foreach (JigsawPartSlot slot in childSlots)
            {
                {
                    // A join needs the slot within 1 world unit of its target in x and y, nearly
                    // equal z components of the two rotation quaternions, and an active target.
                    if (((Vector2)slot.transform.position - (Vector2)slot.slotObject.transform.position).magnitude < 1f)
                    {
                        if (Mathf.Approximately(slot.transform.rotation.z, slot.slotObject.transform.rotation.z) && slot.slotObject.gameObject.activeSelf)
                        {
                            Vector3 delta = slot.transform.position - slot.slotObject.transform.position;

                            // Shifts this piece and its group by the slot's offset, so the slot
                            // lands exactly on the target's position.
                            this.UpdatePosition(this.transform.position - delta);
                            // The union is this piece, its group, the target, the target's group
                            // and each of their groups. Distinct removes repeats, and each member
                            // gets the union minus itself. Example: A with group {B} joining C
                            // with group {D} gives each of the four the other three.
                            List<JigsawPart> union = new List<JigsawPart>();
                            union.Add(this);
                            union.AddRange(this.group);
                            union.Add(slot.slotObject);
                            foreach(var slotGroup in slot.slotObject.group)
                            {
                                union.Add(slotGroup);
                                union.AddRange(slotGroup.group);
                            }
                            union = union.Distinct().ToList();
                            foreach (var part in union)
                            {
                                part.group = union.Where(x => x != part).ToArray();
                            }
                        }
                    }
                }
            }
        }

        public void UpdatePosition(Vector3 position)
        {
            // The delta is old minus new, and each member subtracts it, so the group keeps its
            // layout. Example: moving from (2,0) to (5,1) gives a delta of (-3,-1), so a member at
            // (3,0) moves to (6,1).
            Vector3 deltaPosition = this.transform.position - position;

            this.transform.position = position;
            foreach (JigsawPart linked in this.group)
            {
                linked.transform.position -= deltaPosition;
            }
        }

        public void AlignToScreen()
        {
            // Clamps the piece's origin to the screen rectangle in screen space. The screen z from
            // WorldToScreenPoint is reused by ScreenToWorldPoint, so the piece keeps its depth.
            Vector3 piecePos = Camera.main.WorldToScreenPoint(this.transform.position);
            if (piecePos.x < 0f)
                piecePos.x = 0f;
            if (piecePos.x > Screen.width)
                piecePos.x = Screen.width;
            if (piecePos.y < 0f)
                piecePos.y = 0f;
            if (piecePos.y > Screen.height)
                piecePos.y = Screen.height;
            UpdatePosition(Camera.main.ScreenToWorldPoint(piecePos));
        }
    }
}
