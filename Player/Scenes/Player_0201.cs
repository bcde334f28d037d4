// The bundle player_0201: player 201's head and PlayerData.
using UnityEngine;

public static partial class Scenes
{
	private static void Player_0201() { PlayerHead(201, PlayerData.FacialHairType.ThickGoatee, new Color(0.1f, 0.08f, 0.06f)); }
}
