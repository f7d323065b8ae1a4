// Stand-in for Soomla's VirtualCategory: a named list of good ids.
using System.Collections.Generic;

namespace Soomla.Store
{
	/// <summary>
	/// A named group of goods, by item id.
	/// </summary>
	public class VirtualCategory
	{
		public string Name;
		public List<string> GoodItemIds;

		public VirtualCategory(string name, List<string> goodItemIds)
		{
			Name = name;
			GoodItemIds = goodItemIds;
		}
	}
}
