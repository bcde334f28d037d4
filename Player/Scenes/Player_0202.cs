// The bundle player_0202: player 202's head and PlayerData.
using UnityEngine;

public static partial class Scenes
{
	private static void Player_0202() { PlayerHead(202, PlayerData.FacialHairType.None, new Color(0f, 0f, 0f)); }
}
