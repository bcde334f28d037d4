/*
 * Builds a coin-purchase popup with one row for each entry of two parallel static arrays of coin
 * amounts and SeltaLor costs, and handles buying coins with SeltaLor. Start instantiates each row
 * and calls PopupCoinObject.Setup, pointing the row's button at this popup so clicks arrive in
 * OnPurchaseClicked. That handler looks up the row's ID and asks for confirmation. BuyCoins then
 * checks the balance, updates and saves the active user and refreshes the balance labels, or
 * offers the SeltaLor store when the balance is short.
 */
using UnityEngine;

public class PopupCoinObject : MonoBehaviour
{
	public UILabel m_value;
	public UILabel m_cost;

	[SerializeField] private UIGrid m_iconGrid;
	[SerializeField] private GameObject m_icon;
	[SerializeField] private UIButtonMessage m_button;
	private int m_id;

	// scale applied to each icon prefab
	private readonly Vector3 STARTING_ICON_SCALE = new Vector3(0.6f, 0.6f, 1f);
	private readonly Vector3 ICON_SCALE_INCREMENT = new Vector3(0.2f, 0.2f, 0f);

	public int ID { get { return m_id; } }

	// public methods
	public void Setup(int id, int value, int cost, GameObject buttonTarget)
	{
		// Formatting with en-US and N0 gives grouped thousands whatever the device culture, so
		// 15000 becomes 15,000.
		System.Globalization.CultureInfo cult = new System.Globalization.CultureInfo("en-US");

		m_id = id;
		m_value.text = value.ToString("N0", cult);
		m_cost.text = cost.ToString();
		m_button.target = buttonTarget;
		
		// setup the stacks of coin icons
		Vector3 iconGridPosition = m_iconGrid.gameObject.transform.localPosition;
		Vector3 iconGridScale = STARTING_ICON_SCALE;

		// Each row gets twice its ID in icons, and the grid shifts left one cell width per pair;
		// ID 2 gives 4 icons, a 2-cell shift and a grid scale of 0.6 + 0.2 * 2 = 1.0.
		int iconCount = m_id * 2;
		for (int i = 0; i < iconCount; i++)
		{
			// add a new icon
			GameObject icon = NGUITools.AddChild(m_iconGrid.gameObject, m_icon);
			icon.name = "icon_" + (i + 1).ToString("D2");
			icon.transform.localScale = m_icon.transform.localScale;
			
			// X position offset
			if (i % 2 == 0)
				iconGridPosition.x -= m_iconGrid.cellWidth;
		}
		
		// row scale
		m_iconGrid.gameObject.transform.localScale = STARTING_ICON_SCALE + (ICON_SCALE_INCREMENT * m_id);
		
		// reposition to center
		m_iconGrid.gameObject.transform.localPosition = iconGridPosition;
		m_iconGrid.Reposition();
	}
}

public class PopupCoins : MonoBehaviour
{
	public UILabel m_currentCoins;
	public UILabel m_yourCoins;
	public UILabel m_currentSeltaLor;
	public UILabel m_yourSeltaLor;
	public GameObject m_coinPrefab;
	public UITable m_table;

	/// <summary>
	/// Index i in both arrays describes the same offer, and that index also serves as the row ID.
	/// </summary>
	private readonly static int[] m_coinValue = { 5000, 15000, 50000, 120000 };
	private readonly static int[] m_coinCost = { 10, 25, 75, 150 };

	// monobehavior overrides
	void Start()
	{
		for (int i = 0; i < m_coinValue.Length; i++)
		{
			GameObject row = NGUITools.AddChild(m_table.gameObject, m_coinPrefab);
			row.name = "coinObj_" + i.ToString("D2");
			
			PopupCoinObject coins = row.GetComponent<PopupCoinObject>();
			coins.Setup(i, m_coinValue[i], m_coinCost[i], gameObject);
		}
		
		m_table.Reposition();
	}

