/*
 * Groups tournament rewards by tier together with the date windows in which that set applies,
 * parsed from XML or an SFSObject.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using Sfs2X.Entities.Data;

namespace ObjectPersistence
{
	public class TournamentRewardList
	{
		public TournamentRewardList()
		{
		}
		
		public Dictionary<CYVERA.Network.TournamentPlayer.RewardTier, TournamentReward> Rewards { get; set; }
		
		public List<SaleData> Dates { get; set; }
		
		public bool IsDefault { get; set; }
		
		/// <summary>
		/// A window matches when its start is on or before the date and its end is after it. So a
		/// window ending exactly at the tournament date does not count, and a list with no dates is
		/// never active.
		/// </summary>
		public bool ActiveForDate(DateTime tourneyDate)
		{
			foreach (SaleData sd in Dates)
			{
				if (DateTime.Compare(sd.StartDate, tourneyDate) <= 0 && DateTime.Compare(sd.EndDate, tourneyDate) > 0)
					return true;
			}
			
			return false;
		}
		
		public TournamentReward GetRewardForTier(CYVERA.Network.TournamentPlayer.RewardTier tier)
		{
			// Returns null when no reward was parsed for that tier.
			return Rewards.ContainsKey(tier) ? Rewards[tier] : null;
		}
		
		public static TournamentRewardList ParseFromXML(XElement elem)
		{
			TournamentRewardList trl = new TournamentRewardList();
			// Any default attribute makes the list a default, whatever its value.
			trl.IsDefault = elem.Attribute(XName.Get("default")) == null ? false : true;
			trl.Dates = elem.Element(XName.Get("Dates")) == null ? new List<SaleData>() : SaleData.ParseSaleList(elem.Element(XName.Get("Dates")));
			trl.Rewards = new Dictionary<CYVERA.Network.TournamentPlayer.RewardTier, TournamentReward>();
			
			foreach (var e in elem.Elements("Reward"))
			{
				TournamentReward tr = TournamentReward.ParseFromXML(e);
				// When two rewards share a tier, the first one in the data is kept, here and in
				// the SFS path.
				if (!trl.Rewards.ContainsKey(tr.Tier))
					trl.Rewards.Add(tr.Tier, tr);
			}
			
			return trl;
		}
		
		public static TournamentRewardList ParseFromSFS(SFSObject sfsObject)
		{
			// With no rewards array, nothing is built and null is returned, while a missing dates
			// array only leaves Dates empty.
			if (sfsObject == null || sfsObject.GetSFSArray("rewards") == null)
				return null;
			
			TournamentRewardList trl = new TournamentRewardList();
			trl.IsDefault = false;
			trl.Dates = new List<SaleData>();
			
			if (sfsObject.GetSFSArray("dates") != null)
			{
				foreach (var e in sfsObject.GetSFSArray("dates"))
				{
					SaleData sd = SaleData.ParseFromSFSObject((SFSObject)e);
					// Entries the SaleData parser returns as null are skipped.
					if (sd != null)
						trl.Dates.Add(sd);
				}
			}
			
			trl.Rewards = new Dictionary<CYVERA.Network.TournamentPlayer.RewardTier, TournamentReward>();

			foreach (var e in sfsObject.GetSFSArray("rewards"))
			{
				TournamentReward tr = TournamentReward.ParseFromSFS((SFSObject)e);
				if (!trl.Rewards.ContainsKey(tr.Tier))
					trl.Rewards.Add(tr.Tier, tr);
			}
			
			return trl;
		}
	}
}
