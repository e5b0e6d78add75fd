using System.Collections.Generic;

namespace Infragistics
{
	/// <summary>
	/// Implemented by items that are ordered by <see cref="PositionSorter"/> relative to one another by key.
	/// </summary>
	public interface ISupportPositioning
	{
		/// <summary>
		/// Returns the keys of the items this item is placed after.
		/// </summary>
		IEnumerable<string> After { get; }

		/// <summary>
		/// Returns the keys of the items this item is placed before.
		/// </summary>
		IEnumerable<string> Before { get; }

		/// <summary>
		/// Returns the key by which other items refer to this item.
		/// </summary>
		string Key { get; }
	}
}
