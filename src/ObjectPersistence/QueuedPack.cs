using ObjectPersistence;

namespace ObjectPersistence
{
    /// <summary>
    /// A pack queued to be awarded to the player, holding its pack data and the card pack itself.
    /// </summary>
    public class QueuedPack
    {
        public PackData PackData { get; set; }
        public ShardCardPack CardPack { get; set; }

        /// <summary>
        /// Both properties stay null until a caller assigns them after construction.
        /// </summary>
        public QueuedPack()
        {

        }
    }
}
