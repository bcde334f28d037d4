// The bundle player_0172: player 172's head and PlayerData.
using UnityEngine;

public static partial class Scenes
{
	private static void Player_0172() { PlayerHead(172, PlayerData.FacialHairType.ThickBeard, new Color(0.45f, 0.3f, 0.15f)); }
}
