/*
 * Reads one reward, in which type and amount are required and the other attributes are optional.
 * It can write itself back under any element name, which is how replay rounds and plain rewards
 * share this type.
 */
using System;
using System.Xml.Linq;

namespace ObjectPersistence
{
	public class TunableReward
	{
		public readonly int Value;
		public readonly DerbyReward.eType Type;
		public readonly int Amount;
		public readonly int Boost;
		public readonly PackData.PackType packType;
		public readonly string packName;

		public TunableReward( XElement element )
		{
			// When an optional attribute is missing, value becomes 0, boost -1, packType None and
			// packName empty.
			Value = ( element.Attribute( "value" ) == null ) ? 0 : Convert.ToInt32( element.Attribute( "value" ).Value );
			Type = (DerbyReward.eType)Enum.Parse( typeof( DerbyReward.eType ), element.Attribute( "type" ).Value );
			Amount = Convert.ToInt32( element.Attribute( "amount" ).Value );
			Boost = ( element.Attribute( "boost" ) == null ) ? -1 : Convert.ToInt32( element.Attribute( "boost" ).Value );
			// packType text goes through PackData.ParsePackLevel, not Enum.Parse.
			packType = ( element.Attribute( "packType" ) == null ) ? PackData.PackType.None : PackData.ParsePackLevel( element.Attribute( "packType" ).Value );
			packName = ( element.Attribute( "packName" ) == null ) ? string.Empty : element.Attribute( "packName" ).Value;
		}

		public XElement Serialize()
		{
			return Serialize( "Reward" );
		}

		/// <summary>
		/// Every attribute is written, defaults included. On a reread, packType's enum name is
		/// passed to ParsePackLevel.
		/// </summary>
		public XElement Serialize( string name )
		{
			return new XElement( name,
				new XAttribute( "value", Value ),
				new XAttribute( "type", Type.ToString() ),
				new XAttribute( "amount", Amount ),
				new XAttribute( "boost", Boost ),
				new XAttribute( "packType", packType.ToString() ),
				new XAttribute( "packName", packName ) );
		}
	}
}
