// The bundle player_0174: player 174's head and PlayerData.
using UnityEngine;

public static partial class Scenes
{
	private static void Player_0174() { PlayerHead(174, PlayerData.FacialHairType.None, new Color(0f, 0f, 0f)); }
}
