/*
 * Reads four required integer onboarding attributes and a list of EndReward children, each parsed
 * as a User.ConsumableOwned. Serialize writes them back under Onboarding with the same names, so a
 * written element reads back with equal values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ObjectPersistence
{
	public class TunableOnboarding
	{
		public readonly int ConsumableActive;
		public readonly int ConsumablePassive;
		public readonly int FirstTimeReward;
		public readonly int FormerPlayerReward;
		public readonly List<User.ConsumableOwned> EndRewards;

		public TunableOnboarding( XElement element )
		{
			ConsumableActive = Convert.ToInt32( element.Attribute( "consumableActive" ).Value );
			ConsumablePassive = Convert.ToInt32( element.Attribute( "consumablePassive" ).Value );
			FirstTimeReward = Convert.ToInt32( element.Attribute( "firstTimeReward" ).Value );
			FormerPlayerReward = Convert.ToInt32( element.Attribute( "formerPlayerReward" ).Value );
			// An EndReward without a count attribute reads as a count of 1; Serialize always
			// writes the count explicitly, so that default is not needed on a reread.
			EndRewards = element.Elements( "EndReward" ).Select( rewardElement => new User.ConsumableOwned( rewardElement ) ).ToList();
		}

		public XElement Serialize()
		{
			return new XElement( "Onboarding",
				new XAttribute( "consumableActive", ConsumableActive ),
				new XAttribute( "consumablePassive", ConsumablePassive ),
				new XAttribute( "firstTimeReward", FirstTimeReward ),
				new XAttribute( "formerPlayerReward", FormerPlayerReward ),
				EndRewards.Select( reward => new XElement( "EndReward", new XAttribute( "id", reward.Id ), new XAttribute( "count", reward.Count ) ) ) );
		}
	}
}
