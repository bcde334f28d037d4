/*
 * Pairs a market card with an end time and a purchased flag, and saves them as XML by adding two
 * attributes to the card's own element; parsing reads that same element back.
 */
using System;
using System.Xml.Linq;

namespace ObjectPersistence
{
    public class UserMarketCard
    {
        public MarketCard marketCard { get; set; }
        public DateTime endTime { get; set; }
        public bool purchased { get; set; }

        public TimeSpan TimeRemaining
        {
            get
            {
                TimeSpan remaining = endTime.Subtract(TimeUtil.Now());
                // Clamps to zero once endTime has passed, so callers never get a negative span.
                return remaining < TimeSpan.Zero ? TimeSpan.Zero : remaining;
            }
        }

        public XElement ToXml()
        {
            XElement elem = marketCard.ToXml();
            // ToBinary stores ticks plus Kind, which FromBinary restores in ParseFromXml.
            elem.SetAttributeValue("endTime", endTime.ToBinary().ToString());
            elem.SetAttributeValue("purchased", purchased.ToString());
            return elem;
        }

        public static UserMarketCard ParseFromXml(XElement elem)
        {
            UserMarketCard userCard = new UserMarketCard();
            userCard.marketCard = MarketCard.ParseFromXml(elem);
            // Throws if the endTime attribute is absent, because Attribute returns null.
            userCard.endTime = DateTime.FromBinary(long.Parse(elem.Attribute("endTime").Value));
            userCard.purchased = bool.Parse(elem.Attribute("purchased").Value);
            return userCard;
        }
    }
}
