/*
 * Makes an Image pulse its alpha between 0 and 1 on a sine wave, using real time.
 */
using UnityEngine;
using UnityEngine.UI;
using GartaLin.Services;

public class UIFadeBlink : MonoBehaviour
{
    private Image target;

    public float offset = 1.0f;
    public float speed = 1.0f;

    void Awake()
    {
        target = GetComponent<Image>();

    }

    void Update()
    {
        Color color = target.color;
        // sin/2 + 0.5 maps the wave to 0–1. With speed 1, one full pulse takes 2π ≈ 6.3 s, and
        // offset shifts the phase. Real time keeps the pulse running even when Time.timeScale is
        // 0.
        color.a = Mathf.Sin((Time.realtimeSinceStartup + offset) * speed) / 2.0f + 0.5f;
        target.color = color;
    }
}
