/*
 * Shows or hides the background object and swaps its UITexture for the Resources texture named for
 * the chosen type; a type with no entry in textureNames keeps the current texture.
 */
using UnityEngine;

public class Background : MonoBehaviour
{
	public enum eBackgroundType
	{
		Default,
		Loading
	}

	[SerializeField] private UITexture texture;
	public string[] textureNames = { "Background", "LoadingBackground" };

	public eBackgroundType Type { get; private set; }

	public void SetVisible(bool visible)
	{
		gameObject.SetActive(visible);
	}

	public void SetBackground(eBackgroundType type)
	{
		Type = type;
		SetVisible(true);
		if ((int)type < textureNames.Length)
			texture.mainTexture = Resources.Load(textureNames[(int)type], typeof(Texture2D)) as Texture;
	}
}
