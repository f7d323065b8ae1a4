// Stand-in for Soomla's VirtualItemNotFoundException: thrown for an unknown item id.
using System;

namespace Soomla.Store
{
	/// <summary>
	/// Thrown when no registered item has the id asked for.
	/// </summary>
	public class VirtualItemNotFoundException : Exception
	{
		public VirtualItemNotFoundException(string lookupBy, string lookupVal)
			: base("Virtual item was not found when searching with " + lookupBy + "=" + lookupVal)
		{
		}
	}
}
