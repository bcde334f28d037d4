/*
 * Mutable record for an objective group returned by the arcade objective lookups: display text,
 * requirements, progress, reward and skip price.
 */
using System.Collections.Generic;

namespace ObjectPersistence
{
	public class ObjectiveDataGroup
	{
		public ObjectiveDataGroup()
		{
			// Starts RequirementValues as an empty list, so readers need no null check unless a
			// caller assigns null.
			RequirementValues = new List<string>();
		}

		public string ID							{ get; set; }
		public string Title							{ get; set; }
		public string DisplayDescription			{ get; set; }
		public string SpriteName					{ get; set; }
		public int Stadium							{ get; set; }
		public int Difficulty						{ get; set; }
		public int Sequence							{ get; set; }
		public List<string> RequirementValues		{ get; set; }
		public int CurrentRequirementValue			{ get; set; }
		public float CurrentStep					{ get; set; }
		public int Reward							{ get; set; }
		public Currency.Type RewardType				{ get; set; }
		public int SkipCost							{ get; set; }
		public Currency.Type SkipCostType			{ get; set; }
		public int ResetAfterGame					{ get; set; }

		public void ResetProgress()
		{
			// Clears only CurrentStep; CurrentRequirementValue and the other fields keep their
			// values.
			CurrentStep = 0f;
		}
	}
}
