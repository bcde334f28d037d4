/*
 * Picks a quality class for the device by scoring screen DPI, CPU core count, GPU memory, graphics
 * API version, GPU name and system memory, keeping the lowest, and applies it through Unity's
 * QualitySettings. Awake restores a level saved in PlayerPrefs or falls back to that detection.
 * UpdateQualityLevel applies a new level, toggles scene shadow and ball display objects, saves the
 * level and raises OnDeviceQualityChange. The static currentDeviceQuality is shared state read by
 * the frame-rate and spec queries, while the downscale and high-end device queries re-run the
 * hardware detection instead.
 */
using System; 
using System.Collections.Generic;
using System.Linq; 
using UnityEngine;

public class SetRenderQuality : MonoBehaviour       
{
    /// <summary>
    /// Declaration order matters because GetDeviceQuality takes the minimum: Low through UltraHigh
    /// are 0 to 4, so every Android value compares greater than UltraHigh.
    /// </summary>
    public enum DeviceQuality { Low, Medium, High, SuperHigh, UltraHigh, Android_LowIQ, Android_MediumIQ, Android_HighIQ, Android_SuperIQ};
    /// <summary>
    /// Written only by ModifyQualityLevel; until Awake runs it holds the default, Low.
    /// </summary>
    public static DeviceQuality currentDeviceQuality;

    public static event Action<DeviceQuality> OnDeviceQualityChange;
    /// <summary>
    /// Both cached fields are found by object name in UpdateQualityLevel and looked up again only
    /// while null.
    /// </summary>
    private static GameObject playerShadows;
    private static BallBase authenticBall;
    
    //DPI
    private static readonly int ldpi = 120;
    private static readonly int mdpi = 160;
    private static readonly int hdpi = 240;
    private static readonly int xhdpi = 320;
    private static readonly int xxhdpi = 400;

    [SerializeField]
    private RemappedFont[] lowQualityFontRemaps = new RemappedFont[0];

    [Serializable]
    private class RemappedFont
    {
        public UIFont reference;
        public UIFont initial;
        public UIFont replacement;
    }

