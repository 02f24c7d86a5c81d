/*
 * Pooled collectible star of one of four kinds, whose reward amounts are read from global config.
 * DropFrom arcs it out from a point and gives it 8 seconds of life after a 0.5 second delay.
 * OnUpdate collects it when the pointer comes within rangeCollect, or shrinks it away when time
 * runs out. Collecting flies the star via the pointer to the matching UI element and publishes the
 * reward 0.7 seconds in. OnHideComplete hands the star back to StarGeneratorService.
 */
namespace GartaLin.Classes
{
    using System;
    using System.Collections;
    using GartaLin.Interfaces;
    using GartaLin.Services;
    using UnityEngine;

    public class StarResourceEntity : MapEntity
    {
        /// <summary>
        /// Values are also used as indexes into spriteByType, so the sprites must follow this
        /// order.
        /// </summary>
        public enum eStarType
        {
            SCORE,
            SPELL,
            TIME,
            DAYTIME
        }
        private Timer punchTimer = new Timer(2f);
        public eStarType starType = eStarType.TIME;
        public float rangeCollect = 1f;
        public Sprite[] spriteByType;
        /// <summary>
        /// Seconds of life left after the start delay; zero or below means expired or not yet
        /// dropped.
        /// </summary>
        private float timeout;
        private InputService inputService;
        private bool isCollected = false;
        private int score;
        private float levelTime;
        private float dayTime;
        private float spell;
        private float startDelay;
        private SpriteRenderer spriteRenderer;

        public override void Awake()
        {
            base.Awake();
            this.spriteRenderer = this.GetComponent<SpriteRenderer>();
            // Each reward comes from the "globalsettings"/"global" section, defaulting to 1 when
            // the key is absent.
            this.dayTime = ConfigDatabase.instance.GetSection("globalsettings", "global").GetFloat("star.daytime", 1f);
            this.score = ConfigDatabase.instance.GetSection("globalsettings", "global").GetInt("star.score", 1);
            this.spell = ConfigDatabase.instance.GetSection("globalsettings", "global").GetFloat("star.spell", 1f);
            this.levelTime = ConfigDatabase.instance.GetSection("globalsettings", "global").GetFloat("star.leveltime", 1f);
            this._trailRenderer = GetComponentInChildren<TrailRenderer>();
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();
            this.inputService = uFrame.Kernel.uFrameKernel.Container.Resolve<InputService>();
        }

        public void DropFrom(Vector3 position)
        {
            this.startDelay = 0.5f;
            // Picks the sprite for starType by its enum position.
            this.spriteRenderer.sprite = this.spriteByType[(int)this.starType];
            // The arc goes right or left with equal chance.
            float direction = UnityEngine.Random.Range(0.0f, 1f) > 0.5f ? 1f : -1f;
            float sideStep = UnityEngine.Random.Range(0.4f, 0.6f);
            float riseHeight = UnityEngine.Random.Range(0.5f, 0.8f);
            float landHeight = UnityEngine.Random.Range(-0.5f, 0.1f);
            this.transform.position = position;
            // The star starts almost invisible, and ScaleTo grows it to 1.3 over the same second
            // as the arc.
            this.transform.localScale = Vector3.one * 0.01f;
            // Path of three points. Example: direction 1, sideStep 0.5, riseHeight 0.6 and
            // landHeight -0.2 run from the drop point through (+0.5, +0.6) to (+1.0, -0.2).
            iTween.MoveTo(this.gameObject, iTween.Hash(
                "easetype", "easeOutBack",
                "time", 1f,
                "path",  new Vector3[]{ 
                   this.transform.position,
                   this.transform.position + direction * sideStep * Vector3.right + Vector3.up * riseHeight,
                   this.transform.position + direction * sideStep * Vector3.right * 2f + landHeight * Vector3.up
                 }
            ));
            iTween.ScaleTo(this.gameObject, iTween.Hash(
                "scale", Vector3.one * 1.3f,
                "time", 1f,
                "easetype", "easeOutBack" 
            ));
            this.timeout = 8f;
        }

