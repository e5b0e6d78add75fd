namespace Infragistics.Undo
{
	#region UndoHistoryItemType

	/// <summary>
	/// Identifies a history of an <see cref="UndoManager"/>.
	/// </summary>
	public enum UndoHistoryItemType
	{
		/// <summary>The undo history</summary>
		Undo,

		/// <summary>The redo history</summary>
		Redo,
	}

	#endregion //UndoHistoryItemType

	#region UndoMergeAction

	/// <summary>
	/// The result of <see cref="UndoUnit"/> Merge.
	/// </summary>
	public enum UndoMergeAction
	{
		/// <summary>The unit being added was not merged and is added to the history</summary>
		NotMerged,

		/// <summary>The unit being added was merged and is not added to the history</summary>
		Merged,
	}

	#endregion //UndoMergeAction
}
