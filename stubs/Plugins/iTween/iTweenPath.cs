// Stand-in for iTweenPath: a named list of path nodes that iTween.MoveTo can follow, found by name while enabled.
using System.Collections.Generic;
using UnityEngine;

public class iTweenPath : MonoBehaviour
{
	static readonly List<iTweenPath> paths = new List<iTweenPath>();
	public string pathName = "";
	public List<Vector3> nodes = new List<Vector3>() { Vector3.zero, Vector3.zero };

	void OnEnable() { if (!paths.Contains(this)) paths.Add(this); }
	void OnDisable() { paths.Remove(this); }

	public static Vector3[] GetPath(string requestedName)
	{
		foreach (iTweenPath p in paths)
			if (p != null && string.Equals(p.pathName, requestedName, System.StringComparison.OrdinalIgnoreCase)) return p.nodes.ToArray();
		Debug.Log("No path with that name (" + requestedName + ") exists! Are you sure you wrote it correctly?");
		return null;
	}
}
