using System.Collections.Generic;
using System.Linq;

namespace Infragistics
{
	/// <summary>
	/// Orders <see cref="ISupportPositioning"/> items by their <see cref="ISupportPositioning.Before"/> and
	/// <see cref="ISupportPositioning.After"/> keys.
	/// </summary>
	public static class PositionSorter
	{
		#region Sort

		/// <summary>
		/// Sorts the items in place so that each comes before the items whose keys it lists in Before and after those
		/// it lists in After, keeping the existing order (or that of the fallback comparer) where nothing says otherwise.
		/// </summary>
		/// <param name="items">The items to sort</param>
		/// <param name="positionInfoValid">False if the constraints contradict each other; the order then honours them where it can</param>
		/// <param name="fallbackComparer">Orders the items that are not constrained, or null to keep their order</param>
		public static void Sort<T>(IList<T> items, out bool positionInfoValid, IComparer<T> fallbackComparer)
			where T : ISupportPositioning
		{
			List<T> pending = fallbackComparer != null ? items.OrderBy(item => item, fallbackComparer).ToList() : new List<T>(items);
			positionInfoValid = true;

			for (int i = 0; i < items.Count; i++)
			{
				// take the first pending item that no other pending item must precede
				int next = 0;

				while (next < pending.Count && HasPredecessor(pending, next))
					next++;

				if (next == pending.Count)
				{
					positionInfoValid = false;
					next = 0;
				}

				items[i] = pending[next];
				pending.RemoveAt(next);
			}
		}

		#endregion //Sort

		#region Private Methods

		private static bool HasPredecessor<T>(List<T> pending, int index)
			where T : ISupportPositioning
		{
			for (int i = 0; i < pending.Count; i++)
			{
				if (i != index && MustPrecede(pending[i], pending[index]))
					return true;
			}

			return false;
		}

		private static bool MustPrecede(ISupportPositioning first, ISupportPositioning second)
		{
			return (first.Key != null && second.After != null && second.After.Contains(first.Key))
				|| (second.Key != null && first.Before != null && first.Before.Contains(second.Key));
		}

		#endregion //Private Methods
	}
}
