namespace ObjectPersistence
{
    /// <summary>
    /// Encapsulation to a shard data type with rarity types;
    /// also contains their odds.
    /// </summary>
    public class PackOdds
    {
        public ShardData.ShardType shardType;
        public ShardData.RarityType rarityType;
        /// <summary>
        /// Stays 0 unless assigned, and no range or limit is enforced here.
        /// </summary>
        public float odds;

        public PackOdds()
        {
        }
    }
}
