/*
 * Parses Reward and ReplayRound children into two TunableReward lists. Serialize writes the
 * rewards under the name Reward and the rounds as ReplayRound, so each reads back into its own
 * list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ObjectPersistence
{
	public class TunableDerbyMP
	{
		public readonly List<TunableReward> Rewards;
		public readonly List<TunableReward> ReplayRounds;

		public TunableDerbyMP( XElement element )
		{
			Rewards = element.Elements( "Reward" ).Select( rewardElement => new TunableReward( rewardElement ) ).ToList();
			ReplayRounds = element.Elements( "ReplayRound" ).Select( roundElement => new TunableReward( roundElement ) ).ToList();
		}

		public XElement Serialize()
		{
			return new XElement( "DerbyMultiplayer",
				Rewards.Select( reward => reward.Serialize() ),
				ReplayRounds.Select( round => round.Serialize( "ReplayRound" ) ) );
		}
	}
}
