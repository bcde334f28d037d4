/*
 * Holds a daily objective's goal and pack type. The default constructor gives goal 50 and pack
 * Gold. The XML constructor throws if either attribute is missing or cannot be parsed.
 */
using UnityEngine;
using System;
using System.Xml.Linq;


namespace ObjectPersistence
{
	public class TunableDailyObjective
	{
		public PackData.PackType packType;
		public int goal;

		public TunableDailyObjective()
		{
			goal = 50;
			packType = PackData.PackType.Gold;
		}

		public TunableDailyObjective( XElement element )
		{
			goal = Convert.ToInt32( element.Attribute( "goal" ).Value );
			// Enum.Parse is case-sensitive here, so the attribute must match a PackType name
			// exactly.
			packType = (PackData.PackType)Enum.Parse( typeof( PackData.PackType ), element.Attribute( "packType" ).Value.ToString() );
		}
	}
}
