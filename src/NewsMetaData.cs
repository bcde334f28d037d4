/*
 * Pairs a NewsEvent event type with a metadata string. ToString writes the pair as "Type,MetaData"
 * and the XElement constructor parses it back. Equality requires the same type and metadata.
 */
using System;
using System.Xml.Linq;
using System.Linq;

public class NewsMetaData
{
	public NewsEvent.eEventType Type = NewsEvent.eEventType.Other;
	public string MetaData = String.Empty;

	public NewsMetaData() {}

	public NewsMetaData(NewsEvent.eEventType type, string metaData)
	{
		this.Type = type;
		this.MetaData = metaData;
	}

	public NewsMetaData(XElement metaDataElement)
	{
		if(metaDataElement != null && !String.IsNullOrEmpty(metaDataElement.Value))
		{
			// The split stops at the first comma, so "Other,a,b" yields "Other" and "a,b", which
			// round-trips ToString. A value with no comma makes index 1 throw. An unknown type
			// name makes Enum.Parse throw. A null or empty element keeps the defaults.
			string[] typeAndData = metaDataElement.Value.Split(new char[] { ',' }, 2);
			Type = (NewsEvent.eEventType)Enum.Parse(typeof(NewsEvent.eEventType), typeAndData[0]);
			MetaData = typeAndData[1];
		}
	}

	public NewsMetaData(CYVERA.Network.PlayerMessage message)
	{
		Type = message.Type;
		MetaData = message.ToString();
	}
		
	public override string ToString()
	{
		return this.Type.ToString()+","+MetaData;
	}

	public override bool Equals(object obj)
	{
		if(obj == null)
			return false;

		NewsMetaData newsObj = obj as NewsMetaData;

		if(newsObj == null)
			return false;

		if(this.Type == newsObj.Type)
		{
			string[] thisMetaData = this.MetaData.Split(',');
			string[] otherMetaData = newsObj.MetaData.Split(',');

			if(thisMetaData.SequenceEqual(otherMetaData))
				return true;
		}

		return false;
	}

	/// <summary>
	/// A constant hash means any two instances that Equals treats as equal also hash alike.
	/// </summary>
	public override int GetHashCode()
	{
		return -1;
	}

	public bool Equals(NewsMetaData newsObj)
	{
		if(newsObj == null)
			return false;

		return (this.Type == newsObj.Type) && (this.MetaData == newsObj.MetaData);
	}

}
