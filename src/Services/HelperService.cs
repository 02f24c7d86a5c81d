/*
 * Shows short-lived visual cues in the world: pooled arrow sprites over targets or positions, and
 * a trail of footstep markers along a path up to its blocker. Setup registers both templates with
 * the pool and turns ShowErrorPathCmd and ShowArrowCmd events into calls on the public methods.
 * Those methods start coroutines that fetch pooled entities, place them, fade them and release
 * them. Arrows keyed by a guid instead stay until HideArrow fades them, and are tracked in
 * arrowDictionary. Arrows tied to an IHintable are deduplicated through currentArrowTargets while
 * they are on screen.
 */
namespace GartaLin.Services
{
    using Classes;
    using Components;
    using UnityEngine;

    using System.Collections;
    using System.Collections.Generic;

    using uFrame.IOC;
    using uFrame.Kernel;
    using UniRx;

    using Interfaces;

    public class HelperService : SystemServiceMonoBehavior
    {
        public FootstepEntity originalFootstep;

        public Entity originalArrow;

        [Inject]
        public PoolService poolService;

        /// <summary>
        /// Guid arrows stay here from ShowArrow(guid, ...) until _HideArrow has finished fading
        /// them; while a guid is present, further ShowArrow calls with it do nothing.
        /// </summary>
        public Dictionary<string, Entity> arrowDictionary = new Dictionary<string, Entity>();
        
        //  Arrows are showing over buildings
        //  we can have two or more overlapping buildings.
        //  so not to show too many arrows we'll use this list
        List<IHintable> currentArrowTargets = new List<IHintable>();

        public override void Setup()
        {
            base.Setup();
            
            // Fetch is later called with a template's name, so each template is registered here
            // before any event can ask for one.
            poolService.Register(originalFootstep);
            this.OnEvent<ShowErrorPathCmd>().Subscribe(x =>
            {
                this.ShowErrorPath(x.path);
            });

            poolService.Register(originalArrow);

            this.OnEvent<ShowArrowCmd>().Subscribe(x =>
            {
                // A target wins over a position; with no target, a position of exactly
                // Vector3.zero shows nothing. Timeout and scale are used only on the target path.
                if (x.target != null)
                    this.ShowArrow(x.target, x.timeout, x.scale);
                else if (x.position != Vector3.zero)
                    this.ShowArrow(x.position);
            });
        }

        public void ShowArrow(IHintable target, float timeout = 1f, float scale = 1f)
        {
            // The check already sees a target requested earlier in the same frame, because
            // StartCoroutine runs _ShowArrow up to its first yield at once, and that part adds the
            // target to the list.
            if (currentArrowTargets.IndexOf(target) < 0)
                StartCoroutine(_ShowArrow(target, timeout, scale));
        }

        public void ShowArrow(Vector3 position)
        {
            StartCoroutine(_ShowArrow(position, Vector3.zero));
        }

        public void ShowArrow(Vector3 position, Vector3 rotation)
        {
            StartCoroutine(_ShowArrow(position, rotation));
        }

        public void ShowArrow(string guid, IHintable target)
        {
            // Both guid overloads leave the arrow fully opaque and never release it; only
            // HideArrow fades and returns it to the pool.
            if (arrowDictionary.ContainsKey(guid))
                return;

            Entity e = poolService.Fetch(originalArrow.name);

            e.transform.position = target.GetProgressBarPosition();
            e.transform.localRotation = Quaternion.identity;
            e.transform.localScale = Vector3.one;
            arrowDictionary.Add(guid, e);

            SpriteRenderer sp = e.GetComponentInChildren<SpriteRenderer>();
            sp.color = Color.white;
        }

        public void ShowArrow(string guid, Vector3 position, Vector3 rotation)
        {
            if (arrowDictionary.ContainsKey(guid))
                return;

            Entity e = poolService.Fetch(originalArrow.name);

            e.transform.position = position;
            e.transform.localRotation = Quaternion.Euler(rotation);
            e.transform.localScale = Vector3.one;
            arrowDictionary.Add(guid, e);

            SpriteRenderer sp = e.GetComponentInChildren<SpriteRenderer>();
            sp.color = Color.white;
        }

        public void HideArrow(string guid)
        {
            StartCoroutine(_HideArrow(guid));
        }

        public IEnumerator _ShowArrow(Vector3 position, Vector3 rotation)
        {
            Entity arrow = poolService.Fetch(originalArrow.name);

            arrow.transform.localRotation = Quaternion.Euler(rotation);
            arrow.transform.position = position;
            arrow.transform.localScale = Vector3.one;

            SpriteRenderer renderer = arrow.GetComponentInChildren<SpriteRenderer>();
            renderer.color = Color.white;

            // The arrow is held for one second of scaled time before the fade starts.
            yield return new WaitForSeconds(1f);

            float alpha = 1f;
            // The fade takes about half a second in unscaled time: at 60 fps each frame removes
            // about 0.033, so alpha reaches 0 after roughly 30 frames.
            while (alpha > 0f)
            {
                alpha -= Time.unscaledDeltaTime * 2f;
                // Clamping makes the last frame fully transparent before the loop ends and the
                // arrow is released.
                if (alpha < 0f) alpha = 0f;

                renderer.color = new Color(1f, 1f, 1f, alpha);

                yield return null;
            }

            poolService.Release(arrow);
        }

