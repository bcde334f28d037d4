/*
 * Groups four material references into one ScriptableObject asset.
 */
using UnityEngine;

public class UniformCompositor : ScriptableObject {

	public Material BaseMaterial;
	public Material DecalMaterial;
	public Material ClearMaterial;
	public Material NumberBaseMaterial;

}
