using UnityEngine;

public class PlayerHead : MonoBehaviour
{
	public UISprite m_playerHead;
	public bool m_liveUpdate;
	
	public Vector2 m_maxSize = new Vector2(-1,-1);
	public float m_resizePercent = -1;
	
	public void Update()
	{
		// While live update is on, the head is resized every frame from the current sprite name,
		// so a changed spriteName takes effect.
		if( m_liveUpdate == true)
		{
			SetHead(m_playerHead.spriteName, false);
		}
	}
	
	public void SetActive(bool active)
	{
		gameObject.SetActive(active);
	}
	
	/// <summary>
	/// Sets the head.
	/// </summary>
	/// <param name="spriteName">Sprite name.</param>
	/// <param name="showAtTrueRes">If set to <c>true</c> show at true res. <remarks>The head will only be repsized if this parameter is passed as False </remarks></param>
	public void SetHead(string spriteName, bool showAtTrueRes = false)
	{
		m_playerHead.spriteName = spriteName;

		var defaultSprite = spriteName;

		UISpriteData sprData = m_playerHead.atlas.GetSprite(defaultSprite);

		if( sprData == null)
		{
			// "Bat0" is used only for sizing; the label keeps the requested sprite name.
			sprData = m_playerHead.atlas.GetSprite("Bat0");
		}

		Vector3 m_original = Vector3.one;
		float mult = 1;
		
		// The scale rules apply in this order: m_resizePercent, then m_maxSize.x, then
		// m_maxSize.y. The -1 defaults switch each rule off. For example, width 200 with
		// m_maxSize.x 100 gives mult 0.5.
		if( showAtTrueRes == false)
		{
			if( m_resizePercent > 0)
			{
				mult = m_resizePercent;
			}
			else if( m_maxSize.x > 0)
			{
				mult = m_maxSize.x / sprData.width;
			}
			else if( m_maxSize.y > 0)
			{
				mult = m_maxSize.y / sprData.height;
			}
		}
		
		// Flooring keeps the scale at whole units.
		m_original.x = Mathf.Floor( (float)sprData.width * m_playerHead.atlas.pixelSize * mult);
		m_original.y = Mathf.Floor( (float)sprData.height * m_playerHead.atlas.pixelSize * mult);
		m_playerHead.gameObject.transform.localScale = m_original;
		m_playerHead.MakePixelPerfect();
	}

	public void SetColor(Color color)
	{
		m_playerHead.color = color;
	}
}
