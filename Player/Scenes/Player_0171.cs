// The bundle player_0171: player 171's head and PlayerData.
using UnityEngine;

public static partial class Scenes
{
	private static void Player_0171() { PlayerHead(171, PlayerData.FacialHairType.ThinMoustache, new Color(0.2f, 0.14f, 0.09f)); }
}
