// Stand-in for the Unity engine: renderers, cameras, lights, render textures and render settings. They keep what they are given; nothing is drawn.
using System;
using System.Linq;

namespace UnityEngine.Rendering
{
	public enum LightProbeUsage { Off, BlendProbes, UseProxyVolume = 4 }
	public enum ReflectionProbeUsage { Off, BlendProbes, BlendProbesAndSkybox, Simple }
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine
{
	using UnityEngine.Rendering;

	public enum MotionVectorGenerationMode { Camera, Object, ForceNoMotion }
	public enum SkinQuality { Auto = 0, Bone1 = 1, Bone2 = 2, Bone4 = 4 }
	public enum RenderingPath { UsePlayerSettings = -1, VertexLit, Forward, DeferredLighting, DeferredShading }
	public enum FogMode { Linear = 1, Exponential, ExponentialSquared }
	public enum LightmapsMode { NonDirectional, CombinedDirectional }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
	public enum RenderTextureFormat { ARGB32, Depth, ARGBHalf, Shadowmap, RGB565, ARGB4444, ARGB1555, Default, DefaultHDR = 9, ARGBFloat = 11 }

	public partial class Renderer : Component
	{
		private Material[] shared = new Material[0];
		[NonSerialized] private Material[] owned = new Material[0];

		public bool enabled { get; set; } = true;
		public bool receiveShadows { get; set; } = true;
		public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
		public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;
		public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;
		public MotionVectorGenerationMode motionVectorGenerationMode { get; set; }

		public Material sharedMaterial { get { return shared.Length > 0 ? shared[0] : null; } set { if (shared.Length == 0) sharedMaterials = new[] { value }; else { shared[0] = value; Array.Resize(ref owned, shared.Length); } } }

		public Material[] sharedMaterials { get { return (Material[])shared.Clone(); } set { shared = (Material[])(value ?? new Material[0]).Clone(); Array.Resize(ref owned, shared.Length); } }

		/// <summary>This renderer's own copy of its first material, made on first use as Unity does.</summary>
		public Material material
		{
			get { if (shared.Length == 0) sharedMaterial = new Material(Shader.Find("Standard")) { name = "Default-Material" }; return Own(0); }
			set { sharedMaterial = value; owned[0] = value; }
		}

		public Material[] materials
		{
			get { return Enumerable.Range(0, shared.Length).Select(Own).ToArray(); }
			set { sharedMaterials = value; owned = (Material[])shared.Clone(); }
		}

		private Material Own(int i)
		{
			if (owned.Length != shared.Length) Array.Resize(ref owned, shared.Length);
			if (shared[i] != null && !ReferenceEquals(owned[i], shared[i]))
				owned[i] = shared[i] = new Material(shared[i]) { name = shared[i].name + " (Instance)" };
			return shared[i];
		}
	}

	public partial class MeshRenderer : Renderer { }

	public partial class SkinnedMeshRenderer : Renderer
	{
		private float[] weights = new float[0];
		public Mesh sharedMesh { get; set; }
		public SkinQuality quality { get; set; }
		public Transform rootBone { get; set; }
		public Transform[] bones { get; set; } = new Transform[0];

		public void SetBlendShapeWeight(int index, float value)
		{
			if (index >= weights.Length) Array.Resize(ref weights, index + 1);
			weights[index] = value;
		}
	}

	public partial class LineRenderer : Renderer
	{
		private Vector3[] points = new Vector3[0];
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;
		public int positionCount { get { return points.Length; } set { Array.Resize(ref points, value); } }
		public void SetVertexCount(int count) { positionCount = count; }
		public void SetPosition(int index, Vector3 position) { points[index] = position; }
		public void SetPositions(Vector3[] positions) { points = (Vector3[])positions.Clone(); }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
	}

	public partial class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public float fov { get { return fieldOfView; } set { fieldOfView = value; } }
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public int cullingMask { get; set; } = -1;
		public RenderingPath renderingPath { get; set; } = RenderingPath.UsePlayerSettings;
		public RenderTexture targetTexture { get; set; }
		public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
		public float aspect { get { return (float)pixelWidth / pixelHeight; } }

		/// <summary>The first enabled camera tagged MainCamera, else the first enabled camera.</summary>
		public static Camera main
		{
			get
			{
				Camera[] all = allCameras;
				// Unity's Camera.main gives null when no enabled camera is tagged MainCamera. This
				// stub falls back to the first camera whatever its tag.
				return all.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? all.FirstOrDefault();
			}
		}

		public static Camera[] allCameras { get { return FindObjectsOfType<Camera>(); } }

		/// <summary>Draws nothing: a stand-in render texture stays blank.</summary>
		public void Render() { }

		private Vector2 Half(float distance)
		{
			float h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * distance;
			return new Vector2(h * aspect, h);
		}

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector2 half = Half(p.z);
			var local = new Vector3((2f * p.x / pixelWidth - 1f) * half.x, (2f * p.y / pixelHeight - 1f) * half.y, p.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			Vector2 half = Half(local.z);
			if (half.y == 0f) return new Vector3(pixelWidth * 0.5f, pixelHeight * 0.5f, local.z);
			return new Vector3((local.x / half.x + 1f) * 0.5f * pixelWidth, (local.y / half.y + 1f) * 0.5f * pixelHeight, local.z);
		}
	}

	public partial class Light : Behaviour
	{
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
		public float shadowStrength { get; set; } = 1f;
	}

	public partial class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }

		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }

		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
			this.format = format;
		}

		private RenderTexture() : this(256, 256, 24) { }

		/// <summary>Nothing is held on a graphics device, so there is nothing to free.</summary>
		public void Release() { }

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default)
		{
			return new RenderTexture(width, height, depthBuffer, format);
		}

		/// <summary>
		/// Does nothing. GetTemporary always makes a new texture instead of reusing one from a pool
		/// as Unity does.
		/// </summary>
		public static void ReleaseTemporary(RenderTexture temp) { }
	}

	public partial struct LayerMask
	{
		private static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Player", "Ball" };

		/// <summary>
		/// Looks names up only in this fixed table rather than in a project's layer settings. A
		/// name not in the table gives -1.
		/// </summary>
		public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
	}

	public partial struct LOD
	{
		public float screenRelativeTransitionHeight;
		public Renderer[] renderers;
		public LOD(float screenRelativeTransitionHeight, Renderer[] renderers) { this.screenRelativeTransitionHeight = screenRelativeTransitionHeight; this.renderers = renderers; }
	}

	public partial class LODGroup : Component
	{
		private LOD[] lods = new LOD[0];
		public LOD[] GetLODs() { return (LOD[])lods.Clone(); }
		public void SetLODs(LOD[] value) { lods = (LOD[])value.Clone(); }
		/// <summary>
		/// Does nothing, while Unity recomputes the group's bounding volume from its renderers.
		/// </summary>
		public void RecalculateBounds() { }
	}

	public static partial class RenderSettings
	{
		public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
		public static bool fog { get; set; }
		public static Color fogColor { get; set; } = Color.gray;
		public static float fogDensity { get; set; } = 0.01f;
		public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
	}

	public static partial class LightmapSettings
	{
		public static LightmapsMode lightmapsMode { get; set; } = LightmapsMode.NonDirectional;
	}

	public static partial class QualitySettings
	{
		private static int level = 3;

		public static int GetQualityLevel() { return level; }

		public static void SetQualityLevel(int index) { level = index; }
	}
}
