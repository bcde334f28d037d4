/*
 * Declares an empty interface that asks nothing of its implementers.
 */
namespace ObjectPersistence {
	public interface IFranchise {
	}
}
