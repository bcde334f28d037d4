/*
 * Shows one opponent's name, win and loss counts and bars; setting Wins or Loses updates its label
 * at once, while UpdateBars must be called afterwards to refresh both bars.
 */
using UnityEngine;

public class OpponentComponent : MonoBehaviour
{
	public GameObject m_placeholderImage;
	public UITexture m_playerImage;
	public UILabel m_name;
	public UILabel m_winsLabel;
	public UILabel m_losesLabel;
	public UILabel m_locationLabel;
	
	public FillableBar m_winsBar;
	public FillableBar m_lossesBar;

	private string m_facebookID = string.Empty;
	public string FacebookID
	{
		get { return m_facebookID; }
		set { m_facebookID = value;}
	}


	public string Name
	{
		get { return m_name.text; }
		set { m_name.text = value; }
	}

	private int m_wins;
	public int Wins 
	{
		get { return m_wins; }
		set 
		{ 
			m_wins = value;
			m_winsLabel.text = value.ToString();
		}
	}

	private int m_losses;
	public int Loses
	{
		get { return m_losses; }
		set
		{
			m_losses = value;
			m_losesLabel.text = value.ToString();
		}
	}
	
	public void UpdateBars()
	{
		int totalGames = Wins + Loses;
		// A zero or negative count sets its bar to empty; otherwise it fills by count over total
		// games, so 3 wins and 1 loss fill 3 of 4 and 1 of 4.
		if (Wins <= 0)
			m_winsBar.SetFillByPercent(0);
		else
			m_winsBar.SetFillByValue(Wins, totalGames);
		
		if (Loses <= 0)
			m_lossesBar.SetFillByPercent(0);
		else
			m_lossesBar.SetFillByValue(Loses, totalGames);
	}

	private void Awake()
	{
		// The real image starts hidden behind the placeholder.
		m_playerImage.gameObject.SetActive(false);
		m_placeholderImage.SetActive(true);
	}
}
