using System;
using System.Xml.Linq;

namespace ObjectPersistence
{
	/// <summary>
	/// An ad network and its share of the requests. &lt;Provider name="..." weight="50"/&gt;
	/// </summary>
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
