/*
 * A news item with text, a display time, a sort time and metadata, written to and read from XML
 * one item or a whole list at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

public class NewsEvent
{
	public enum eEventType
	{
		Other,
		Ad,
		NewRecord,
		Leaderboard_Overtaken,
		MPGameCreated,
		MPRoundComplete,
		MPGameComplete,
		MPMessageRecieved,
		MPBumpedBelowCutline,
		MPBelowCutlineLastMinutes
	}

	public string m_text;
	public DateTime m_displayTime;
	public NewsMetaData m_metaData;
	public DateTime? m_sortTime;

	public NewsEvent(string text, DateTime displayTime, NewsMetaData metaData, DateTime? sortTime)
	{
		m_text = text;
		m_displayTime = displayTime;
		m_metaData = metaData ?? new NewsMetaData();
		// Without a sort time the item sorts by its display time, so ToXElement always has a sort
		// time to write.
		m_sortTime = sortTime ?? displayTime;
	}

	public XElement ToXElement()
	{
		// Times are stored as DateTime.ToBinary numbers, which keep the date's kind; FromXElement
		// reads them back with DateTime.FromBinary.
		return new XElement("NewsEvent",
			new XAttribute("displayTime", m_displayTime.ToBinary()),
			new XAttribute("sortTime", m_sortTime.Value.ToBinary()),
			new XElement("Text", m_text),
			new XElement("MetaData", m_metaData.ToString()));
	}

	public static NewsEvent FromXElement(XElement element)
	{
		// A missing Text element, MetaData element or either time attribute makes this throw.
		return new NewsEvent(element.Element("Text").Value,
			DateTime.FromBinary(Convert.ToInt64(element.Attribute("displayTime").Value)),
			new NewsMetaData(element.Element("MetaData")),
			DateTime.FromBinary(Convert.ToInt64(element.Attribute("sortTime").Value)));
	}

	public static XElement ListToXElement(List<NewsEvent> newsEvents)
	{
		return new XElement("NewsEvents", newsEvents.Select(newsEvent => newsEvent.ToXElement()));
	}

	public static List<NewsEvent> ListFromXElement(XElement element)
	{
		// A missing list element reads as an empty list.
		return element == null ? new List<NewsEvent>() : element.Elements("NewsEvent").Select(FromXElement).ToList();
	}
}
