/*
 * Describes the pack granted for one tournament reward tier, built either from an XML Reward
 * element or from an SFSObject; both paths map a 1-based tier number onto the tier enum.
 */
using System;
using System.Xml.Linq;
using Sfs2X.Entities.Data;

namespace ObjectPersistence
{
	public class TournamentReward
	{
		public TournamentReward()
		{
		}
		
		public PackData.PackType PackType { get; set; }
		
		public string PackName { get; set; }
		
		public int Count { get; set; }
		
		public CYVERA.Network.TournamentPlayer.RewardTier Tier { get; set; }
		
		public static TournamentReward ParseFromXML(XElement elem)
		{
			TournamentReward tr = new TournamentReward();
			// A missing packType leaves enum value 0.
			tr.PackType = (PackData.PackType)(elem.Attribute(XName.Get("packType")) == null ? 0 : PackData.ParsePackLevel(elem.Attribute(XName.Get("packType")).Value));
			tr.PackName = elem.Attribute(XName.Get("name")) == null ? string.Empty : elem.Attribute(XName.Get("name")).Value;
			tr.Count = elem.Attribute(XName.Get("count")) == null ? 0 : int.Parse(elem.Attribute(XName.Get("count")).Value);
			// Tiers are 1-based in the data and stored one lower, so tier 1 becomes enum value 0.
			// A missing tier becomes 9, which is enum value 8. Values here are not range-checked,
			// unlike the SFS path.
			int t = elem.Attribute(XName.Get("tier")) == null ? 9 : int.Parse(elem.Attribute(XName.Get("tier")).Value);
			tr.Tier = (CYVERA.Network.TournamentPlayer.RewardTier)(t - 1);
			
			
			return tr;
		}
		
		public static TournamentReward ParseFromSFS(SFSObject sfsObject)
		{
			TournamentReward tr = new TournamentReward();
			tr.PackType = (PackData.PackType)(string.IsNullOrEmpty(sfsObject.GetUtfString("packType")) ? 0 : PackData.ParsePackLevel(sfsObject.GetUtfString("packType")));
			tr.PackName = sfsObject.GetUtfString("packName");
			tr.Count = sfsObject.GetInt("count");
			int t = sfsObject.GetInt("tier");
			
			// Any tier outside 1 to 8 falls back to 9, giving enum value 8, the same as a missing
			// XML tier.
			if (t <= 0 || t >= 9)
				t =  9;
			
			tr.Tier = (CYVERA.Network.TournamentPlayer.RewardTier)(t - 1);
			
			return tr;
		}

        public override string ToString()
        {
            return string.Format("[TournamentReward: PackType={0}, PackName={1}, Count={2}, Tier={3}]", PackType, PackName, Count, Tier);
        }
	}
}