    void Awake()
    {
        // Runs the full hardware detection for this log line even when a saved level exists.
        Debug.Log("GetDeviceQuality(): " + GetDeviceQuality().ToString());
        if (PlayerPrefs.HasKey ("QualityLevel")) {
			// The saved int comes from UpdateQualityLevel; Awake applies it through
			// ModifyQualityLevel alone, so shadows, the ball and listeners are not touched at
			// startup.
			DeviceQuality quality = (DeviceQuality)PlayerPrefs.GetInt ("QualityLevel");
			
            ModifyQualityLevel(quality);
        } else {
			ModifyQualityLevel(GetDeviceQuality());
		}


        Debug.Log("deviceModel " + SystemInfo.deviceModel);
        Debug.Log("deviceName " + SystemInfo.deviceName);
        Debug.Log("deviceType " + SystemInfo.deviceType);
        Debug.Log("deviceUniqueIdentifier " + Utilities.GetUniqueDeviceIdentifer());
        Debug.Log("graphicsDeviceID " + SystemInfo.graphicsDeviceID);
        Debug.Log("graphicsDeviceName " + SystemInfo.graphicsDeviceName);
        Debug.Log("graphicsDeviceVendor " + SystemInfo.graphicsDeviceVendor);
        Debug.Log("graphicsDeviceVendorID " + SystemInfo.graphicsDeviceVendorID);
        Debug.Log("graphicsDeviceVersion " + SystemInfo.graphicsDeviceVersion);
        Debug.Log("graphicsMemorySize " + SystemInfo.graphicsMemorySize);
        Debug.Log("graphicsPixelFillrate " + SystemInfo.graphicsPixelFillrate);
        Debug.Log("graphicsShaderLevel " + SystemInfo.graphicsShaderLevel);
        Debug.Log("operatingSystem " + SystemInfo.operatingSystem);
        Debug.Log("processorCount " + SystemInfo.processorCount);
        Debug.Log("processorType " + SystemInfo.processorType);
        Debug.Log("supportedRenderTargetCount " + SystemInfo.supportedRenderTargetCount);
        Debug.Log("supports3DTextures " + SystemInfo.supports3DTextures);
        Debug.Log("supportsAccelerometer " + SystemInfo.supportsAccelerometer);
        Debug.Log("supportsComputeShaders " + SystemInfo.supportsComputeShaders);
        Debug.Log("supportsGyroscope " + SystemInfo.supportsGyroscope);
        Debug.Log("supportsImageEffects " + SystemInfo.supportsImageEffects);
        Debug.Log("supportsInstancing " + SystemInfo.supportsInstancing);
        Debug.Log("supportsLocationService " + SystemInfo.supportsLocationService);
        Debug.Log("supportsRenderTextures " + SystemInfo.supportsRenderTextures);
        Debug.Log("supportsShadows " + SystemInfo.supportsShadows);
        Debug.Log("supportsVertexPrograms " + SystemInfo.supportsVertexPrograms);
        Debug.Log("supportsVibration " + SystemInfo.supportsVibration);
        Debug.Log("systemMemorySize " + SystemInfo.systemMemorySize);
    }
    /// <summary>
    /// Maps each class to a Unity quality level index and records it as the current class.
    /// </summary>
    private static void ModifyQualityLevel(DeviceQuality deviceQuality)
    {
        switch (deviceQuality)
        {
            case DeviceQuality.Low:
                QualitySettings.SetQualityLevel(0);
                break;
            case DeviceQuality.Medium:
                QualitySettings.SetQualityLevel(1);
                break;
            case DeviceQuality.High:
                QualitySettings.SetQualityLevel(2);
                break;
            case DeviceQuality.SuperHigh:
                QualitySettings.SetQualityLevel(3);
                break;
            case DeviceQuality.UltraHigh:
                QualitySettings.SetQualityLevel(4);
                break;
            case DeviceQuality.Android_LowIQ:
                // The Android classes map to indices 6 to 9, so index 5 is never selected here.
                QualitySettings.SetQualityLevel(6);
                break;
            case DeviceQuality.Android_MediumIQ:
                QualitySettings.SetQualityLevel(7);
                break;
            case DeviceQuality.Android_HighIQ:
                QualitySettings.SetQualityLevel(8);
                break;
            case DeviceQuality.Android_SuperIQ:
                QualitySettings.SetQualityLevel(9);
                break;

        }
        
      
        currentDeviceQuality = deviceQuality;
    }

    public static void SetGameplayFrameRate()
    {
		// Low-end classes get 30 fps and the rest get 60.
		switch(currentDeviceQuality)
		{
			case DeviceQuality.Low:
			case DeviceQuality.Medium:
			case DeviceQuality.Android_LowIQ:
			case DeviceQuality.Android_MediumIQ:
				Application.targetFrameRate = 30;
				break;
			case DeviceQuality.High:
			case DeviceQuality.SuperHigh:
			case DeviceQuality.UltraHigh:
			case DeviceQuality.Android_HighIQ:
			case DeviceQuality.Android_SuperIQ:
				Application.targetFrameRate = 60;
				break;
			default:
				// Reached only by a value outside the enum, such as an out-of-range int read from
				// PlayerPrefs; -1 leaves the frame rate to the platform default.
				Application.targetFrameRate = -1;
				break;
		}
	}

    public static void SetMainMenuFrameRate()
    {
        Application.targetFrameRate = -1;
    }

    public static string IncreaseQualityLevel()
    {
        // Steps up one Android class: LowIQ goes to MediumIQ, MediumIQ goes to HighIQ, and any
        // other current class, HighIQ and the non-Android ones included, goes to SuperIQ.
        var maxDeviceQuality = DeviceQuality.Android_SuperIQ;
		if (currentDeviceQuality == DeviceQuality.Android_LowIQ) 
		{
			maxDeviceQuality = DeviceQuality.Android_MediumIQ;
		} else if (currentDeviceQuality == DeviceQuality.Android_MediumIQ) {
			maxDeviceQuality = DeviceQuality.Android_HighIQ;
		}
		
        return UpdateQualityLevel(maxDeviceQuality);
    }

