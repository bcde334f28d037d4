/*
 * Asset pairing a UIFont prefab with an array of textures.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "CYVERA/Create Team Uniform Asset", fileName = "UniformAsset")]
public class UniformFont : ScriptableObject
{
	public UIFont fontPrefab;
	public Texture[] textures;
}
