// Stand-in for Soomla's VirtualCategory: a named list of good ids.
using System.Collections.Generic;

namespace Soomla.Store
{
	/// <summary>
	/// A named group of goods, by item id. The store here has no use for it, so nothing is kept.
	/// </summary>
	public class VirtualCategory
	{
		public VirtualCategory(string name, List<string> goodItemIds)
		{
		}
	}
}
