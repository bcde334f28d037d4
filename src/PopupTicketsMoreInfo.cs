/*
 * Fills the upgrade detail panel for one item: it swaps in a fresh copy of the given icon, then
 * sets the description, a two-part name and a local-currency price.
 */
using UnityEngine;

public class PopupTicketsMoreInfo : MonoBehaviour
{
	public Vector3			m_ticketIconLocation;
	public UILabel[]		m_nameLabel;
	public UILabel			m_descriptionLabel;
	public MenuButtonType	m_costButton;

	ObjectPersistence.TicketMultiplierItem	m_ticketItem;
	GameObject				m_ticketIcon;

	public ObjectPersistence.TicketMultiplierItem TicketItem { get { return m_ticketItem; } }

	public void Setup( ObjectPersistence.TicketMultiplierItem item, GameObject ticketIcon )
	{
		// Destroying the previous copy keeps a single icon as the panel is reused.
		if( m_ticketIcon != null )
		{
			Destroy( m_ticketIcon );
		}

		m_ticketItem = item;

		m_ticketIcon = NGUITools.AddChild( gameObject, ticketIcon );
		m_ticketIcon.transform.localPosition = m_ticketIconLocation;
		m_descriptionLabel.text = item.Description;

		// The name needs at least two space-separated words; for example, "Ticket Doubler" fills
		// the labels with "Ticket" and "Doubler".
		string[] nameParts = item.Name.Split(' ');
		m_nameLabel[0].text = nameParts[0];
		m_nameLabel[1].text = nameParts[1];

		m_costButton.SetLabel( string.Format( "{0:C}", item.RealDollarCost ) );
	}
}
