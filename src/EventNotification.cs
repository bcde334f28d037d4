using System;
using System.Xml.Linq;

[Serializable()]
public class EventNotification {
	public int id;
	public DateTime fireDate;
	public string alertAction;
	public string alertBody;
	
	public EventNotification () {
		
	}

	
	/// <summary>
	/// Parses an element and returns a new EventNotification created from that element
	/// </summary>
	/// <returns>The notification.</returns>
	/// <param name="elem">Elem.</param>
	public static EventNotification FromXML( XElement elem )
	{
		// Absent attributes default to 0, DateTime.MinValue or empty; a malformed id or fireDate
		// throws FormatException.
		return new EventNotification{
			id = (elem.Attribute( "id" ) == null ? 0 : int.Parse(elem.Attribute("id").Value)),
			fireDate = elem.Attribute( "fireDate" ) == null ? DateTime.MinValue : DateTime.Parse(elem.Attribute("fireDate").Value),
			alertAction = elem.Attribute( "alertAction" ) == null ? string.Empty : elem.Attribute("alertAction").Value,
			alertBody = elem.Attribute( "alertBody" ) == null ? string.Empty : elem.Attribute("alertBody").Value
		};
	}
	
	/// <summary>
	/// converts this notification into an xml element
	/// </summary>
	/// <returns>The xml.</returns>
	public XElement ToXml()
	{
		XElement elem = new XElement("Notification");
		elem.Add( new XAttribute( "id", id ) );
		// XAttribute stores the DateTime in XmlConvert round-trip form, which FromXML parses back.
		elem.Add( new XAttribute( "fireDate", fireDate ) );
		// alertAction and alertBody must be non-null here; XAttribute rejects a null value.
		elem.Add( new XAttribute( "alertAction", alertAction ) );
		elem.Add( new XAttribute( "alertBody", alertBody ) );
		return elem;
	}

	/// <summary>
	/// Determines whether this instance is valid or not
	/// </summary>
	/// <returns><c>true</c> if this instance is valid; otherwise, <c>false</c>.</returns>
	public bool IsValid()
	{
		// True only while fireDate lies strictly after the local current time.
		return DateTime.Compare( fireDate, DateTime.Now ) > 0;
	}

	/// <summary>
	/// Determines if the given notification matches the current notification
	/// </summary>
	/// <returns><c>true</c> if the notifications match, <c>false</c> otherwise.</returns>
	/// <param name="notification">Notification.</param>
	public bool Matches( EventNotification notification )
	{
		// The id is ignored, so copies with different ids still match.
		return notification.fireDate == this.fireDate
		&& notification.alertAction == this.alertAction
		&& notification.alertBody == this.alertBody;
	}

	public override string ToString ()
	{
		return string.Format ("[EventNotification id: {0}, firedate: {1}, alertAction: {2}, aletBody: {3}]", id, fireDate, alertAction, alertBody);
	}
	
}
