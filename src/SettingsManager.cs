/*
 * Holds per-stadium ambient light colours and a lightmap mode set in the Inspector, exposed
 * through static methods that read one registered instance.
 */
using UnityEngine;

public class SettingsManager : MonoBehaviour {
		
	[SerializeField]
	private Color m_ambientLightDefault = new Color(0.2f, 0.2f, 0.2f, 1.0f);
	[SerializeField]
	private Color m_ambientLightCin = new Color(0.2f, 0.2f, 0.2f, 1.0f);
	[SerializeField]
	private Color m_ambientLightTarget = new Color(0.5f, 0.5f, 0.5f, 1.0f);
	[SerializeField]
	private Color m_ambientLightCiti = new Color(0.5f, 0.5f, 0.5f, 1.0f);
	[SerializeField]
	private Color m_ambientLightSD = new Color(0.2f, 0.2f, 0.2f, 1.0f);
	[SerializeField]
	private Color m_ambientLightSF = new Color(0.5f, 0.5f, 0.5f, 1.0f);
	[SerializeField]
	private Color m_ambientLightBos = new Color(0.5f, 0.5f, 0.5f, 1.0f);
	[SerializeField]
	private LightmapsMode lightmapsMode;

	private static SettingsManager instance;
	public static SettingsManager Instance
	{
		get { return instance; }
	}

	void Start()
	{
		// The first instance to run Start registers itself and later ones are ignored. The static
		// methods dereference instance, so they must run only after a Start has completed.
		if (instance == null)
		{
			instance = this;
		}
	}
	
	public static Color GetAmbientLightForStadium(int stadiumId)
	{
		// Ids 0 to 5 select a stadium colour; any other id, negative ones included, keeps the
		// default colour.
		Color outputColor = instance.m_ambientLightDefault;
		if (stadiumId == 0) // Cincinnati
		{
			outputColor = instance.m_ambientLightCin;
		}
		else if (stadiumId == 1) // Citi
		{
			outputColor = instance.m_ambientLightCiti;
		}
		else if (stadiumId == 2) // Target
		{
			outputColor = instance.m_ambientLightTarget;
		}
		else if (stadiumId == 3) // SanDiego
		{
			outputColor = instance.m_ambientLightSD;
		}
		else if (stadiumId == 4) // SanFran
		{
			outputColor = instance.m_ambientLightSF;
		}
		else if (stadiumId == 5) //Bos
		{
			outputColor = instance.m_ambientLightBos;
		}
		
		return outputColor;
	}
	
	public static void ResetAmbientLight()
	{
		// Resets to the default colour, not to a stadium's colour.
		RenderSettings.ambientLight = instance.m_ambientLightDefault;
	}
	
	public static LightmapsMode GetCurrentLightmapsMode()
	{
		return instance.lightmapsMode;
	}
}
