/*
 * Gives the attached camera its own render texture, sized from one of two serialized template
 * textures, when the component starts and whenever the device quality setting changes. SetFormat
 * picks the low-resolution template on low-spec devices and creates a texture twice its size. It
 * then raises OnRenderTextureChange with the new target so listeners can rebind, releases both
 * templates and the previous target, and swaps in a supported format if needed.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class RenderTextureSetter : MonoBehaviour
{
    [SerializeField]
    private RenderTexture defaultRenderTexture;

    [SerializeField]
    private RenderTexture lowResTexture;

    public event Action<RenderTexture> OnRenderTextureChange;

    public RenderTexture CurrentTarget
    {
        get { return GetComponent<Camera>().targetTexture; }
    }

    private void Start()
    {
        SetFormat();
    }

    public void OnEnable()
    {
        // Subscribed only while enabled; OnDisable removes the handler, so a disabled setter
        // ignores quality changes.
        SetRenderQuality.OnDeviceQualityChange += HandleDeviceQualityChange;
    }

    private void OnDisable()
    {
        SetRenderQuality.OnDeviceQualityChange -= HandleDeviceQualityChange;
    }

    private void HandleDeviceQualityChange(SetRenderQuality.DeviceQuality quality)
    {
        SetFormat();
    }

    public void SetFormat()
    {
        Camera cam = GetComponent<Camera>();
        RenderTexture newTextureRef = defaultRenderTexture;
        if (SetRenderQuality.IsLowSpecDevice() == true)
        {
            newTextureRef = lowResTexture;
        }
        RenderTexture oldTargetRef = cam.targetTexture;
        
        // Doubles both template dimensions and copies depth and format. For example, a 512×256
        // template gives a 1024×512 target.
        cam.targetTexture = new RenderTexture(newTextureRef.width * 2, newTextureRef.height * 2, newTextureRef.depth, newTextureRef.format);

        if (OnRenderTextureChange != null)
        {
            OnRenderTextureChange(cam.targetTexture);
        }
        
        if (cam.targetTexture != defaultRenderTexture)
            defaultRenderTexture.Release();
        if (cam.targetTexture != lowResTexture)
            lowResTexture.Release();
        if (oldTargetRef != null)
            oldTargetRef.Release();
        if (SystemInfo.SupportsRenderTextureFormat(cam.targetTexture.format) == false)
        {
            cam.targetTexture.format = SupportedFormat(cam.targetTexture.format);
        }
    }

    /// <summary>
    /// Returns the first format, in enum order, that the system supports, or the given format if
    /// none is supported.
    /// </summary>
    private RenderTextureFormat SupportedFormat(RenderTextureFormat defaultFormat)
    {
        foreach (object rawFormat in Enum.GetValues(typeof(RenderTextureFormat)))
        {
            var format = (RenderTextureFormat)rawFormat;
            if (SystemInfo.SupportsRenderTextureFormat(format) == true)
            {
                return format;
            }
        }
        return defaultFormat;
    }
}
