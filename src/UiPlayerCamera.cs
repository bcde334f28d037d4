/*
 * Scales the camera's field of view so that scenes laid out for a 480×320 base screen fit the
 * device's aspect ratio.
 */
using UnityEngine;


public class UiPlayerCamera : MonoBehaviour {
    [SerializeField]
    private bool enableFixedDepth;
    [SerializeField]
    private float fixedDepthZ;
    [SerializeField]
    private float fixedDepthSize;

    [SerializeField]
    private float baseScreenWidth = 480f;

    [SerializeField]
    private float baseScreenHeight = 320f;

    void Start() {
        float aspect = baseScreenHeight / baseScreenWidth;
        float phoneWidth = ScreenManager.ScreenDipWidth;
        float phoneHeight = ScreenManager.ScreenDipHeight;
        float phoneAspect = phoneHeight / phoneWidth;

        // FOV is multiplied by deviceAspect / baseAspect, using height over width for both. A
        // 1920×1080 screen gives 60 × 0.5625 / 0.667 ≈ 50.6.
        this.GetComponent<Camera>().fieldOfView = this.GetComponent<Camera>().fov * phoneAspect / aspect;

        UpdateFixedDepth();
    }

    void LateUpdate() {
        UpdateFixedDepth();
    }

    void UpdateFixedDepth() {
        // With fixed depth disabled, the per-frame call returns at once.
        if (!enableFixedDepth) {
            return;
        }


    }
}
