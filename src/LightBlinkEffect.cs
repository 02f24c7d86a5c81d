// Stand-in for the camera image effect that flashes the screen (no rendering here: it keeps the values the game sets).
using UnityEngine;

public class LightBlinkEffect : MonoBehaviour
{
    /// <summary>
    /// Raised once per Blink; lastBlinkTime is the Time.time of the latest blink.
    /// </summary>
    public int blinkCount;

    public float lastBlinkTime;

    // Received by SendMessage from FXLightblink
    public void Blink()
    {
        blinkCount++;
        lastBlinkTime = Time.time;
    }
}