	void OnEnable()
	{
		// Balances are re-read each time the popup is enabled.
		m_currentCoins.text = DatabaseManager.ActiveUser.Coins.ToString();
		m_currentSeltaLor.text = DatabaseManager.ActiveUser.SeltaLor.ToString();
		RepositionText();
	}

	// private methods
	void RepositionText()
	{
		Vector2 lablSize = NGUIText.CalculatePrintedSize(m_currentCoins.text);
		float pixWidth = lablSize.x * m_currentCoins.transform.localScale.x;
		Vector3 localPos = m_yourCoins.transform.localPosition;
		// Each trailing label sits 5 units right of the end of its balance text, measured as
		// printed width times label scale.
		localPos.x = (m_currentCoins.transform.localPosition.x) + pixWidth + 5;
		m_yourCoins.transform.localPosition = localPos;

		lablSize = NGUIText.CalculatePrintedSize(m_currentSeltaLor.text);
		pixWidth = lablSize.x * m_currentSeltaLor.transform.localScale.x;
		localPos = m_yourSeltaLor.transform.localPosition;
		localPos.x = (m_currentSeltaLor.transform.localPosition.x) + pixWidth + 5;
		m_yourSeltaLor.transform.localPosition = localPos;
	}

	// button handlers
	private void OnPurchaseClicked(GameObject go)
	{
		// The clicked button is a direct child of the row, so its parent carries the row's ID.
		PopupCoinObject coinObject = go.transform.parent.gameObject.GetComponent<PopupCoinObject>();
		ModalPopup popup =
			PopupFactory.CreateModalPopup(string.Format("Purchase {0} coins for {1} SeltaLor?", m_coinValue[coinObject.ID], m_coinCost[coinObject.ID]), "Purchase Coins", new Vector2(200, 200), PopupButtons.YesNo);
		popup.GetResult(
		(result) =>
		{
			if (result == PopupResult.Yes)
			{
				BuyCoins(m_coinValue[coinObject.ID], m_coinCost[coinObject.ID]);
			}
			popup.Close();
		});
	}

	private void BuyCoins(int coins, int cost)
	{
		// The purchase goes through only when the balance covers the cost; coins are added,
		// SeltaLor is deducted and the user list is saved before the labels refresh.
		if (DatabaseManager.ActiveUser.SeltaLor >= cost)
		{
			DatabaseManager.ActiveUser.Coins += coins;
			DatabaseManager.ActiveUser.IncrementSeltaLor(-cost);
			DatabaseManager.UserDb.SaveList();

			m_currentCoins.text = DatabaseManager.ActiveUser.Coins.ToString();
			m_currentSeltaLor.text = DatabaseManager.ActiveUser.SeltaLor.ToString();
			RepositionText();

			AudioController.Play("UI_CashRegister");
		}
		else
		{
			AudioController.Play("UI_Error");
			ModalPopup popup = PopupFactory.CreateModalPopup("Not enough SeltaLor to purchase coins! Would you like to visit the MLBuck store?", "Not Enough SeltaLor", new Vector2(200, 200), PopupButtons.YesNo);
			popup.GetResult(
			(result) =>
			{
				if (result == PopupResult.Yes)
				{
					// Choosing Yes hides the persistent draggable-content screen and stores
					// SeltaLor under GoToPopup in PlayerPrefs.
					ScreenManager.HideScreenPersistent("PopupDraggableContent");
					PlayerPrefs.SetString("GoToPopup", "SeltaLor");
					PopupDraggableContent content =
							ScreenManager.GetLoadedScreen("PopupDraggableContent") as PopupDraggableContent;
					content.OnPopupClosedCallback = null;
				}
				popup.Close();
			});
		}
	}

	/// <summary>
	/// This is intended to be used by the hamburger store to show the lowest amount of coins you
	/// can buy.
	/// </summary>
	/// <returns>The lowest coin cost.</returns>
	public static int GetLowestCoinCost()
	{
		// Relies on the first cost being the smallest, which holds because the array is in
		// ascending order.
		return m_coinCost[0];
	}
}
