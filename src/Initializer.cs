/*
 * At start, sets the target frame rate to 12 and the capture frame rate to 0, so game time follows
 * real time instead of fixed capture steps.
 */
using UnityEngine;

public class Initializer : MonoBehaviour {
    public const int DEFAULT_FRAME_RATE = 12;
    private const int DEFAULT_CAPTURE_RATE = 0;

    private void Start() {
        SetDefaultFrameRate();
    }

    private void SetDefaultFrameRate() {
        Application.targetFrameRate = DEFAULT_FRAME_RATE;
        Time.captureFramerate       = DEFAULT_CAPTURE_RATE;
    }
}
