// Stand-in for the SmartFox client: a logged-in user as the client sees it.
namespace Sfs2X.Entities
{
	public interface User
	{
		int Id { get; }
		string Name { get; }
		bool IsItMe { get; }
	}
}
