// Stand-in for the Unity engine: colliders, rigidbodies, collisions and particles. They keep what they are given; nothing is simulated or emitted.
namespace UnityEngine
{
	public partial class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		/// <summary>
		/// Gives a zero-size box at the transform position for any collider type without its own
		/// override here. Unity instead gives the world-space box around the collider's actual
		/// shape, and an empty box when the collider is disabled.
		/// </summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public partial class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		/// <summary>The world-space box around the collider's eight corners.</summary>
		public override Bounds bounds
		{
			get
			{
				var b = new Bounds(transform.TransformPoint(center), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
				return b;
			}
		}
	}

	public partial class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		public override Bounds bounds
		{
			get { Vector3 s = transform.lossyScale; float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); return new Bounds(transform.TransformPoint(center), Vector3.one * 2f * r); }
		}
	}

	public partial class Rigidbody : Component
	{
		private bool sleeping;
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		public void Sleep() { sleeping = true; velocity = Vector3.zero; angularVelocity = Vector3.zero; }
		public void WakeUp() { sleeping = false; }
		public bool IsSleeping() { return sleeping; }
	}

	/// <summary>What OnCollisionEnter receives; the host (or a test) makes one for the collider that was hit.</summary>
	public partial class Collision
	{
		public Collision(Collider other) { collider = other; }
		public Collider collider { get; private set; }
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}

	public partial class ParticleEmitter : Component
	{
		public bool enabled { get; set; } = true;
		public bool emit { get; set; } = true;
		public int particleCount { get; private set; }
		public void Emit() { particleCount++; }
		public void Emit(int count) { particleCount += count; }
	}

	public partial class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public int particleCount { get; private set; }
		/// <summary>
		/// Only sets isPlaying here, and no particles appear. In Unity, Play also starts emission,
		/// but in this stub particleCount rises only through Emit.
		/// </summary>
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Emit(int count) { particleCount += count; }
	}
}
