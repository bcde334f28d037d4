/*
 * Settable in-app purchase fields: product id, text, numeric and display price, country and
 * availability.
 */
namespace ObjectPersistence
{
	public interface IIapItem
	{
		string ProductID { set; get; }
		string Name { set; get; }
		string Description { set; get; }
		float RealDollarCost { set; get; }
		string DisplayPrice { set; get; }
		string CountryCode { set; get; }
		bool IsAvailable { set; get; }
	}
}
