using UnityEngine;
using System.Xml.Linq;

public class TermsAndConditionsData
{
	public string Text { get; set; }
	public string Copyright { get; set; }
}

// Loads the Terms and Conditions text
public class TermsAndConditionsDB : MonoBehaviour {
	
	// serialized record data
	public TextAsset termsXml;

	// Terms and Conditions record data
	public TermsAndConditionsData m_termsData;
	private bool m_termsLoaded = false;
	
	
	void Start () 
	{
		LoadTermsData();
	}
	public void Init()
	{
		LoadTermsData();
	}
	// Load the Terms and Conditions data
	void LoadTermsData()
	{
		// Start and Init both call this; the flag makes later calls return at once.
		if( !m_termsLoaded )
		{
			// flag that the terms are loaded so we only do this once
			m_termsLoaded =  true;

			XDocument doc = XDocument.Parse(termsXml.text);
			// Missing elements make Element return null and the next access throw.
			XElement questionSetNode = doc.Element("CYVERA").Element("TermsAndConditions");

			m_termsData = new TermsAndConditionsData();
			m_termsData.Text = questionSetNode.Element("Text").Value;
			m_termsData.Copyright = questionSetNode.Element("Copyright").Value;
		}
	}


}
