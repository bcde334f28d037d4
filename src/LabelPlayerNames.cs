/*
 * Sets the child label to the player name whose id is the first digit run in this object's name,
 * for example "Player12" giving 12.
 */
using System.Text.RegularExpressions;
using UnityEngine;

public class LabelPlayerNames : MonoBehaviour
{
	int m_id;
	PlayerDB m_playerDB;

	void Start ()
    { 
        m_playerDB = DatabaseManager.PlayerDb;

        Match match = Regex.Match(gameObject.GetComponent<LabelPlayerNames>().ToString(), @"\d+");
        m_id = int.Parse(match.Value);

        gameObject.GetComponentInChildren<UILabel>().text = m_playerDB.GetPlayerName(m_id);
	}   
}
