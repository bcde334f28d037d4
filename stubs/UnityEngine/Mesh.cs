// Stand-in for the Unity engine: meshes and mesh filters. A mesh keeps its vertices, colours, UVs and indices; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }

	public partial class Mesh : Object
	{
		private Vector3[] verts = new Vector3[0];
		private Color[] cols = new Color[0];
		private readonly Dictionary<int, Vector2[]> uvSets = new Dictionary<int, Vector2[]>();
		private int[] indices = new int[0];

		public Mesh() { }

		public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])value.Clone(); } }
		public Color[] colors { get { return (Color[])cols.Clone(); } set { cols = (Color[])value.Clone(); } }
		public MeshTopology topology { get; private set; }
		public int blendShapeCount { get; set; }

		public void SetVertices(List<Vector3> inVertices) { verts = inVertices.ToArray(); }
		public void SetUVs(int channel, List<Vector2> uvs) { uvSets[channel] = uvs.ToArray(); }

		/// <summary>
		/// The submesh argument is ignored and one index list is kept, unlike Unity, which keeps
		/// indices per submesh.
		/// </summary>
		public void SetIndices(int[] newIndices, MeshTopology topology, int submesh)
		{
			indices = (int[])newIndices.Clone();
			this.topology = topology;
		}

		internal Mesh Copy()
		{
			var m = new Mesh { name = name + " Instance", verts = verts, cols = cols, indices = indices, topology = topology, blendShapeCount = blendShapeCount };
			foreach (var p in uvSets) m.uvSets[p.Key] = p.Value;
			return m;
		}
	}

	public partial class MeshFilter : Component
	{
		private Mesh shared;
		[System.NonSerialized] private bool own;

		public Mesh sharedMesh { get { return shared; } set { shared = value; own = false; } }

		/// <summary>This filter's own copy of its mesh, made on first use as Unity does.</summary>
		public Mesh mesh
		{
			get
			{
				if (shared == null) { shared = new Mesh(); own = true; }
				if (!own) { shared = shared.Copy(); own = true; }
				return shared;
			}
			set { shared = value; own = true; }
		}
	}
}
