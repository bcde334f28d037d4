/*
 * Renders a player's name and number lettering for a uniform into a texture through a dedicated
 * camera. Awake registers the singleton and prepares the camera and render texture.
 * CreateUniformLetters then loads the uniform's fonts into three print components, rebuilds their
 * meshes, renders the camera once and copies the result into a new Texture2D.
 */
using UnityEngine;
using System;
using TMPro;
using ObjectPersistence;

// Utility class that renders the player name and number lettering for a uniform
public class UniformLetterGenerator : MonoBehaviour
{
	// Singleton reference
	private static UniformLetterGenerator instance;
	public static UniformLetterGenerator Instance { get { return instance; } }

	[SerializeField] private Camera renderCamera = null;
	[SerializeField] private RenderTexture renderTexture = null;
    [SerializeField] private TextMeshProUGUI nameText = null;
    [SerializeField] private TextMeshProUGUI numberText = null;

	[Header("NEW FONT SYSTEM")]
	[SerializeField] private LetterPrintArch playerNamePrint = null;
	[SerializeField] private LetterPrintFlat playerNumberPrint = null;
	[SerializeField] private LetterPrintFlat playerFrontNumberPrint = null;
	
	void Awake()
	{
		// Singleton assignment
		DontDestroyOnLoad(this.gameObject);
		instance = this;
		
		// Kept inactive so the camera draws only when Render is called explicitly.
		renderCamera.gameObject.SetActive(false);

		// On platforms lacking the render texture's format, the first supported format is used
		// instead.
		if (!SystemInfo.SupportsRenderTextureFormat (renderTexture.format)) {
			renderTexture.format = SupportedFormat (renderTexture.format);
		}
	}
 
	public static Texture CreateUniformLetters(TeamUniformAsset uniformAsset, Player playerMetaData)
	{
		UIFont font = uniformAsset.Font;
		// The diffuse map goes onto the font's own material, which the print components then
		// assign to their generated meshes.
		font.material.mainTexture = uniformAsset.FontDiffuseMap;
		Instance.playerNamePrint.SetFont(font);
		Instance.playerNumberPrint.SetFont(font);
		
		string playerNameString = playerMetaData.LastName.ToUpper();
        int playerNumber = playerMetaData.Number;

		// A user on an alternate team gets the player's number for that team instead.
		if (DatabaseManager.ActiveUser.IsUsingAltTeam())
		{
			playerNumber = playerMetaData.GetUniformNumber(DatabaseManager.ActiveUser.AltTeam);
		}

        string playerNumberString = playerNumber.ToString();

		if (uniformAsset.AltFont != null)
		{
			Instance.playerFrontNumberPrint.gameObject.SetActive(true);
			UIFont AltFont = uniformAsset.AltFont;
			AltFont.material.mainTexture = uniformAsset.AltFontDiffuseMap;
			Instance.playerFrontNumberPrint.SetFont(AltFont);
		}
		else
		{
			Instance.playerFrontNumberPrint.gameObject.SetActive(false);
		}
		

		Instance.playerNamePrint.label = playerNameString;
		Instance.playerNumberPrint.label = playerNumberString;
		Instance.playerFrontNumberPrint.label = playerNumberString;
		
		Instance.playerNamePrint.GenerateText(playerNameString);
		Instance.playerNumberPrint.GenerateText(playerNumberString);
		Instance.playerFrontNumberPrint.GenerateText(playerNumberString);
		
		// Toggled after the meshes are built but before Render, so NoLettering hides only the name
		// while the numbers still draw.
		Instance.playerNamePrint.gameObject.SetActive(!uniformAsset.NoLettering);
		

		Instance.renderCamera.Render();
        
		// The camera's target is copied into a new mipmapped ARGB32 texture; RenderTexture.active
		// is left pointing at that target afterwards.
		Texture2D image = new Texture2D(Instance.renderCamera.targetTexture.width, Instance.renderCamera.targetTexture.height, TextureFormat.ARGB32, true);
        RenderTexture.active = Instance.renderCamera.targetTexture;
        image.ReadPixels(new Rect(0, 0, Instance.renderCamera.targetTexture.width, Instance.renderCamera.targetTexture.height), 0, 0);
        image.Apply();
		
		return image;
	}

	// Used to find a supported render format for platform
	private RenderTextureFormat SupportedFormat(RenderTextureFormat defaultFormat)
	{
		// Returns the first format in enum order that the system supports, or defaultFormat if
		// none is supported.
		Array allFormats = Enum.GetValues(typeof(RenderTextureFormat));
		
		foreach (object format in allFormats)
		{
			if (SystemInfo.SupportsRenderTextureFormat((RenderTextureFormat)format))
			{
				return (RenderTextureFormat)format;
			}
		}
		
		return defaultFormat;
	}
}
