using UnityEngine;

namespace GartaLin.Classes
{
    /// <summary>
    /// Pooled task marker with normal and queued sprites and an optional number label. After each
    /// pool fetch, a _ClipFactor shader value rises from 0 to 1 at clipSpeed per second and an
    /// Animator "start" state is replayed if it exists.
    /// </summary>
    public class TaskMarkerEntity : Entity
    {
        public Sprite normal;
        public Sprite queued;
        public ITaskTarget target;
        private Material material;
        private float clipFactor;
        private float clipSpeed = 5f;
        private SpriteRenderer spriteRenderer;
        private TextMesh text;

        public void Awake()
        {
            // Renderer.material gives this renderer its own material instance, so setting
            // _ClipFactor affects only this marker.
            this.material = GetComponent<SpriteRenderer>().material;
            this.material.SetFloat("_ClipFactor", 0.0f);
            this.spriteRenderer = this.GetComponent<SpriteRenderer>();
            this.text = this.GetComponentInChildren<TextMesh>();
            if (this.text != null)
                this.text.text = string.Empty;
        }
        public void SetNormal(bool flag)
        {
            this.spriteRenderer.sprite = flag ? this.normal : this.queued;
        }
        public void SetIndex(int idx)
        {
            if (this.text == null)
                return;
            // Zero or negative indexes clear the label.
            if (idx > 0)
                this.text.text = idx.ToString();
            else
                this.text.text = string.Empty;
        }
        public override void OnPoolFetch()
        {
            base.OnPoolFetch();
            // The state is looked up on layer 0 first, so a controller without "start" is left
            // alone.
            if (GetComponent<Animator>().HasState(0, Animator.StringToHash("start")))
                GetComponent<Animator>().CrossFadeInFixedTime("start", 0f);
            // Restarts the reveal. At speed 5 the factor reaches 1 after about 0.2 seconds, e.g.
            // about 12 frames at 60 frames per second.
            this.clipFactor = 0.0f;
        }

        public virtual void Update()
        {
            // Once the reveal is complete, the material is no longer touched.
            if (this.clipFactor >= 1f)
                return;
            this.clipFactor += Time.deltaTime * this.clipSpeed;
            this.material.SetFloat("_ClipFactor", this.clipFactor);
        }
        public override void OnPoolRelease()
        {
            base.OnPoolRelease();
            target = null;
        }
    }
}
