// Stand-in for the SmartFox client: the user the server answers a login with.
namespace Sfs2X.Entities
{
	public class SFSUser : User
	{
		public SFSUser(int id, string name, bool isItMe = false) { Id = id; Name = name; IsItMe = isItMe; }
		public int Id { get; private set; }
		public string Name { get; private set; }
		public bool IsItMe { get; private set; }
		public override string ToString() { return "[User: " + Name + ", Id: " + Id + "]"; }
	}
}
