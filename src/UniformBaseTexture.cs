/*
 * A PNG texture asset that also carries a serialized array of X,Y integer pairs, four by default.
 */
using UnityEngine;

public class UniformBaseTexture : PngTexture {
	
	[System.Serializable]
	public class NumberPosition {
		public NumberPosition(int x, int y) {
			X = x;
			Y = y;
		}
		public int X;
		public int Y;
	}
	
	public NumberPosition[] NumberPositions = new NumberPosition[]{
		new NumberPosition(256, 256),
		new NumberPosition(81, 167),
		new NumberPosition(330, 155),
		new NumberPosition(102, 401),
	};
}
