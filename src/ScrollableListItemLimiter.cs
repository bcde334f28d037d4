/*
 * Keeps only the children of a scrolling grid that are near the clipped view, plus a margin,
 * active. Start measures how many cells fit in the panel's clip range. Update rebuilds the item
 * list from six-digit child names whenever the child count changes. LateUpdate turns the grid's
 * offset from its start position into top and bottom indices and toggles items when those indices
 * change. AddItem and RemoveItem let callers keep the list in step between rebuilds.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScrollableListItemLimiter : MonoBehaviour 
{
	[SerializeField]
	private bool m_limitNumVisibileItems = false;

	/// <summary>
	/// How many extra items to show around the perimeter of the scrollable
	/// </summary>
	[SerializeField]
	private int m_numExtraItems = 6;
	
	/// <summary>
	/// Number of whole cells that fit the clip size; for example, a height of 300 with 50-high
	/// cells gives 6.
	/// </summary>
	private int m_numItemsThatFit;
	private Vector3 m_startPos;
	private Vector2 m_gridCellSize;
	private int m_topItemIndex;
	private int m_bottomItemIndex;
	private int m_itemCount;
	private bool m_checkAllVisibility = false;
	private bool m_horizontalList = false;
	private List<GameObject> m_items = new List<GameObject>();
	
	public bool IsActive
	{ get { return m_limitNumVisibileItems; } }
	
	// Use this for initialization
	private void Start ()
	{
		var scrollableList = gameObject.GetComponent<UIGrid>();
		var scrollableListPanel = gameObject.GetComponent<UIPanel>();
		
		m_horizontalList = (scrollableList.arrangement == UIGrid.Arrangement.Horizontal);
		Vector2 validRange = new Vector2( scrollableListPanel.clipRange.z, scrollableListPanel.clipRange.w );
		m_gridCellSize = new Vector2( scrollableList.cellWidth, scrollableList.cellHeight );
		
		if (m_horizontalList)
		{
			m_numItemsThatFit = Mathf.FloorToInt( validRange.x / m_gridCellSize.x );
		}
		else
		{
			m_numItemsThatFit = Mathf.FloorToInt( validRange.y / m_gridCellSize.y );
		}
		
		// Scrolling is measured as the grid's displacement from this starting position.
		m_startPos = gameObject.transform.localPosition;
	}
	
	private void OnEnable()
	{
		// A null entry empties the list; because m_itemCount is then 0, Update rebuilds the list
		// whenever there are children.
		if (m_itemCount > 0 && m_items.Contains(null))
		{
			m_itemCount = 0;
			m_items.Clear();
		}
	}
	
	private void Update()
	{
		if (gameObject.transform.childCount != m_itemCount)
		{
			m_items.Clear();
			for (int i = 0; i < gameObject.transform.childCount; i++)
			{
				// Children are looked up as "000000", "000001" and so on, so list order follows
				// the names rather than sibling order; children without such names are skipped and
				// reported below.
				Transform temp = gameObject.transform.Find(i.ToString("D6"));
				if (temp != null)
				{
					m_items.Add(temp.gameObject);
				}
			}
			
			if (gameObject.transform.childCount != m_items.Count)
			{
				Debug.LogError("Count mismatch in ScrollableListItemLimiter from " + gameObject.name);
			}
			
			m_itemCount = m_items.Count;
			m_checkAllVisibility = true;
			CalcTopAndBottomIndices(out m_topItemIndex, out m_bottomItemIndex);
		}
	}
	
	private void CalcTopAndBottomIndices(out int top, out int bot)
	{
		if (m_horizontalList)
		{
			// Horizontal scrolling moves the grid left, so the offset is negated. For example, an
			// offset of 125 with 50-wide cells gives top index 2; bot is top plus the fitted
			// count, clamped to the last child.
			top = Mathf.FloorToInt( ( ( gameObject.transform.localPosition.x - m_startPos.x ) * -1 ) / m_gridCellSize.x );
		}
		else
		{
			top = Mathf.FloorToInt( ( gameObject.transform.localPosition.y - m_startPos.y ) / m_gridCellSize.y );
		}
		bot = top + m_numItemsThatFit;
		if (bot > gameObject.transform.childCount - 1)
		{
			bot = gameObject.transform.childCount - 1;
		}
	}
	
	public void AddItem(int idx, GameObject go)
	{
		m_items.Insert( idx, go );
		m_itemCount++;
		m_checkAllVisibility = true;
	}
	
	public void RemoveItem(int idx)
	{
		if (m_items[idx].name != idx.ToString("D6"))
		{
			Debug.LogError( "Deleting from ScrollableListItemLimiter but names do not match" );
		}
		m_items.RemoveAt( idx );
		m_itemCount--;
		m_checkAllVisibility = true;
	}
	
	private void LateUpdate()
	{
		if (m_items.Count == 0)
		{
			return;
		}
		
		int newTopIdx;
		int newBotIdx;
		CalcTopAndBottomIndices(out newTopIdx, out newBotIdx);
		if (m_topItemIndex != newTopIdx || m_bottomItemIndex != newBotIdx || m_checkAllVisibility)
		{
			if (m_limitNumVisibileItems)
			{
				// The pass covers both the old and new ranges widened by the margin, so items
				// leaving view are turned off as well as items entering it being turned on.
				int loopStart = Mathf.Min(m_topItemIndex, newTopIdx) - m_numExtraItems;
				loopStart = (loopStart < 0) ? 0 : loopStart;
				int loopEnd = Mathf.Max(m_bottomItemIndex, newBotIdx) + m_numExtraItems;
				loopEnd = (loopEnd > gameObject.transform.childCount - 1) ? gameObject.transform.childCount - 1 : loopEnd;
				
				if (m_checkAllVisibility)
				{
					m_checkAllVisibility = false;
					loopStart = 0;
					loopEnd = gameObject.transform.childCount - 1;
				}
				
				for (int i = loopStart; i <= loopEnd; i++)
				{
					// With top 2, 6 fitting and 6 extra, indices below −4 and above 14 are hidden,
					// so items 0 to 14 stay active.
					if (i < newTopIdx - m_numExtraItems)
					{
						m_items[i].gameObject.SetActive(false);
					}
					else if (i > newBotIdx + m_numExtraItems)
					{
						m_items[i].gameObject.SetActive(false);
					}
					else
					{
						m_items[i].gameObject.SetActive(true);
					}
				}
			}
			
			// The indices are updated even when limiting is off.
			m_topItemIndex = newTopIdx;
			m_bottomItemIndex = newBotIdx;
		}
	}
	
	public int NumItemsToShow()
	{
		// Fitted cells plus the margin; for example, 6 + 6 = 12.
		return m_numItemsThatFit + m_numExtraItems;
	}
}