    public static string DecreaseQualityLevel()
    {
        // Steps down: HighIQ goes to MediumIQ, SuperIQ goes to HighIQ, and any other current
        // class, MediumIQ included, goes to LowIQ.
        var minDeviceQuality = DeviceQuality.Android_LowIQ;
		
		if (currentDeviceQuality == DeviceQuality.Android_HighIQ) 
		{
			minDeviceQuality = DeviceQuality.Android_MediumIQ;
		} else if (currentDeviceQuality == DeviceQuality.Android_SuperIQ) {
			minDeviceQuality = DeviceQuality.Android_HighIQ;
		}
		
        return UpdateQualityLevel(minDeviceQuality);
    }

	public static string UpdateQualityLevel(DeviceQuality deviceQuality)
    {
		// Applied first so currentDeviceQuality already holds the new class when listeners and
		// GetDeviceQualityName read it.
		ModifyQualityLevel(deviceQuality);

        // The ball is searched only in Authentic mode. If it is not found, the search repeats on
        // the next call.
        if (GameMode.GetGameMode() == eGameMode.Authentic && authenticBall == null)
        {
            var ballGO = GameObject.Find("Ball");
            if (ballGO != null)
            {
                authenticBall = ballGO.GetComponent<BallBase>();
            }
        }

        if (GameMode.GetGameMode() == eGameMode.Authentic && authenticBall != null)
        {
            // The jumbotron shows only for the two top classes, Android_SuperIQ and UltraHigh.
            authenticBall.DisplayJumbotron(deviceQuality == DeviceQuality.Android_SuperIQ || deviceQuality == DeviceQuality.UltraHigh);
        }

        // Tries the day shadow object first, then the night one.
        if (playerShadows == null)
        {
            playerShadows = GameObject.Find("PlayerShadowManager");
            if (playerShadows == null)
            {
                playerShadows = GameObject.Find("PlayerShadowManagerNight");
            }
        }
		
		
		if (playerShadows != null) 
		{
			// Shadows are switched off entirely for the two lowest classes. Other classes
			// re-enable them and let the shadow manager choose how many to draw.
			if (deviceQuality == DeviceQuality.Android_LowIQ || deviceQuality == DeviceQuality.Low)
			{
				playerShadows.SetActive(false);
			}
			else
			{
				playerShadows.SetActive(true);
                if (PlayerShadowManager.Instance != null)
                {
                    PlayerShadowManager.AdjustNumberOfShadowsDisplayed(deviceQuality);
                }
			}
		}
		// Saved as the enum's int so Awake can restore it on the next launch.
		PlayerPrefs.SetInt ("QualityLevel", (int)deviceQuality);

        FireChangeEvent(deviceQuality);        
		// Low through UltraHigh produce an empty string; only the Android classes have names.
		return GetDeviceQualityName(deviceQuality);
	}

    private static void FireChangeEvent(DeviceQuality deviceQuality)
    {
        try
        {
            // A handler that throws stops any later handlers in the invocation list. Catching it
            // keeps the level change and the return value intact.
            OnDeviceQualityChange?.Invoke(deviceQuality);
        }
        catch (Exception exception)
        {
            Debug.LogError("Error firing quality change event: " + exception.Message);
        }
    }
	
	public static string GetDeviceQualityName()
	{
		return GetDeviceQualityName(currentDeviceQuality);
	}
	
	public static string GetDeviceQualityName(DeviceQuality deviceQuality) {
		string deviceQualityName = string.Empty;
		
		if (currentDeviceQuality == DeviceQuality.Android_LowIQ) 
		{
			deviceQualityName = "Low";
		} else if (currentDeviceQuality == DeviceQuality.Android_MediumIQ) {
			deviceQualityName = "Medium";
		} else if (currentDeviceQuality == DeviceQuality.Android_HighIQ) {
			deviceQualityName = "High";
		} else if (currentDeviceQuality == DeviceQuality.Android_SuperIQ) {
			deviceQualityName = "Super High";
		}
		
		return deviceQualityName;
	}

