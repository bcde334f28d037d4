/*
 * Declares an empty interface; implementing it requires no members.
 */
namespace ObjectPersistence {
	public interface IEquipmentProvider {
	}
}
