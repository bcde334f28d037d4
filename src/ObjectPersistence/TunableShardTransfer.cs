/*
 * Reads a shard transfer's type and source and destination ids from XML attributes. A missing type
 * becomes Unknown; otherwise the value goes to ShardData.ParseType with Player as its second
 * argument. A missing id becomes -1, and a malformed id makes int.Parse throw.
 */
using UnityEngine;
using System.Xml.Linq;

namespace ObjectPersistence
{
	public class TunableShardTransfer
	{
		public ShardData.ShardType shardType;
		public int sourceId;
		public int destinationId;

		public TunableShardTransfer( XElement element )
		{
			shardType = (element.Attribute( "type" ) == null ) ? ShardData.ShardType.Unknown : ShardData.ParseType( element.Attribute( "type" ).Value, ShardData.ShardType.Player );
			sourceId = ( element.Attribute( "sourceId" ) == null ) ? -1 : int.Parse( element.Attribute( "sourceId" ).Value );
			destinationId = ( element.Attribute( "destinationId" ) == null ) ? -1 : int.Parse( element.Attribute( "destinationId" ).Value );
		}
	}
}
