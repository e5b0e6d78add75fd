namespace Infragistics.Undo
{
	/// <summary>
	/// Information passed to the unit that is asked to merge the unit being added after it.
	/// </summary>
	public class UndoMergeContext
	{
		#region Member Variables

		private UndoUnit _unitBeingAdded;

		#endregion //Member Variables

		#region Constructor

		internal UndoMergeContext(UndoUnit unitBeingAdded)
		{
			_unitBeingAdded = unitBeingAdded;
		}

		#endregion //Constructor

		#region Properties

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