    public static DeviceQuality GetQualitySettingsForMemory()
    {
        var systemMemory = SystemInfo.systemMemorySize;
		// systemMemorySize is in megabytes. For example, 768 gives MediumIQ, and a value of 0 or
		// less is treated as unknown and gives HighIQ.
		if ( systemMemory > 0) {
			if (systemMemory < 512) {
				return DeviceQuality.Android_LowIQ;
			} else if (systemMemory < 1024) {
				return DeviceQuality.Android_MediumIQ;
			} else {
				return DeviceQuality.Android_HighIQ;
			}
		} else {
			return DeviceQuality.Android_HighIQ;
		}
    }

	public static bool ShouldDownscaleResolution()
	{
		// Uses fresh hardware detection rather than currentDeviceQuality, so a level chosen by the
		// player does not change this answer.
		DeviceQuality quality = GetDeviceQuality();
		if (quality == DeviceQuality.Android_LowIQ)
		{
			return true;
		}
		
		return false;
	}

	public static float GetDownscaleFactor()
	{
		DeviceQuality quality = GetDeviceQuality();
		if (quality == DeviceQuality.Android_LowIQ)
		{
			// Halves the resolution only for the LowIQ detection result; every other class keeps
			// the factor at 1.
			return 0.5f;
		}
		
		return 1f;
	}

	private static DeviceQuality GetQualitySettingsForCPU()
	{
		var processorCount = SystemInfo.processorCount;
		// One core gives LowIQ and two or three give MediumIQ. Four or more give HighIQ, and a
		// count of 0 or less also falls through to HighIQ.
		if (processorCount == 1)
		{
			return DeviceQuality.Android_LowIQ;
		}
		else if (processorCount == 2)
		{
			return DeviceQuality.Android_MediumIQ;
		}
		else if (processorCount == 3)
		{
			return DeviceQuality.Android_MediumIQ;
		}
		else if (processorCount >= 4)
		{
			return DeviceQuality.Android_HighIQ;
		}
		
		return DeviceQuality.Android_HighIQ;
	}

    private static DeviceQuality GetQualitySettingsForGPU()
    {
        // Same thresholds as system memory: under 512 MB gives LowIQ, under 1024 gives MediumIQ,
        // and an unreported size of 0 gives HighIQ.
        if (SystemInfo.graphicsMemorySize > 0)
        {
            if (SystemInfo.graphicsMemorySize < 512)
            {
                return DeviceQuality.Android_LowIQ;
            }
            else if (SystemInfo.graphicsMemorySize < 1024)
            {
                return DeviceQuality.Android_MediumIQ;
            }
            else
            {
                return DeviceQuality.Android_HighIQ;
            }
        }
        else
        {
            return DeviceQuality.Android_HighIQ;
        }
    }

    private static DeviceQuality GetQualitySettingsForShaderSupport()
    {
        // A device whose version string contains the OpenGL ES 2.0 text is capped at MediumIQ.
        if (SystemInfo.graphicsDeviceVersion.Contains("OpenGL ES 2.0"))
        {
            return DeviceQuality.Android_MediumIQ;
        }
        else
        {
            return DeviceQuality.Android_HighIQ;
        }
    }

	private static DeviceQuality GetQualitySettingsGraphicsDevice() 
	{
		var graphicsDeviceName = SystemInfo.graphicsDeviceName;
		// Caps one named GPU at MediumIQ; a substring match also catches longer names that contain
		// it.
		if (graphicsDeviceName.Contains("Adreno (TM) 320")) 
		{
			return DeviceQuality.Android_MediumIQ;
		} 
		else 
		{
			return DeviceQuality.Android_HighIQ;
		}
	}
	
