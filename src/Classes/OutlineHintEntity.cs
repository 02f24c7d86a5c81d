/*
 * Draws a pulsing outline sprite for a hintable target. SetTarget picks the sprite from the
 * target's hint size and availability and mirrors the outline to match the target, and Update
 * scales it around that size every frame. Scene-load and level-end events switch sprite updates on
 * and off, so no outline is shown between a level's end and the next game scene loading.
 */
using GartaLin.Services;
using UnityEngine;
using UniRx;
using uFrame.Kernel;

namespace GartaLin.Classes
{
public class OutlineHintEntity : Entity
{
    /// <summary>
    /// Pulse amplitude and angular speed: the scale swings originalScale ± 0.05 with sin(5t), a
    /// period of about 1.26 s of real time.
    /// </summary>
    private float scaleAmount = 0.05f;
    private float speed = 5;

    public IOutlineHintable target;
    public Sprite smallNormal;
    public Sprite smallOrder;
    public Sprite smallUnavailable;
    public Sprite mediumNormal;
    public Sprite mediumOrder;
    public Sprite mediumUnavailable;
    public Sprite bigNormal;
    public Sprite bigOrder;
    public Sprite bigUnavailable;

    private float originalScale;
    public SpriteRenderer spriteRenderer;

    /// <summary>
    /// Gate for UpdateSprite; cleared on LevelEnd together with the sprite, and set again when a
    /// GameScene finishes loading.
    /// </summary>
    private bool _isUpdated = true;

    public override void Awake()
    {
        base.Awake();

        this.OnEvent<SceneLoaderEvent>().Where(x => x.State == uFrame.Kernel.SceneState.Loaded && x.SceneRoot is GameScene).Subscribe(x =>
        {
			_isUpdated = true;
        });

        this.OnEvent<LevelEnd>().Subscribe(x =>
        {
            _isUpdated = false;
            spriteRenderer.sprite = null;
        });
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    public void SetTarget(IOutlineHintable target, bool dynamic = false)
    {
        this.target = target;
        UpdateSprite();

        var scale = transform.localScale;
        // Keeps this object's x magnitude but takes the sign of the target's x scale, so a
        // mirrored target gets a mirrored outline; the target must be a MonoBehaviour for the cast
        // to reach its transform.
        scale.x = Mathf.Abs(scale.x) * Mathf.Sign(((target as MonoBehaviour)).transform.localScale.x);
        transform.localScale = scale;

        originalScale = transform.localScale.x;
    }

    public override void Update()
    {
        base.Update();
        // Uses real time, so the pulse keeps running when the time scale is 0; y and z are forced
        // positive while x keeps originalScale's sign, e.g. originalScale -1 swings x between
        // -1.05 and -0.95 and y, z between 0.95 and 1.05.
        Vector3 localScale = (originalScale + Mathf.Sin(Time.realtimeSinceStartup * speed) * scaleAmount) * Vector3.one;
        localScale.y = Mathf.Abs(localScale.y);
        localScale.z = Mathf.Abs(localScale.z);
        transform.localScale = localScale;
    }

    public void UpdateSprite()
    {
        if (!_isUpdated)
            return;
        // ORDER selects the order sprite, PENDING the normal one and any other status the
        // unavailable one; a hint type outside the three cases leaves the sprite unchanged.
        var availableStatus = target.IsOutlineAvailable();
        switch (target.GetHintType())
        {
            case eHintType.SMALL:
                switch (availableStatus)
                {
                    case eAvailableStatus.ORDER:
                        spriteRenderer.sprite = smallOrder;
                        break;
                    case eAvailableStatus.PENDING:
                        spriteRenderer.sprite = smallNormal;
                        break;
                    default:
                        spriteRenderer.sprite = smallUnavailable;

                        break;
                }
                break;
            case eHintType.MEDIUM:
                switch (availableStatus)
                {
                    case eAvailableStatus.ORDER:
                        spriteRenderer.sprite = mediumOrder;
                        break;
                    case eAvailableStatus.PENDING:
                        spriteRenderer.sprite = mediumNormal;
                        break;
                    default:
                        spriteRenderer.sprite = mediumUnavailable;

                        break;
                }
                break;
            case eHintType.BIG:
                switch (availableStatus)
                {
                    case eAvailableStatus.ORDER:
                        spriteRenderer.sprite = bigOrder;
                        break;
                    case eAvailableStatus.PENDING:
                        spriteRenderer.sprite = bigNormal;
                        break;
                    default:
                        spriteRenderer.sprite = bigUnavailable;
                        break;
                }
                break;
        }
    }
}
}
