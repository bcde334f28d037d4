/*
 * Franchise implements IFranchise with no members beyond an empty constructor.
 */
namespace ObjectPersistence {
	public class Franchise : IFranchise {
		public Franchise () {
			
		}
	}
}
