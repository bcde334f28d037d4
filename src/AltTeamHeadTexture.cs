/*
 * A serializable pair of a team id and a texture.
 */
using UnityEngine;

[System.Serializable]
public class AltTeamHeadTexture
{
	public int teamId;
	public Texture texture;
}
