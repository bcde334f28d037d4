/*
 * Scrolls the main texture sideways on this object's material, leaving the vertical offset
 * unchanged.
 */
using UnityEngine;

public class ScrollMaterial : MonoBehaviour {
    private float offset;
    private MeshRenderer meshRenderer;
    private Material material;

    public float scrollSpeed = 2.0f;

	// Use this for initialization
	void Start () {
        meshRenderer = this.gameObject.GetComponent<MeshRenderer>();
        // Renderer.material returns a per-renderer copy, so other objects sharing the material do
        // not scroll.
        material = meshRenderer.material;
	}
	
	// Update is called once per frame
	void Update () {
        // Moves by scrollSpeed / 10 per second; the default speed of 2 gives 0.2 per second.
        offset += Time.deltaTime * scrollSpeed / 10.0f;
        Vector2 oldOffset = material.GetTextureOffset("_MainTex");
        material.SetTextureOffset("_MainTex", new Vector2(offset, oldOffset.y));
	}
}
