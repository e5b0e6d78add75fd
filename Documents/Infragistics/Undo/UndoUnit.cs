namespace Infragistics.Undo
{
	/// <summary>
	/// Base class for an action that can be undone and redone through an <see cref="UndoManager"/>.
	/// </summary>
	public abstract class UndoUnit
	{
		#region Properties

		/// <summary>
		/// Returns the object affected by the unit.
		/// </summary>
		public abstract object Target { get; }

		#endregion //Properties

		#region Methods

		#region Execute

		/// <summary>
		/// Performs the undo or redo of the unit. Units that should be redone (or undone) afterwards are added to
		/// <see cref="UndoExecuteContext.UndoManager"/> while this runs.
		/// </summary>
		/// <param name="executeInfo">Information about the operation</param>
		/// <returns>True if the unit did something</returns>
		protected abstract bool Execute(UndoExecuteContext executeInfo);

		internal bool ExecuteInternal(UndoExecuteContext executeInfo)
		{
			return this.Execute(executeInfo);
		}

		#endregion //Execute

		#region GetDescription

		/// <summary>
		/// Returns a description of the unit.
		/// </summary>
		/// <param name="itemType">Whether the unit sits in the undo or the redo history</param>
		/// <param name="detailed">True for a detailed description</param>
		public abstract string GetDescription(UndoHistoryItemType itemType, bool detailed);

		#endregion //GetDescription

		#region Merge

		/// <summary>
		/// Asked when <see cref="UndoMergeContext.UnitBeingAdded"/> is added just after this unit; returns
		/// <see cref="UndoMergeAction.Merged"/> if this unit absorbed it, in which case it is not added.
		/// </summary>
		/// <param name="mergeInfo">Information about the unit being added</param>
		protected virtual UndoMergeAction Merge(UndoMergeContext mergeInfo)
		{
			return UndoMergeAction.NotMerged;
		}

		internal UndoMergeAction MergeInternal(UndoMergeContext mergeInfo)
		{
			return this.Merge(mergeInfo);
		}

		#endregion //Merge

		#endregion //Methods
	}
}
