/*
 * Declares an empty interface; implementing it adds no requirements.
 */
namespace ObjectPersistence
{
    public interface IUserProvider
    {
    }
}
