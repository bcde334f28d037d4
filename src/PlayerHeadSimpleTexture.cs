/*
 * Shows a player's head texture. Asset-bundle players are loaded through
 * ContentManagementSystem.CMS_Player, and other heads come from Resources under
 * Heads/<year>[/Multiplayer]/<name>, with a silhouette as the fallback. Assigning a texture only
 * marks it for display, and LateUpdate then enables the UITexture on its next pass.
 */
using UnityEngine;

public class PlayerHeadSimpleTexture : MonoBehaviour
{
	public UITexture m_head;
	public bool m_multiplayerHeads = false;
	
	private ObjectPersistence.Player m_playerData;
	private bool m_setVisible = false;

	void LateUpdate()
	{
		if (m_setVisible)
		{
			m_setVisible = false;
			m_head.enabled = true;
		}
	}

	void CMSLoadComplete(Texture2D tex, ObjectPersistence.Player player)
	{
		// Drops a result that arrives after the component was switched to a different player.
		if (player != m_playerData)
		{
			return;
		}

		if( tex == null)
		{
			// A null download falls back to the local Resources head, using the name without
			// spaces and AllStarGame as the year folder.
			SetHead(player.Name.Replace(" ", ""), player.AllStarGame);
		}
		else
		{
			SetToTexture(tex);
		}		
	}

	void SetSilhouette()
	{
		Texture2D tex = Resources.Load("Heads/9999/Multiplayer/HeadSilhouette") as Texture2D;
		SetToTexture(tex);
	}

	public void SetHead(ObjectPersistence.Player player)
	{
		if(m_playerData != player || m_head.mainTexture == null)
		{
			m_playerData = player;

			if(m_playerData.AssetBundle == true)
			{
				SetSilhouette();

				ContentManagementSystem.CMS_Player.GetPlayerTexture(m_playerData, CMSLoadComplete);
			}
			else
			{
				SetHead(m_playerData.Name.Replace(" ", ""), m_playerData.AllStarGame);
			}
		}
	}
	
	public void SetHead(string head, int year)
	{
		string path = "Heads/" +year;

		if( m_multiplayerHeads == true)
		{
			path += "/Multiplayer";
		}

		path += "/"+head;
		
		UnityEngine.Object headImage = Resources.Load(path);
		
		if (headImage == null)
		{
			SetSilhouette();
		}
		else
		{

			Texture2D headTexture = (Texture2D)headImage;
			
			SetToTexture(headTexture);	
		}
	}
	
	public void SetToTexture(Texture2D headTex)
	{
		m_head.mainTexture = headTex;
		m_setVisible = true;
	}

	public void SetColor(Color color)
	{
		m_head.color = color;
	}
}