	private static bool HighEndGraphicsDevice() {
		var graphicsDeviceName = SystemInfo.graphicsDeviceName;
		
		// Matched by substring; only consulted in GetDeviceQuality, and only when every check
		// already reached HighIQ.
		if (graphicsDeviceName.Contains("Mali-T628") 
		    || graphicsDeviceName.Contains("Mali-T760") 
		    || graphicsDeviceName.Contains("Adreno (TM) 330")
		    || graphicsDeviceName.Contains("Adreno (TM) 420")
		    || graphicsDeviceName.Contains("Adreno (TM) 430")) {
			Debug.Log ("HighEndGraphicsDevice detected");
			return true;
		} 
		
		return false;
	}
	
	public static bool HighEndAndroidDevice() {
		// Both high-end checks re-run detection and ignore a level the player set.
		DeviceQuality quality = GetDeviceQuality();
		return quality == DeviceQuality.Android_HighIQ || quality == DeviceQuality.Android_SuperIQ;
	}

    public static bool SuperHighEndAndroidDevice()
    {
        DeviceQuality quality = GetDeviceQuality();
        return quality == DeviceQuality.Android_SuperIQ;        
    }
    public static bool SuperHighEndIOSDevice()
    {
        DeviceQuality quality = GetDeviceQuality();
        return quality == DeviceQuality.SuperHigh || quality == DeviceQuality.UltraHigh;
    }

	private static DeviceQuality GetQualitySettingsForDPI()
	{
		var screenDPI = Screen.dpi;
		if (screenDPI > 0)
		{
			// The DPI is floored before comparing: 158.4 becomes 158, which is at most 160 and
			// gives MediumIQ. A DPI of 0 means unknown and gives HighIQ.
			int dpi = Mathf.FloorToInt(Screen.dpi);
			if (dpi <= ldpi)
			{
				return DeviceQuality.Android_LowIQ;
			}
			else if (dpi <= mdpi)
			{
				return DeviceQuality.Android_MediumIQ;
			}
			else
			{
				return DeviceQuality.Android_HighIQ;
			}
		}
		
		return DeviceQuality.Android_HighIQ;
	}

	public static bool DeviceIsIpad()
	{
        return false;
	}
	
	public static bool DeviceSupportsMetal()
	{
        // Reads the applied class, so it follows a saved or player-chosen level rather than the
        // hardware.
        return currentDeviceQuality == DeviceQuality.UltraHigh || currentDeviceQuality == DeviceQuality.SuperHigh;
    }

    public static bool IsLowSpecDevice()
    {
        // The bottom two classes of each platform group count as low spec.
        if (currentDeviceQuality == DeviceQuality.Low ||
            currentDeviceQuality == DeviceQuality.Medium ||
            currentDeviceQuality == DeviceQuality.Android_LowIQ ||
            currentDeviceQuality == DeviceQuality.Android_MediumIQ)
        {
            return true;
        }
        return false;
    }
    public static bool IsHighSpecDevice()
    {
        if (currentDeviceQuality == DeviceQuality.UltraHigh ||
            currentDeviceQuality == DeviceQuality.Android_SuperIQ)
        {
            return true;
        }
        return false;
    }

    public static DeviceQuality GetDeviceQuality()
    {
        // The lowest quality reported by any of the checks is used; devices with a known high end graphics chip
        // are then raised to the top class.
        List<DeviceQuality> qualities = new List<DeviceQuality>()
        {
            GetQualitySettingsForDPI(),
            GetQualitySettingsForCPU(),
            GetQualitySettingsForGPU(),
            GetQualitySettingsForShaderSupport(),
            GetQualitySettingsGraphicsDevice(),
            GetQualitySettingsForMemory()
        };

		// Min follows enum order. Every check returns LowIQ, MediumIQ or HighIQ, so one MediumIQ
		// vote among five HighIQ ones yields MediumIQ.
		var quality = qualities.Min();
		// Only a unanimous HighIQ result can be promoted, so SuperIQ comes only from this check.
		if (quality == DeviceQuality.Android_HighIQ && HighEndGraphicsDevice())
		{
			quality = DeviceQuality.Android_SuperIQ;
		}
		
        return quality;
    }

	

}
