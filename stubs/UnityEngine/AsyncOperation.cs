// Stand-in for the Unity engine: an operation that completes over frames (scene loads, web requests).
using System;

namespace UnityEngine
{
	public partial class AsyncOperation : YieldInstruction
	{
		internal float progressValue;
		private bool done;

		public bool isDone { get { return done; } }
		public float progress { get { return progressValue; } }
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }

		public event Action<AsyncOperation> completed;

		internal void Complete()
		{
			progressValue = 1f;
			done = true;
			completed?.Invoke(this);
		}
	}
}
