/*
 * Holds one weighted pack choice with an optional date window, parsed from XML attributes or an
 * SFSObject, and reports whether that window includes the current time.
 */
using System;
using System.Xml.Linq;
using Sfs2X.Entities.Data;

namespace ObjectPersistence
{
	public class VictoryPackWeight
	{
		public VictoryPackWeight()
		{
		}
		
		public PackData.PackType packType;
		
		public string packName;
		
		/// <summary>
		/// Defaults to 0 when the XML has no weight attribute.
		/// </summary>
		public float weight;
		
		public DateTime StartDate { get; set; }
		
		public DateTime EndDate { get; set; }
		
		/// <summary>
		/// Both ends are inclusive. A pack with neither date spans DateTime.MinValue to
		/// DateTime.MaxValue and so is always active.
		/// </summary>
		public bool IsActive
		{
			get
			{
				return (StartDate.CompareTo(TimeUtil.Now()) <= 0 && EndDate.CompareTo(TimeUtil.Now()) >= 0);
			}
		}
		
		/// <summary>
		/// A missing attribute leaves that side of the window open, or gives 0 and empty values; a
		/// present but malformed value makes the parse throw.
		/// </summary>
		public static VictoryPackWeight ParseFromXML(XElement elem)
		{
			return new VictoryPackWeight()
			{
				packType = (PackData.PackType)(elem.Attribute(XName.Get("packType")) == null ? 0 : PackData.ParsePackLevel(elem.Attribute(XName.Get("packType")).Value)),
				packName = elem.Attribute(XName.Get("packName")) == null ? string.Empty : elem.Attribute(XName.Get("packName")).Value,
				weight = elem.Attribute(XName.Get("weight")) == null ? 0f : float.Parse(elem.Attribute(XName.Get("weight")).Value),
				StartDate = elem.Attribute(XName.Get("StartDate")) == null ? DateTime.MinValue : Convert.ToDateTime(elem.Attribute(XName.Get("StartDate")).Value),
				EndDate = elem.Attribute(XName.Get("EndDate")) == null ? DateTime.MaxValue : Convert.ToDateTime(elem.Attribute(XName.Get("EndDate")).Value)
			};
		}
		
		public static VictoryPackWeight ParseFromSFS(SFSObject sfsObject)
		{
			// A null object returns null, while the XML parser always builds an instance.
			if (sfsObject == null) 
				return null; 
			VictoryPackWeight vpw = new VictoryPackWeight();
			vpw.packType = (PackData.PackType)(string.IsNullOrEmpty(sfsObject.GetUtfString("packType")) ? 0 : PackData.ParsePackLevel(sfsObject.GetUtfString("packType")));
			vpw.packName = sfsObject.GetUtfString("packName");
			vpw.weight = sfsObject.GetFloat("weight");
			string startDate = sfsObject.GetUtfString("StartDate"); 
			string endDate = sfsObject.GetUtfString("EndDate");
			// Empty and missing date strings both leave that side of the window open.
			vpw.StartDate = string.IsNullOrEmpty(startDate) ? DateTime.MinValue : Convert.ToDateTime(startDate);
			vpw.EndDate = string.IsNullOrEmpty(endDate) ? DateTime.MaxValue : Convert.ToDateTime(endDate);
			
			return vpw;
		}
	}
}
