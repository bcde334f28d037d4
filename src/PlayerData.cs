/*
 * Per-player assets kept on a GameObject, including textures, intro audio, facial hair settings
 * and signature clips, plus a per-team choice of head image.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerData : MonoBehaviour
{
	public Texture PlayerHeadTex;
	public List<AltTeamHeadTexture> altTeamHeadTextures;
	public AudioClip IntroAudioClip;
	public uint PlayerId;
	public bool useLegacyArmMaterial;
	public FacialHairType facialHair;
	public Color facialHairColor;
	public OverrideClip[] SignatureClips;

	public Texture Albedo;
	public Texture AO;
	public Texture Normal;

    public enum FacialHairType
    {
		None,
		ThinMoustache,
		ThickMoustache,
		ThinBeard,
		ThickBeard,
		Chinstrap,
		ThinGoatee,
		ThickGoatee,
		SoulPatch,
		NoMoustacheThinGoatee,
		NoMoustacheThickGoatee
	}

	public Texture GetJumbotronImage(int teamID = -1)
	{
		// A negative teamID, the default, or no alternate list returns PlayerHeadTex. Otherwise
		// the first entry for that team is used, or the generic image from Resources when no entry
		// matches.
		if (teamID < 0 || altTeamHeadTextures == null)
		{
			return PlayerHeadTex;
		}
		var altTheme = altTeamHeadTextures.FirstOrDefault((tex) => tex.teamId == teamID);
		return (altTheme == null) ? Resources.Load("Defaults/GenericPlayer_silo") as Texture : altTheme.texture;
	}
}
