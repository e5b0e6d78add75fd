/*
 * Tests PositionSorter.Sort, which reorders a list of ISupportPositioning items in place by their
 * Before and After keys and reports through its out flag whether every constraint held. Item
 * carries at most one key in each direction, and the Sort helper joins the keys in their new
 * order.
 */
using System.Collections.Generic;
using System.Linq;
using Infragistics;
using Xunit;

public class PositionSorterTests
{
	class Item : ISupportPositioning
	{
		public Item(string key, string before = null, string after = null)
		{
			this.Key = key;
			// A null key becomes an empty sequence, so the item has no constraint in that
			// direction.
			this.Before = before == null ? new string[0] : new string[] { before };
			this.After = after == null ? new string[0] : new string[] { after };
		}

		public string Key { get; private set; }
		public IEnumerable<string> Before { get; private set; }
		public IEnumerable<string> After { get; private set; }
	}

	static string Sort(List<ISupportPositioning> items, out bool valid)
	{
		// The list passed in is reordered in place; the result is read back from it.
		PositionSorter.Sort(items, out valid, null);
		return string.Concat(items.Select(i => i.Key));
	}

	[Fact]
	public void HonoursBeforeAndAfterKeepingOtherOrder()
	{
		bool valid;
		var items = new List<ISupportPositioning> { new Item("A"), new Item("B", before: "A"), new Item("C", after: "D"), new Item("D"), new Item("E") };

		// B moves in front of A, and C moves behind D. A, D and E keep their original relative
		// order, giving "BADCE".
		Assert.Equal("BADCE", Sort(items, out valid));
		Assert.True(valid);
	}

	[Fact]
	public void CycleIsReported()
	{
		bool valid;
		var items = new List<ISupportPositioning> { new Item("X", before: "Y"), new Item("Y", before: "X"), new Item("Z") };

		// X and Y each require being first, so no order can satisfy both. The test only checks
		// that all three keys survive, sorting them to "XYZ", and that valid is false.
		Assert.Equal("XYZ", string.Concat(Sort(items, out valid).OrderBy(c => c)));
		Assert.False(valid);
	}
}