        public IEnumerator _ShowArrow(IHintable target, float timeout = 1f, float scale = 1f)
        {
            // The target stays listed through the whole hold and fade, so ShowArrow ignores repeat
            // requests for it until this arrow is released.
            currentArrowTargets.Add(target);

            Entity arrow = poolService.Fetch(originalArrow.name);

            arrow.transform.localRotation = Quaternion.identity;
            // Scale multiplies all three axes uniformly; the default of 1 gives the template's
            // unit size.
            arrow.transform.localScale = Vector3.one * scale;
            arrow.transform.position = target.GetProgressBarPosition();

            SpriteRenderer renderer = arrow.GetComponentInChildren<SpriteRenderer>();
            renderer.color = Color.white;

            // Timeout is the hold in seconds of scaled time before the half-second fade.
            yield return new WaitForSeconds(timeout);

            float alpha = 1f;
            while (alpha > 0f)
            {
                alpha -= Time.unscaledDeltaTime * 2f;
                if (alpha < 0f) alpha = 0f;

                renderer.color = new Color(1f, 1f, 1f, alpha);

                yield return null;
            }

            poolService.Release(arrow);

            // Removing the target only after the release lets a later ShowArrow start a fresh
            // arrow for it.
            currentArrowTargets.Remove(target);
        }

        public IEnumerator _HideArrow(string guid)
        {
            // An unknown guid does nothing.
            if (arrowDictionary.ContainsKey(guid))
            {
                Entity arrow = arrowDictionary[guid];

                SpriteRenderer renderer = arrow.GetComponentInChildren<SpriteRenderer>();
                renderer.color = Color.white;

                float alpha = 1f;
                while (alpha > 0f)
                {
                    // This fade runs twice as fast as the timed arrows, about a quarter second.
                    // The entry is removed only afterwards, so ShowArrow with the same guid is
                    // ignored during the fade.
                    alpha -= Time.unscaledDeltaTime * 4f;
                    if (alpha < 0f) alpha = 0f;

                    renderer.color = new Color(1f, 1f, 1f, alpha);

                    yield return null;
                }

                poolService.Release(arrow);
                arrowDictionary.Remove(guid);
            }
        }

        public void ShowErrorPath(Classes.Path.Path path)
        {
            StartCoroutine(_ShowErrorPath(path));
        }

        private IEnumerator _ShowErrorPath(Classes.Path.Path path)
        {
            var points = path.GetPathToBlocker(0.3f);

            List<FootstepEntity> markers = new List<FootstepEntity>();
            // One footstep per point except the last, which only supplies the direction for the
            // marker before it; with fewer than two points no marker appears, but the coroutine
            // still waits five seconds.
            for (int i = 0; i < points.Length - 1; i++)
            {
                float angle = 0f;
                if (i < points.Length - 1)
                {
                    // Inner points aim along the chord from the previous to the next point, which
                    // smooths turns; the first point has no predecessor and uses the segment to
                    // the next one.
                    if (i > 0)
                    {
                        Vector2 v = points[i + 1] - points[i - 1];
                        // Subtracting 90 degrees turns an angle measured from +x into a z rotation
                        // of the local up axis: for v = (1, 0), Atan2 gives 0, angle is -90, and
                        // rotating up by -90 degrees points it along +x.
                        angle = Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg - 90f;
                    }
                    else
                    {
                        Vector2 v = points[i + 1] - points[i];
                        angle = Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg - 90f;
                    }
                }

                FootstepEntity e = poolService.Fetch(originalFootstep.name) as FootstepEntity;

                // Alternating the sign of the x scale mirrors every other footstep. Mathf.Abs sets
                // the sign outright, so a pooled marker that was mirrored on an earlier use cannot
                // come back flipped the wrong way.
                if (i % 2 == 0)
                {
                    //  Mirrored
                    Vector3 sc = e.transform.localScale;
                    sc.x = -Mathf.Abs(sc.x);
                    e.transform.localScale = sc;
                }
                else
                {
                    //  Positive
                    Vector3 sc = e.transform.localScale;
                    sc.x = Mathf.Abs(sc.x);
                    e.transform.localScale = sc;
                }

                e.transform.position = points[i];
                e.transform.rotation = Quaternion.Euler(new Vector3(0, 0, angle));
                // The argument grows by 0.025 per step, for example 0.1 for the fifth marker (i =
                // 4).
                e.Animate(i * 0.025f);
                markers.Add(e);
            }

            // All markers stay for five seconds of scaled time and are then released together.
            yield return new WaitForSeconds(5f);

            for (int i = 0; i < markers.Count; i++)
                poolService.Release(markers[i]);

            yield return null;
        }
    }
}
