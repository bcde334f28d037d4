// What the Master scene holds of content: the CMS, which loads the content bundles at launch, the TextureLibrary of their
// art, the UniformLetterGenerator that letters jerseys and the UniformRenderer that renders uniform previews from a dressed
// mannequin. Not a scene: the Master builder calls it.
using UnityEngine;

public static partial class Scenes
{
	private static Component ContentSystem()
	{
		AddObject("TextureLibrary", "ContentManagementSystem.TextureLibrary");
		Component letters = AddObject("UniformLetterGenerator", "UniformLetterGenerator");
		if (letters != null) UniformLetters(letters);
		Component renderer = AddObject("UniformRenderer", "UniformRenderer");
		if (renderer != null)
		{
			Camera camera = Child(renderer.gameObject, "RenderCamera").AddComponent<Camera>();
			camera.targetTexture = new RenderTexture(256, 256, 16) { name = "UniformPreview" };
			GameObject mannequin = Child(renderer.gameObject, "Mannequin");
			AddByName(mannequin, "UniformComponent");
			Skin(mannequin, "Jersey", "RBI_jersey");
			Skin(mannequin, "Pants_Full", "RBI_pants");
			Set(renderer, "camera", camera);
			Set(renderer, "model", mannequin);
		}
		return AddObject("CMS", "ContentManagementSystem.CMS");
	}
}
