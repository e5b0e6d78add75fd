namespace Infragistics.Undo
{
	/// <summary>
	/// Information passed to <see cref="UndoUnit"/> when it is undone or redone.
	/// </summary>
	public class UndoExecuteContext
	{
		#region Member Variables

		private UndoManager _undoManager;
		private UndoHistoryItemType _executeItemType;

		#endregion //Member Variables

		#region Constructor

		internal UndoExecuteContext(UndoManager undoManager, UndoHistoryItemType executeItemType)
		{
			_undoManager = undoManager;
			_executeItemType = executeItemType;
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Returns whether the unit is being undone or redone.
		/// </summary>
		public UndoHistoryItemType ExecuteItemType
		{
			get { return _executeItemType; }
		}

		/// <summary>
		/// Returns the manager performing the operation; units added to it are recorded for the opposite operation.
		/// </summary>
		public UndoManager UndoManager
		{
			get { return _undoManager; }
		}

		#endregion //Properties
	}
}
