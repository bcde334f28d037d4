// The bundle player_0195: player 195's head and PlayerData.
using UnityEngine;

public static partial class Scenes
{
	private static void Player_0195() { PlayerHead(195, PlayerData.FacialHairType.ThinBeard, new Color(0.25f, 0.17f, 0.1f)); }
}
