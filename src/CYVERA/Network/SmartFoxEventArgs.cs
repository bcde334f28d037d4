using Sfs2X.Core;
using Sfs2X.Entities;
using System;

namespace CYVERA.Network {
	/// <summary>
	/// Raised when a smart fox event needs to be broadcast.
	/// </summary>
	public class SmartFoxEventArgs : EventArgs
	{
		public SmartFoxEventArgs(Sfs2X.Entities.Data.ISFSObject sfsObject) {
			Value = sfsObject;
		}

		/// <summary>
		/// Holds the given object by reference; only the constructor sets it.
		/// </summary>
		public Sfs2X.Entities.Data.ISFSObject Value { get; private set; }
	}

}
