/*
 * Serialized pairing of a league type with jersey and pants textures.
 */
using UnityEngine;

[System.Serializable]
public class PitcherUniforms
{
    public enum LeagueType { NL, Al }

    public LeagueType leagueType;
    public Texture2D jerseyTexture;
    public Texture2D pantsTexture;
}
