/*
 * FranchiseStore implements IFranchiseProvider with only an empty constructor.
 */
namespace ObjectPersistence {
	public class FranchiseStore : IFranchiseProvider {
		public FranchiseStore () {
			
		}
	}
}
