// The bundle player_0173: player 173's head and PlayerData.
using UnityEngine;

public static partial class Scenes
{
	private static void Player_0173() { PlayerHead(173, PlayerData.FacialHairType.Chinstrap, new Color(0.55f, 0.4f, 0.2f)); }
}
