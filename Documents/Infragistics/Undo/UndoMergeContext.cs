namespace Infragistics.Undo
{
	/// <summary>
	/// Information passed to the unit that is asked to merge the unit being added after it.
	/// </summary>
	public class UndoMergeContext
	{
		#region Member Variables

		private UndoManager _undoManager;
		private UndoUnit _unitBeingAdded;

		#endregion //Member Variables

		#region Constructor

		internal UndoMergeContext(UndoManager undoManager, UndoUnit unitBeingAdded)
		{
			_undoManager = undoManager;
			_unitBeingAdded = unitBeingAdded;
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Returns the manager to which the unit is being added.
		/// </summary>
		public UndoManager UndoManager
		{
			get { return _undoManager; }
		}

		/// <summary>
		/// Returns the unit being added.
		/// </summary>
		public UndoUnit UnitBeingAdded
		{
			get { return _unitBeingAdded; }
		}

		#endregion //Properties
	}
}
