// Stand-in for TextMesh Pro: a UI text component that keeps its text and draws nothing.
using UnityEngine;

namespace TMPro
{
	public class TextMeshProUGUI : MonoBehaviour
	{
		[SerializeField] string m_text = "";
		public string text { get { return m_text; } set { m_text = value; } }
	}
}
