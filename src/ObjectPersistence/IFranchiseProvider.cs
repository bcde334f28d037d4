/*
 * Declares a member-less interface; implementers need provide nothing.
 */
namespace ObjectPersistence {
	public interface IFranchiseProvider {
	}
}
