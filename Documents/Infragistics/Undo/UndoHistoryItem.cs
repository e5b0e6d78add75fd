namespace Infragistics.Undo
{
	/// <summary>
	/// An entry of the history of an <see cref="UndoManager"/>.
	/// </summary>
	public class UndoHistoryItem
	{
		#region Member Variables

		private UndoUnit _unit;

		#endregion //Member Variables

		#region Constructor

		internal UndoHistoryItem(UndoUnit unit)
		{
			_unit = unit;
		}

		#endregion //Constructor

		#region Unit

		/// <summary>
		/// Returns the unit of the entry.
		/// </summary>
		public UndoUnit Unit
		{
			get { return _unit; }
		}

		#endregion //Unit
	}
}
