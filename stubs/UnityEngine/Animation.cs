// Stand-in for the Unity engine: the Animator and its controllers, clips and states. It keeps parameters, the played state and the IK targets; nothing is animated.
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }

	public partial class AnimationClip : Object
	{
		public float length { get; set; } = 1f;
	}

	public partial class Avatar : Object
	{
		public bool isValid { get; set; } = true;
	}

	public partial class RuntimeAnimatorController : Object
	{
		private AnimationClip[] clips = new AnimationClip[0];

		public virtual AnimationClip[] animationClips { get { return (AnimationClip[])clips.Clone(); } set { clips = (AnimationClip[])value.Clone(); } }
	}

	public partial class AnimatorOverrideController : RuntimeAnimatorController
	{
		private readonly Dictionary<AnimationClip, AnimationClip> overrides = new Dictionary<AnimationClip, AnimationClip>();

		public AnimatorOverrideController() { }

		public AnimatorOverrideController(RuntimeAnimatorController controller) { runtimeAnimatorController = controller; }

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		private AnimationClip[] Originals { get { return runtimeAnimatorController != null ? runtimeAnimatorController.animationClips : new AnimationClip[0]; } }

		public int overridesCount { get { return Originals.Length; } }

		/// <summary>The controller's clips, each replaced by its override where it has one.</summary>
		public override AnimationClip[] animationClips { get { return Originals.Select(c => this[c] ?? c).ToArray(); } set { } }

		public AnimationClip this[AnimationClip original]
		{
			get { return original != null && overrides.TryGetValue(original, out AnimationClip o) ? o : null; }
			set { if (value == null) overrides.Remove(original); else overrides[original] = value; }
		}

		public AnimationClip this[string name]
		{
			get { AnimationClip c = Originals.FirstOrDefault(x => x.name == name); return c == null ? null : this[c]; }
			set { AnimationClip c = Originals.FirstOrDefault(x => x.name == name); if (c != null) this[c] = value; }
		}

		public void GetOverrides(List<KeyValuePair<AnimationClip, AnimationClip>> result)
		{
			result.Clear();
			result.AddRange(Originals.Select(c => new KeyValuePair<AnimationClip, AnimationClip>(c, this[c])));
		}

		public void ApplyOverrides(IList<KeyValuePair<AnimationClip, AnimationClip>> list)
		{
			foreach (KeyValuePair<AnimationClip, AnimationClip> p in list) if (p.Key != null) this[p.Key] = p.Value;
		}
	}

	public partial struct AnimatorStateInfo
	{
		internal int shortHash, fullHash;
		internal float clipLength;

		public int fullPathHash { get { return fullHash; } }
		public int shortNameHash { get { return shortHash; } }
		public float length { get { return clipLength; } }

		public bool IsName(string name)
		{
			int h = Animator.StringToHash(name);
			return fullHash != 0 && (h == fullHash || h == shortHash);
		}
	}

	public partial struct AnimatorTransitionInfo
	{
		internal int hash;

		public int fullPathHash { get { return hash; } }
		public bool IsName(string name) { return hash != 0 && Animator.StringToHash(name) == hash; }
	}

	public partial class Animator : Behaviour
	{
		private readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
		private readonly Dictionary<AvatarIKGoal, Vector3> ikPositions = new Dictionary<AvatarIKGoal, Vector3>();
		private readonly Dictionary<AvatarIKGoal, float> ikWeights = new Dictionary<AvatarIKGoal, float>();
		private readonly Dictionary<int, AnimatorStateInfo> states = new Dictionary<int, AnimatorStateInfo>();

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public Avatar avatar { get; set; }
		public float speed { get; set; } = 1f;
		public Vector3 lookAtPosition { get; private set; }
		public float lookAtWeight { get; private set; }

		/// <summary>Unity's name hash: the CRC-32 of the name.</summary>
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			return (int)~crc;
		}

		private T Get<T>(int id) { return parameters.TryGetValue(id, out object v) && v is T t ? t : default(T); }

		public void SetBool(string name, bool value) { parameters[StringToHash(name)] = value; }
		public void SetBool(int id, bool value) { parameters[id] = value; }
		public bool GetBool(string name) { return Get<bool>(StringToHash(name)); }
		public bool GetBool(int id) { return Get<bool>(id); }
		public void SetFloat(string name, float value) { parameters[StringToHash(name)] = value; }
		public void SetFloat(int id, float value) { parameters[id] = value; }
		public float GetFloat(string name) { return Get<float>(StringToHash(name)); }
		public void SetInteger(string name, int value) { parameters[StringToHash(name)] = value; }
		public void SetInteger(int id, int value) { parameters[id] = value; }
		public int GetInteger(string name) { return Get<int>(StringToHash(name)); }
		/// <summary>
		/// A trigger stays set until ResetTrigger removes it. In Unity a transition that uses the
		/// trigger also clears it, but nothing here does that.
		/// </summary>
		public void SetTrigger(string name) { parameters[StringToHash(name)] = true; }
		public void ResetTrigger(string name) { parameters.Remove(StringToHash(name)); }

		/// <summary>Records the state as the layer's current one (a plain name is taken as a state of the base layer).</summary>
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			string shortName = stateName.Substring(stateName.LastIndexOf('.') + 1);
			var overrides = runtimeAnimatorController as AnimatorOverrideController;
			AnimationClip clip = (overrides?.runtimeAnimatorController ?? runtimeAnimatorController)?.animationClips.FirstOrDefault(c => c != null && c.name == shortName);
			if (overrides != null && clip != null) clip = overrides[clip] ?? clip;
			// The state is recorded at once and normalizedTime is ignored, and a layer of -1 is
			// taken as layer 0. Unity instead switches state on the next update, and with -1 it
			// plays the first state of that name it finds in any layer.
			states[layer < 0 ? 0 : layer] = new AnimatorStateInfo
			{
				shortHash = StringToHash(shortName),
				fullHash = StringToHash(stateName.Contains('.') ? stateName : "Base." + stateName),
				clipLength = clip != null ? clip.length : 1f
			};
		}

		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			states[layer < 0 ? 0 : layer] = new AnimatorStateInfo { shortHash = stateNameHash, fullHash = stateNameHash, clipLength = 1f };
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return states.TryGetValue(layerIndex, out AnimatorStateInfo s) ? s : default(AnimatorStateInfo);
		}

		/// <summary>
		/// This always reports no transition, so IsName gives false for every name. Unity describes
		/// the transition the layer is running.
		/// </summary>
		public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex) { return default(AnimatorTransitionInfo); }

		public Vector3 GetIKPosition(AvatarIKGoal goal) { return ikPositions.TryGetValue(goal, out Vector3 p) ? p : transform.position; }
		public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { ikPositions[goal] = goalPosition; }
		public void SetIKPositionWeight(AvatarIKGoal goal, float value) { ikWeights[goal] = value; }
		public void SetLookAtPosition(Vector3 position) { lookAtPosition = position; }
		/// <summary>
		/// Only the overall weight is kept; the body, head, eyes and clamp weights are ignored,
		/// unlike Unity.
		/// </summary>
		public void SetLookAtWeight(float weight, float bodyWeight = 0f, float headWeight = 1f, float eyesWeight = 0f, float clampWeight = 0.5f) { lookAtWeight = weight; }
	}

	public abstract partial class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}
}
