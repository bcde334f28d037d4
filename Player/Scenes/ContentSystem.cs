// What the Master scene holds of content: the CMS, which loads the content bundles at launch, the TextureLibrary of their
// art, and the UniformLetterGenerator that letters jerseys. Not a scene: the Master builder calls it.
using UnityEngine;

public static partial class Scenes
{
	private static Component ContentSystem()
	{
		AddObject("TextureLibrary", "ContentManagementSystem.TextureLibrary");
		Component letters = AddObject("UniformLetterGenerator", "UniformLetterGenerator");
		if (letters != null) UniformLetters(letters);
		return AddObject("CMS", "ContentManagementSystem.CMS");
	}
}
