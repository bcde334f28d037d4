// The bundle player_0203: player 203's head and PlayerData.
using UnityEngine;

public static partial class Scenes
{
	private static void Player_0203() { PlayerHead(203, PlayerData.FacialHairType.ThinMoustache, new Color(0.1f, 0.08f, 0.06f)); }
}
