/*
 * Drives a full-screen darkening sprite whose shader leaves a round cutout around one or two world
 * points. ShowHole stores the points and radius and projects them into viewport space for the
 * material. Update re-pushes them every frame while radius is above zero, so the cutout follows
 * camera movement. The visibility side is event-driven: ShowHoleCmd activates the object and fades
 * it in, while HideHoleCmd and LevelGameStart fade it out. At the end of that fade Hide sets
 * radius to zero and deactivates the object, which also ends the per-frame updates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GartaLin.Classes;
using GartaLin.Services;
using UnityEngine;
using UnityEngine.UI;
using uFrame.Kernel;
using UniRx;

namespace GartaLin.Components
{
    public class SpriteHole : uFrameComponent
    {
        private SpriteRenderer renderer;
        private Material       material;
        /// <summary>
        /// x1/y1 and x2/y2 are the world positions of the two cutout centres; the single-point
        /// ShowHole writes the same point into both.
        /// </summary>
        public  float          x1;
        public  float          x2;
        public  float          y1;
        public  float          y2;
        /// <summary>
        /// Cutout radius in world units; zero means the hole is idle and Update stops pushing
        /// values to the material.
        /// </summary>
        public  float          radius;
        /// <summary>
        /// Alpha authored on the sprite, captured once so both fades run between zero and this
        /// value rather than to full opacity.
        /// </summary>
        private float          originalAlpha;

        public void Awake()
        {
            this.renderer      = GetComponent<SpriteRenderer>();
            // Reading renderer.material gives this renderer its own material instance, so the hole
            // parameters set below do not affect other sprites sharing the asset.
            this.material      = this.renderer.material;
            this.originalAlpha = this.renderer.color.a;

            // Fade-out on level start only runs while the overlay is active, since a coroutine
            // cannot be started on an inactive object.
            OnEvent<LevelGameStart>().Where(x => gameObject.activeInHierarchy).Subscribe(x => { StartCoroutine(Hide()); });
            OnEvent<HideHoleCmd>().Where(x => gameObject.activeInHierarchy).Subscribe(x =>
                                             {
                                                 // Stopping first keeps a running Show fade from
                                                 // fighting the Hide fade over the sprite's alpha.
                                                 StopAllCoroutines();
                                                 StartCoroutine(Hide());
                                             });
            // No active filter here, because this handler activates the object itself before
            // starting the fade.
            OnEvent<ShowHoleCmd>().Subscribe(x =>
                                             {
                                                 StopAllCoroutines();
                                                 gameObject.SetActive(true);
                                                 Vector3 pos = Vector3.zero;
                                                 if (x.obj != null)
                                                 {
                                                     // A ResourceMapEntity supplies its own effect
                                                     // position, which is preferred over the raw
                                                     // transform position.
                                                     pos = x.obj.GetComponent<ResourceMapEntity>() != null
                                                             ? x.obj.GetComponent<ResourceMapEntity>().GetFXPosition()
                                                             : x.obj.transform.position;
                                                 }
                                                 else
                                                 {
                                                     pos = x.position;
                                                 }

                                                 // Event-driven holes always use a fixed radius of 3
                                                 // world units.
                                                 ShowHole(pos.x, pos.y, 3);
                                                 StartCoroutine(Show());
                                             });
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();


            // Only the first two objects tagged StartHighlight are used; with none found the hole
            // is left unset.
            GameObject[] list = GameObject.FindGameObjectsWithTag("StartHighlight");
            if (list.Length == 1)
            {
                Vector3 pos = list[0].GetComponent<ResourceMapEntity>() != null
                                ? list[0].GetComponent<ResourceMapEntity>().GetFXPosition()
                                : list[0].transform.position;
                ShowHole(pos.x, pos.y, 3);
            }
            else if (list.Length > 1)
            {
                Vector3 pos  = list[0].GetComponent<ResourceMapEntity>() != null
                                 ? list[0].GetComponent<ResourceMapEntity>().GetFXPosition()
                                 : list[0].transform.position;
                Vector3 pos1 = list[1].GetComponent<ResourceMapEntity>() != null
                                 ? list[1].GetComponent<ResourceMapEntity>().GetFXPosition()
                                 : list[1].transform.position;
                ShowHole(pos.x, pos.y, pos1.x, pos1.y, 3);
            }
        }

        public void Update()
        {
            // Re-projecting each frame keeps the cutout anchored to its world points while the
            // camera pans or zooms.
            if (this.radius > 0)
                ShowHole(this.x1, this.y1, this.x2, this.y2, this.radius);
        }

        public void ShowHole(float x, float y, float radius)
        {
            x1           = x;
            x2           = x;
            y1           = y;
            y2           = y;
            this.radius  = radius;
            var projPos  = Camera.main.WorldToViewportPoint(new Vector3(x, y, 0));
            // The radius is converted to viewport units by projecting the origin and the point
            // (radius, radius) and taking their difference; with an orthographic camera 10 world
            // units tall, a radius of 3 gives a _Height of 0.3. Width and height differ whenever
            // the screen is not square.
            var projSize = Camera.main.WorldToViewportPoint(new Vector3(0, 0, 0)) -
                           Camera.main.WorldToViewportPoint(new Vector3(radius, radius, 0));
            this.material.SetFloat("_PosX1",  projPos.x);
            this.material.SetFloat("_PosY1",  projPos.y);
            this.material.SetFloat("_PosX2",  projPos.x);
            this.material.SetFloat("_PosY2",  projPos.y);
            // Abs because the sign of the projected difference depends on the direction of the
            // subtraction, and the shader needs positive sizes.
            this.material.SetFloat("_Width",  Mathf.Abs(projSize.x));
            this.material.SetFloat("_Height", Mathf.Abs(projSize.y));
        }

        /// <summary>
        /// Two-point variant: each point gets its own projected centre, while both share the one
        /// projected radius.
        /// </summary>
        public void ShowHole(float x1, float y1, float x2, float y2, float radius)
        {
            this.x1      = x1;
            this.x2      = x2;
            this.y1      = y1;
            this.y2      = y2;
            this.radius  = radius;
            var projPos  = Camera.main.WorldToViewportPoint(new Vector3(x1, y1, 0));
            var projPos1 = Camera.main.WorldToViewportPoint(new Vector3(x2, y2, 0));
            var projSize = Camera.main.WorldToViewportPoint(new Vector3(0, 0, 0)) -
                           Camera.main.WorldToViewportPoint(new Vector3(radius, radius, 0));
            this.material.SetFloat("_PosX1",  projPos.x);
            this.material.SetFloat("_PosY1",  projPos.y);
            this.material.SetFloat("_PosX2",  projPos1.x);
            this.material.SetFloat("_PosY2",  projPos1.y);
            this.material.SetFloat("_Width",  Mathf.Abs(projSize.x));
            this.material.SetFloat("_Height", Mathf.Abs(projSize.y));
        }

        /// <summary>
        /// Fades in over about half a second, since t advances at twice the frame time. Unscaled
        /// time keeps the fade running when Time.timeScale is zero. The loop exits before t reaches
        /// 1, so the last frame sits just under originalAlpha.
        /// </summary>
        public IEnumerator Show()
        {
            Debug.Log("Show hole!");
            this.gameObject.SetActive(true);
            var t = 0.0f;
            while (t < 1)
            {
                // The RGB channels are forced to black on every frame, so only the alpha of the
                // sprite's colour survives.
                this.renderer.color = new Color(0, 0, 0, Mathf.Lerp(0, originalAlpha, t));
                t                   += Time.unscaledDeltaTime * 2;
                yield return null;
            }
        }

        public IEnumerator Hide()
        {
            var t = 0.0f;
            while (t < 1)
            {
                this.renderer.color = new Color(0, 0, 0, Mathf.Lerp(originalAlpha, 0, t));
                t                   += Time.unscaledDeltaTime * 2;
                yield return null;
            }

            // Zeroing the radius stops Update from pushing hole positions once the overlay is
            // gone.
            this.radius = 0;
            gameObject.SetActive(false);
        }
    }
}
