using UnityEngine;

// A player's head art in the uniform of a team he was traded to.
[System.Serializable]
public class AltTeamHeadTexture
{
	public int teamId;
	public Texture texture;
}
