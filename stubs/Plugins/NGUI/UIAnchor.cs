// Stand-in for NGUI: UIAnchor and UIStretch keep what they anchor or stretch to; screen layout is not done.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	public Camera uiCamera;
	public GameObject container;
}

public class UIStretch : MonoBehaviour
{
	public Camera uiCamera;
	public GameObject container;
	public Vector2 relativeSize = Vector2.one;
}
