/*
 * Builds a mesh of textured quads that lays a text label along a circular arch, using glyph
 * rectangles from a bitmap font. Update compares the public settings with copies from the last
 * build and calls GenerateText when any of them differ, in the editor as well as in play.
 * GenerateText turns the label into one Letter per UTF-8 byte and lays them out in a flat row in
 * texture-normalized units. It then bends the row onto a circle that tightens until the first
 * letter fits within half the container width, and passes the letters to ConstructMesh. The mesh
 * and the font's material go onto a reused child object named "Generated Mesh".
 */
using UnityEngine;

[ExecuteInEditMode]
public class LetterPrintArch : MonoBehaviour
{
	public UIFont font;
	public string label = "BASEBALL MAN";
	public float sizing = 3f;
	public float tracking = 0.2f;
	public float radius = 2.5f;
	public float spaceWidth = 0.15f;
	public float containerWidth = 4f;
	/// <summary>
	/// Copies of the settings from the last build; Update rebuilds whenever any public field
	/// differs from its copy.
	/// </summary>
	private float prevRadius;
	private float prevTracking;
	private float prevSpace;
	private float prevSizing;
	private float prevContainer;
	private string prevLabel = string.Empty;
	private GameObject objectMesh;
	
	/// <summary>
	/// One quad per UTF-8 byte: index is the byte value, x and y the quad centre, width and height
	/// its size, up the direction the quad tilts on the arch, and uvMin/uvMax its rectangle in the
	/// font texture.
	/// </summary>
	public struct Letter
	{
		public int index;
		public float x;
		public float y;
		public float width;
		public float height;
		public Vector2 up;
		public Vector2 uvMin;
		public Vector2 uvMax;
	}
	
	
	void Start ()
	{
		
	}
	void Update ()
	{
		if (label != prevLabel || radius != prevRadius || tracking != prevTracking || sizing != prevSizing || spaceWidth != prevSpace || containerWidth != prevContainer) {
			prevLabel = label;
			prevRadius = radius;
			prevTracking = tracking;
			prevSizing = sizing;
			prevSpace = spaceWidth;
			prevContainer = containerWidth;
			GenerateText (label);
		}
	}
	
	public void SetFont (UIFont bitmapFont)
	{
		font = bitmapFont;
	}
	
