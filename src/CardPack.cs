/*
 * Shows a card pack's texture and upper-cased name, and a null pack clears both. It also shows a
 * glow and a white tint when active, and a grey tint without the glow when not. Textures come from
 * TextureLibrary by pack icon name, and GetPackTexture adds a _top or _bottom suffix to that name.
 */
using UnityEngine;

using ObjectPersistence;
using ContentManagementSystem;

public class CardPack : MonoBehaviour
{
	public const string TOP = "_top";
	public const string BOTTOM = "_bottom";

	[SerializeField]
	private UITexture packTexture;
	[SerializeField]
	private UILabel packNameLabel;
	[SerializeField]
	private GameObject activeGlow;

	public static Texture GetPackTexture(string packIcon, string half)
	{
		return TextureLibrary.GetPackTexture(packIcon + half);
	}

	public void SetPackData(PackData packData)
	{
		if (packData == null)
		{
			packTexture.mainTexture = null;
			packNameLabel.text = string.Empty;
			return;
		}

		packTexture.mainTexture = TextureLibrary.GetPackTexture(packData.packIcon);
		packNameLabel.text = packData.PackName.ToUpper();
	}

	public void SetDepth(int depth)
	{
		packTexture.depth = depth;
		// The name label sits one depth above the texture so that it draws on top.
		packNameLabel.depth = depth + 1;
	}

	public void ShowActive(bool active)
	{
		NGUITools.SetActive(activeGlow, active);
		packTexture.color = active ? Color.white : Color.gray;
	}
}
