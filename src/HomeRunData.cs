/*
 * Plain data record describing one home run hit, along with the stadium, player and game mode of
 * the session it came from.
 */
using System.Collections.Generic;

public class HomeRunData
{
	public float Distance;
	public float Time = -1f;
	public int Points;
	public bool GoldenBall;
	public bool OppositeField;
	public bool OffOutfieldWall;
	public BallBase.HomeRunField Direction = BallBase.HomeRunField.Center;
	public BallBase.eBallType BallType;
	public int BatUsed;
	public float Height;
	public List<ArcadeObjectivesManager.BallHitObject> HitTargets;
	public int Stadium;
	public int PlayerId;
	public eGameMode GameMode;
	public string landmarkId;

	/// <summary>
	/// Reports only Distance, under a [RoundData] label.
	/// </summary>
	public override string ToString()
	{
		return string.Format("[RoundData] Distance: {0}", Distance);
	}
}