	public void SetFontTexture(Texture texture)
	{
		if (font && font.material)
		{
			font.material.SetTexture("_MainTex", texture);
		}
	}
	public void GenerateText (string label)
	{
		if (label.Length < 1) { //blank out whitespace to prevent mesh creation errors
			label = " ";		
		}
		
		this.label = label;
		// Recording the label here keeps the next Update from rebuilding only because this call
		// changed the label.
		prevLabel = this.label;
		
		// Each UTF-8 byte becomes one Letter, so a character outside ASCII produces several
		// entries, each looked up as its own glyph index.
		byte[] letterBytes = System.Text.Encoding.UTF8.GetBytes (label.ToCharArray());
		Letter[] letters = new Letter[letterBytes.Length]; //make an array of letters
		
		int index = 0;
		foreach (var letterIndex in letterBytes) {
			letters [index] = new Letter { index = letterIndex };
			index++;
		}
		
		//look into the bm font info
		BMFont bitmapFont = null;
		
		if (font) {
			bitmapFont = font.bmFont;
		}
		
		float tracking = this.tracking;
		float totalWidth = 0;
		
		// Without a font every Letter keeps all-zero fields, so the mesh is built from zero-size
		// quads.
		if (bitmapFont != null) {
			float texWidth = bitmapFont.texWidth;
			float texHeight = bitmapFont.texHeight;
			for (int i = 0; i < letters.Length; i++) {
				BMGlyph glyph = bitmapFont.GetGlyph (letters [i].index, false);
				
				// A space (byte 32) gets no quad and stays zero-sized; it only advances the
				// running width by spaceWidth, and not at all when it is the last letter. Any
				// other byte without a glyph is logged, adds no width and also stays zero-sized.
				if (glyph != null || letters [i].index == 32) {
					if (letters [i].index == 32) {
						
						if (i < letters.Length - 1) {
							totalWidth += spaceWidth;
						}
						continue;
					}
					// Sizes and positions are in texture-normalized units: a 64-pixel glyph in a
					// 512-pixel-wide texture is 0.125 wide, and its centre sits 0.0625 past the
					// running width.
					float halfWidth = (glyph.width / texWidth) * 0.5f;
					letters [i].x = totalWidth + halfWidth;
					letters [i].y = 0;
					letters [i].width = glyph.width / texWidth;
					letters [i].height = glyph.height / texHeight;
					letters [i].uvMin.x = glyph.x / texWidth;
					letters [i].uvMax.x = letters [i].uvMin.x + (glyph.width / texWidth);
					// Glyph y counts down from the top of the texture while UV v counts up, hence
					// the flip; with texHeight 256, y 32 and height 64, v runs from 0.625 to
					// 0.875.
					letters [i].uvMax.y = 1 - (glyph.y / texHeight);
					letters [i].uvMin.y = letters [i].uvMax.y - (glyph.height / texHeight);
					
					totalWidth += letters [i].width;
					// Tracking is skipped after the last letter so the row gets no trailing gap.
					if (i < letters.Length - 1) {
						totalWidth += tracking;
					}
				} else {
					print ("Unrecognized character index in Uniform Lettering: " + letters [i].index.ToString ());	
				}
			}
			
			//arch letters
			Letter[] cleanLetters = (Letter[])letters.Clone ();
			
			// cleanLetters keeps the flat layout, so every pass of the loop below starts again
			// from unbent positions instead of bending already bent ones.
			float localSizing = sizing;
			float localRadius = radius;
			float localWidthScaling = 1;
			float container = containerWidth;
			// Each pass centres the row on 0, scales x by localWidthScaling, then bends it, and
			// container becomes the first letter's distance from the centre. While that distance
			// exceeds half of containerWidth, the next pass squeezes x by a further 0.05 and
			// lowers the radius by 0.2.
			while (container > containerWidth * 0.5f) {
				for (int i = 0; i < letters.Length; i++) {
					letters [i].x = cleanLetters [i].x - (totalWidth * 0.5f);
					letters [i].x *= localWidthScaling;
					// Sizing scales only the quads; the spacing between centres stays unscaled.
					letters [i].width = cleanLetters [i].width * localSizing;
					letters [i].height = cleanLetters [i].height * localSizing;
					// Arc length over radius gives the angle, and the point goes onto a circle
					// whose top touches the origin. With x -1 and radius 2.5: theta -0.4, x
					// -0.974, y -0.197, and up becomes (-0.389, 0.921).
					float theta = letters [i].x / localRadius;
					letters [i].up.x = Mathf.Sin (theta);
					letters [i].up.y = Mathf.Cos (theta);
					letters [i].x = letters [i].up.x * localRadius;
					letters [i].y = (letters [i].up.y * localRadius) - localRadius;
		     
					if (i == 0)
						container = Mathf.Abs (letters [i].x);
		   
				}
				localWidthScaling -= 0.05f;
				localRadius -= 0.2f;
			}

			
		}
		
		// Create Mesh
		
		Mesh mesh = ConstructMesh (letters);
		
		Material mat = null;
		
		if (font) {
			mat = font.material;
		}
		// --- Don't create a children game objects ---
		
		foreach (Transform child in this.transform) {
			// objectMesh is not serialized, so after a reload the child is found again by name
			// rather than a new one being added on every rebuild; if several children match, the
			// last one is kept.
			if (child.name == "Generated Mesh") {
				this.objectMesh = child.gameObject;
			}
		}
		
		// Create GameObject/MeshFilter/MeshRenderer
		if (this.objectMesh == null) {
			this.objectMesh = new GameObject ("Generated Mesh");
			this.objectMesh.transform.parent = this.transform;
			this.objectMesh.AddComponent<MeshFilter> ();
			this.objectMesh.AddComponent<MeshRenderer> ();
		}
		
		// Add MeshFilter and apply Mesh
		if (this.objectMesh.GetComponent<MeshFilter> () == null) {
			(this.objectMesh.AddComponent<MeshFilter> ()).mesh = mesh;
		} else {
			// Reached when the child already has a MeshFilter, including one found by name above.
			this.objectMesh.GetComponent<MeshFilter> ().mesh = mesh;
		}
		// Add MeshRenderer and assign Material
		if (this.objectMesh.GetComponent<MeshRenderer> () == null) {
			(this.objectMesh.AddComponent<MeshRenderer> ()).sharedMaterial = mat;
		} else {
			this.objectMesh.GetComponent<MeshRenderer> ().sharedMaterial = mat;
		}
		// Disable MeshRenderer settings that don't make sense
		this.objectMesh.GetComponent<MeshRenderer> ().lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
		this.objectMesh.GetComponent<MeshRenderer> ().reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
		this.objectMesh.GetComponent<MeshRenderer> ().motionVectorGenerationMode = MotionVectorGenerationMode.ForceNoMotion;
		this.objectMesh.GetComponent<MeshRenderer> ().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		this.objectMesh.GetComponent<MeshRenderer> ().receiveShadows = false;
		
		// put the mesh on the correct hierachy layer
		this.objectMesh.layer = this.gameObject.layer;
		
		
		// Reset the location
		this.objectMesh.transform.localPosition = new Vector3 (0, 0, 0);
		
		
	}
	
	
	/// <summary>
	/// Turns each Letter into four vertices and two triangles in the XY plane, rotated by its up
	/// vector. With up (0,1) the vertices land, in order, at the centre plus (-w/2,-h/2),
	/// (w/2,-h/2), (-w/2,h/2) and (w/2,h/2), and the UVs follow the same order from uvMin to uvMax.
	/// </summary>
	Mesh ConstructMesh (Letter[] letters)
	{
		
		//  Build Mesh
		var newVertices = new System.Collections.Generic.List<Vector3>();
		var newTriangles = new System.Collections.Generic.List<int>();
		var newUV = new System.Collections.Generic.List<Vector2>();
		
		for (var i = 0; i < letters.Length; i++) {
			float halfLetterHeight = letters [i].height * 0.5f;
			float halfLetterWidth = letters [i].width * 0.5f;
			float halfLetterHeightTimesUpX = halfLetterHeight * letters [i].up.x;
			// The width axis is up turned a quarter turn, (up.y, -up.x); these four products are
			// the half-extents along the height and width axes.
			float halfLetterWidthTimesUpY = halfLetterWidth * -letters [i].up.y;
			float halfLetterHeightTimesUpY = halfLetterHeight * letters [i].up.y;
			float halfLetterWidthTimesUpX = halfLetterWidth * letters [i].up.x;
			
			var topLeft = new Vector2 (
				letters [i].x - halfLetterHeightTimesUpX + halfLetterWidthTimesUpY, 
				letters [i].y - halfLetterHeightTimesUpY + halfLetterWidthTimesUpX
			);
			var bottomLeft = new Vector2( 
				letters [i].x - halfLetterHeightTimesUpX - halfLetterWidthTimesUpY,
				letters [i].y - halfLetterHeightTimesUpY - halfLetterWidthTimesUpX
			);
			var topRight = new Vector2( 
				letters [i].x + halfLetterHeightTimesUpX + halfLetterWidthTimesUpY,
				letters [i].y + halfLetterHeightTimesUpY + halfLetterWidthTimesUpX
			);
			var bottomRight = new Vector2( 
				letters [i].x + halfLetterHeightTimesUpX - halfLetterWidthTimesUpY,
				letters [i].y + halfLetterHeightTimesUpY - halfLetterWidthTimesUpX
			);
			
			// Indices are taken before the Adds, so they point at this letter's own four vertices.
			var vTopLeftIndex = newVertices.Count;
			var vBottomLeftIndex = newVertices.Count + 1;
			var vTopRightIndex = newVertices.Count + 2;
			var vBottomRightIndex = newVertices.Count + 3;
			
			newVertices.Add(topLeft);
			newVertices.Add(bottomLeft);
			newVertices.Add(topRight);
			newVertices.Add(bottomRight);
			
			// Triangles (1,0,2) and (3,1,2) share the 1–2 diagonal and wind the same way,
			// clockwise in XY.
			newTriangles.Add(vBottomLeftIndex);
			newTriangles.Add(vTopLeftIndex);
			newTriangles.Add(vTopRightIndex);
			newTriangles.Add(vBottomRightIndex);
			newTriangles.Add(vBottomLeftIndex);
			newTriangles.Add(vTopRightIndex);
			
			
			newUV.Add (new Vector2(letters[i].uvMin.x, letters[i].uvMin.y));
			newUV.Add (new Vector2(letters[i].uvMax.x, letters[i].uvMin.y));
			newUV.Add (new Vector2(letters[i].uvMin.x, letters[i].uvMax.y));
			newUV.Add (new Vector2(letters[i].uvMax.x, letters[i].uvMax.y));
		}
		
		Mesh mesh = new Mesh();
		// Use the triangles and vertices generated to create the Mesh.
		mesh.SetVertices(newVertices);                                       
		mesh.SetIndices (newTriangles.ToArray(), MeshTopology.Triangles, 0);
		mesh.SetUVs(0, newUV);

		return mesh;
	}
	
}
