using System;

namespace Infragistics.Controls.Editors
{
	#region ClipboardOperation

	/// <summary>
	/// A clipboard operation performed by the <see cref="XamSyntaxEditor"/>.
	/// </summary>
	public enum ClipboardOperation
	{
		/// <summary>The selected text is copied to the clipboard.</summary>
		Copy,

		/// <summary>The selected text is copied to the clipboard and removed from the document.</summary>
		Cut,

		/// <summary>The text on the clipboard is inserted into the document.</summary>
		Paste,
	}

	#endregion //ClipboardOperation

	#region DocumentViewLinePartType

	/// <summary>
	/// The kind of a part of a <see cref="DocumentViewLine"/>.
	/// </summary>
	public enum DocumentViewLinePartType
	{
		/// <summary>A run of text.</summary>
		Text,

		/// <summary>A tab character.</summary>
		Tab,
	}

	#endregion //DocumentViewLinePartType

	#region EditorDocumentViewLayoutChangeType

	/// <summary>
	/// How a line changed during the last layout pass of a document view.
	/// </summary>
	public enum EditorDocumentViewLayoutChangeType
	{
		/// <summary>The line is new or was formatted again.</summary>
		NewOrReformatted,

		/// <summary>The line only moved.</summary>
		Translated,

		/// <summary>The line is no longer displayed.</summary>
		Deleted,
	}

	#endregion //EditorDocumentViewLayoutChangeType

	#region EditorDocumentViewMarginLocation

	/// <summary>
	/// The side of a document view on which a margin is displayed.
	/// </summary>
	public enum EditorDocumentViewMarginLocation
	{
		/// <summary>Left of the text area.</summary>
		Left,

		/// <summary>Above the text area.</summary>
		Top,

		/// <summary>Right of the text area.</summary>
		Right,

		/// <summary>Below the text area.</summary>
		Bottom,
	}

	#endregion //EditorDocumentViewMarginLocation

	#region EditorDocumentViewSplitOptions

	/// <summary>
	/// The ways in which the edit area of a <see cref="XamSyntaxEditor"/> may be split.
	/// </summary>
	public enum EditorDocumentViewSplitOptions
	{
		/// <summary>The edit area may be split vertically or horizontally.</summary>
		AllowVerticalAndHorizontalSplits,

		/// <summary>The edit area may only be split vertically.</summary>
		AllowVerticalSplitsOnly,

		/// <summary>The edit area may only be split horizontally.</summary>
		AllowHorizontalSplitsOnly,

		/// <summary>The edit area may not be split.</summary>
		SplittingNotAllowed,
	}

	#endregion //EditorDocumentViewSplitOptions

	#region EditorDocumentViewSplitStatus

	/// <summary>
	/// The split state of the edit area of a <see cref="XamSyntaxEditor"/>.
	/// </summary>
	public enum EditorDocumentViewSplitStatus
	{
		/// <summary>One view fills the edit area.</summary>
		NotSplit,

		/// <summary>Two views side by side.</summary>
		SplitVertically,

		/// <summary>Two views one above the other.</summary>
		SplitHorizontally,
	}

	#endregion //EditorDocumentViewSplitStatus

	#region EditorDocumentViewTextUpdateMode

	/// <summary>
	/// How typed characters update the text of the document.
	/// </summary>
	public enum EditorDocumentViewTextUpdateMode
	{
		/// <summary>Typed characters are inserted at the caret.</summary>
		Insert,

		/// <summary>Typed characters replace the character at the caret (overtype).</summary>
		Replace,
	}

	#endregion //EditorDocumentViewTextUpdateMode

	#region SelectionDragDropEffects

	/// <summary>
	/// The effects of dropping a dragged selection.
	/// </summary>
	[Flags]
	public enum SelectionDragDropEffects
	{
		/// <summary>The drop is not allowed.</summary>
		None = 0,

		/// <summary>The text is copied.</summary>
		Copy = 1,

		/// <summary>The text is moved.</summary>
		Move = 2,
	}

	#endregion //SelectionDragDropEffects
}