        private TrailRenderer _trailRenderer;
        public override void Update()
        {
            base.Update();
            // Only during the "tutorial-position" input frame, a live uncollected star with the
            // pointer in range publishes StarCollectedEvent. No flag is set here, so this repeats
            // each frame while the pointer stays in range.
            if (this.timeout <= 0f || this.isCollected || this.inputService == null || this.inputService.GetCurrentFrame() != "tutorial-position")
                return;
            Vector3 pointerPosition = this.inputService.GetPointerPosition();
            if (((Vector2)pointerPosition - (Vector2)this.transform.position).magnitude >= rangeCollect)
                return;
            Publish(new StarCollectedEvent());
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            // The wobble runs whenever punchTimer.Tick(-1f) reports true, including during the
            // delay.
            if (this.punchTimer.Tick(-1f))
                iTween.PunchRotation(this.gameObject, new Vector3(0.0f, 0.0f, 20f), 1f);
            // For the first 0.5 seconds after DropFrom, neither the countdown nor collection runs.
            if (this.startDelay > 0f)
            {
                this.startDelay -= Time.deltaTime;
            }
            else
            {
                if (this.timeout <= 0f)
                    return;
                this.timeout -= Time.deltaTime;
                if (this.timeout <= 0f)
                {
                    // When time runs out, the star shrinks over 0.3 seconds and OnHideComplete
                    // returns it to the generator.
                    iTween.ScaleTo(this.gameObject, iTween.Hash("scale", Vector3.one * 0.001f, "time", 0.3f, "oncomplete", "OnHideComplete"));
                }
                else
                {
                    if (this.isCollected || this.inputService == null)
                        return;
                    Vector3 pointerPosition = this.inputService.GetPointerPosition();
                    if (((Vector2)pointerPosition - (Vector2)this.transform.position).magnitude < this.rangeCollect)
                    {
                        // Setting float.MaxValue keeps the countdown from expiring while the
                        // collect flight is running.
                        this.timeout = float.MaxValue;
                        this.Collect();
                    }
                }
            }
        }

        public void Collect()
        {
            // Marking the star collected first stops both collection checks from firing again.
            this.isCollected = true;
            GartaLin.Services.SoundManager.GetInstance().PlaySound("spell_star_whoosh", false);
            this.StartCoroutine(this._Collect());
        }

        private IEnumerator _Collect()
        {
            GetUIPositionCmd cmd = new GetUIPositionCmd();
            switch (this.starType)
            {
                case eStarType.DAYTIME:
                    cmd.elementType = GetUIPositionCmd.eElementType.DAYTIME;
                    break;
                case eStarType.SCORE:
                    cmd.elementType = GetUIPositionCmd.eElementType.SCORE;
                    break;
                case eStarType.SPELL:
                    cmd.elementType = GetUIPositionCmd.eElementType.SPELL;
                    break;
                case eStarType.TIME:
                    cmd.elementType = GetUIPositionCmd.eElementType.LEVELTIME;
                    break;
            }
            // cmd.result is read right after Publish, so the flight uses whatever position it
            // holds once Publish returns.
            this.Publish(cmd);
            // Flies from the star through the current pointer position to the UI element over 1.3
            // seconds, then calls CollectComplete.
            iTween.MoveTo(this.gameObject, iTween.Hash(
                "easetype", "easeOutBack",
                "path", new Vector3[] {
                    this.transform.position,
                    this.inputService.GetPointerPosition(),
                    cmd.result
                },
                "oncomplete", "CollectComplete",
                "time", 1.3f
            ));
            iTween.ScaleTo(this.gameObject, iTween.Hash(
                "scale", Vector3.one * 0.1f,
                "delay", 0.3f
            ));
            // The reward is published 0.7 seconds into the 1.3 second flight.
            yield return new WaitForSeconds(0.7f);
            this.PunchValue();
            yield return null;
        }

        public void PunchValue()
        {
            switch (this.starType)
            {
                case eStarType.DAYTIME:
                    Publish(new PushDayTimeCmd { time = dayTime });
                    break;
                case eStarType.SCORE:
                    Publish(new PushScoreCmd { score = score });
                    break;
                case eStarType.SPELL:
                    // SPELL stars publish spell points; the other kinds use commands for day time,
                    // score or level time.
                    Publish(new PushPointsEvent { points = spell });
                    break;
                case eStarType.TIME:
                    Publish(new PushLevelTimeCmd { time = levelTime });
                    break;
            }
        }

        public void CollectComplete()
        {
            // Shrinks the star to near zero before handing it back to the generator.
            iTween.ScaleTo(this.gameObject, iTween.Hash(
                "scale", Vector3.one * 0.001f,
                "time", 0.3f,
                "oncomplete", "OnHideComplete"
            ));
        }

        public void OnHideComplete()
        {
            uFrame.Kernel.uFrameKernel.Container.Resolve<GartaLin.Services.StarGeneratorService>().ReturnStar(this);
        }

        public override void OnPoolFetch()
        {
            base.OnPoolFetch();
            // Resets the collected flag and the scale so a reused star starts fresh; clearing the
            // trail removes any streak from its last position.
            this.isCollected = false;
            this.gameObject.SetActive(true);
            this.transform.localScale = Vector3.one;
            if (this._trailRenderer != null)
            {
                this._trailRenderer.Clear();
            }
        }
        public override void OnPoolRelease()
        {
            base.OnPoolRelease();
            this.gameObject.SetActive(false);
            // timeout is left positive on release, and DropFrom sets it to 8 again.
            this.timeout = 10f;
            if (this._trailRenderer != null)
            {
                this._trailRenderer.Clear();
            }
        }
    }
}
