/*
 * On start, builds a uniform texture and a number decal from Source, loading it from Resources by
 * SourceName if unset, and applies both to child materials named like Material.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class UniformTestComponent : MonoBehaviour {

	public UniformTexture Source;
	public string SourceName;
	public Material Material;
	public string Number;

	private IEnumerable<Material> getMaterial(Renderer renderer) {
		return renderer.materials.Where(x => x.name.StartsWith(this.Material.name));
	}

	void Start () {

		if(this.Source == null) {
			this.Source = (UniformTexture)Resources.Load(this.SourceName, typeof(UniformTexture));
		}

		var uniformTex = this.Source.CreateTexture();
		// Subtracting 48, the character code of '0', turns Number "23" into [2, 3].
		var decalTex = this.Source.CreateDecalTexture(
			this.Number.Select(x => (int)x - 48)
				.ToArray());
			
		var materals = this.GetComponentsInChildren<Renderer>()
			.SelectMany(x => this.getMaterial(x));
			
		foreach(var m in materals) {

			m.mainTexture = uniformTex;
			m.SetTexture("_DecalTex", decalTex);

		}
	}
}
