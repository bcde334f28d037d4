/*
 * Reads an ad provider's name and integer weight from two required attributes.
 */
using System;
using System.Xml.Linq;

namespace ObjectPersistence
{
	public class TunableAdProvider
	{
		public readonly string Name;
		public readonly int Weight;

		public TunableAdProvider( XElement element )
		{
			Name = element.Attribute( "name" ).Value;
			Weight = Convert.ToInt32( element.Attribute( "weight" ).Value );
		}
	}
}
