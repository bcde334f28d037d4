/*
 * Applies team colours to a pedestal's meshes through the _TeamColor shader property and toggles
 * its reflection object, in edit mode as well as in play.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PedestalController : MonoBehaviour {
	[SerializeField] private Color pedestalColor;
	[SerializeField] private Color chevronColor;
	[SerializeField] private Color glowColor;

	[Header("Objects")]
	[SerializeField] private MeshRenderer pedestal;
	[SerializeField] private MeshRenderer chevrons;
	[SerializeField] private MeshRenderer glow;
	[SerializeField] private MeshRenderer reflection;

	Color m_curPedColor;
	Color m_curChevColor;
	Color m_curGlowColor;

	void Awake() {
		m_curPedColor = pedestalColor;
		m_curChevColor = chevronColor;
		m_curGlowColor = glowColor;
		//set material unique to this pillar at runtime
		if (Application.isPlaying) {
			// Each copy replaces the renderer's material, so the later sharedMaterial writes reach
			// only this pedestal; in edit mode no copy is made and the writes land on whatever
			// material the renderer shares.
			pedestal.material = new Material(pedestal.material);
			chevrons.material = new Material(chevrons.material);
			glow.material = new Material(glow.material);
			reflection.material = new Material(reflection.material);
		}
	}

	public void SetColors(PedestalColor colorData) {
		SetPedestalColor(colorData.baseColor);
		SetChevronColor(colorData.chevronColor);
		SetGlowColor(colorData.glowColor);
	}

	public void SetPedestalColor(Color color) {
		pedestal.sharedMaterial.SetColor("_TeamColor", color);
		// Keeps the serialized field and the current-colour cache equal to the value just applied.
		m_curPedColor = pedestalColor = color;
	}

	public void SetChevronColor(Color color) {
		chevrons.sharedMaterial.SetColor("_TeamColor", color);
		m_curChevColor = chevronColor = color;
	}

	public void SetGlowColor(Color color) {
		glow.sharedMaterial.SetColor("_TeamColor", color);
		m_curGlowColor = glowColor = color;
	}

	public void SetReflectionActive (bool isActive) {
		reflection.gameObject.SetActive(isActive);
	}
}
