/*
 * Asset holding an array of textures, created from the editor's asset menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Textures", menuName = "CYVERA/TextureAssetGroup", order = 1)]
public class TextureAssetGroup : ScriptableObject {

	public Texture2D[] textures;
}
