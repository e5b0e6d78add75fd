using System;
using System.Windows;
using System.Windows.Controls;

namespace Infragistics.Windows.Ime
{
	/// <summary>
	/// Editor interface for IME editing functionality. Implemented on the element with the concrete IME editable
	/// experience (by default, LineAwareTextBox for line-based IME editing and a rich text box
	/// for character-based IME editing)
	/// </summary>
	internal interface IImeEditor
	{
		/// <summary>
		/// Gets the associated FrameworkElement for the IME editor
		/// </summary>
		/// <remarks>Used to determine font size, element visibility</remarks>
		FrameworkElement EditorElement { get; }

		/// <summary>
		/// Returns the message hook mode required by the editor
		/// </summary>
		ImeMessageHookMode ImeMessageHookMode { get; }

		/// <summary>
		/// Preferred location of the IME composition window.  Returned in screen coordinates.
		/// </summary>
		/// <remarks>
		/// Sometimes the IME composition window obscures the composition string.  The composition string does
		/// not wrap to the UpdateRegion, but the composition window does honor the bounding box.  This
		/// provides a mechanism to move the composition window to an apporpriate location so the user can see
		/// what's being composed.  Only relevant in certain horizontal text flow IMEs.  Implementations should
		/// return Rect.Empty if no preference is specified.
		/// </remarks>
		Rect PreferredCompositionWindowRect { get; }

		/// <summary>
		/// Gets the ImeEditorHelperState that describes internal editor state important to ImeEditorHelper.  Needed
		/// for when the editor has before or after content that is not representative of the actual text being edited
		/// </summary>
		ImeEditorHelperState ImeEditorHelperState { get; }

		/// <summary>
		/// Editor selection length
		/// </summary>
		int SelectionLength { get; }

		/// <summary>
		/// Editor selection start
		/// </summary>
		int SelectionStart { get; }

		/// <summary>
		/// Editor selection end
		/// </summary>
		int SelectionEnd { get; }

		/// <summary>
		/// Returns a debug value in ImeDebugLog if the IME debug log is enabled
		/// </summary>
		string DebugId { get; }

		/// <summary>
		/// Returns a screen area (rectangle) within which the IME composition/candidate windows must not overlap
		/// </summary>
		/// <param name="compositionStartOffset">Composition start offset in implementing editor's coordinate space</param>
		/// <param name="compositionEndOffset">Composition end offset in implementing editor's coordinate space</param>
		/// <remarks>
		/// Characters in the composition string will be in the rect given by UpdateRegion.  This rect only comes
		/// into use where Windows automatically obscures the composition window with the candidate window, e.g.,
		/// where the candidate list position overlaps the composition string.
		/// </remarks>
		Rect GetCandidateWindowExclusionRect(int compositionStartOffset, int compositionEndOffset);

        /// <summary>
		/// Set text editor selection
		/// </summary>
		/// <param name="start">Zero-based start offset for selection anchor</param>
		/// <param name="length">Length of selection</param>
		/// <returns>Clamped values that could be put in to selection if start/length is out of range</returns>
		/// <remarks>If start is past the end of the editor content, the selection will shift to an empty selection past the end</remarks>  
		Tuple<int, int> SetSelection(int start, int length);

	    /// <summary>
		/// Delete text in the editor
		/// </summary>
		/// <param name="start">Zero-based start offset for selection anchor</param>
		/// <param name="length">Length of selection</param>
		/// <remarks>If start is past the end of the editor content, the selection will shift to an empty selection past the end</remarks>
		void DeleteRange(int start, int length);

		/// <summary>
		/// Insert text into the editor
		/// </summary>
		/// <param name="offset">Zero-based offset where the cursor should be placed before insertion</param>
		/// <param name="text">Text to insert</param>
		/// <param name="advanceCaret">If false, no caret movement after the insert (extend the selection if they are positioned before or after).</param>
		/// <param name="adornmentStyle">Adornment for the inserted text</param>
		void InsertText(int offset, string text, bool advanceCaret, ImeClauseAdornmentStyle adornmentStyle);

		/// <summary>
		/// Ensures the editor's caret is visible to the user (e.g., if the editor is scrolled out of sight)
		/// </summary>
		void EnsureCaretIsVisible();

		/// <summary>
		/// Signals the editor to prepare for edit events associated with a composition string
		/// </summary>
		void OnCompositionStarting();

		/// <summary>
		/// Signals the editor is to clean up after composition events
		/// </summary>
		void OnCompositionEnding(bool compositionDiscarded);
	}

	/// <summary>
	/// Support the clauses within a composition string to IME-ize it differently.  Necessary to match syntax editor visuals.
	/// </summary>
	internal enum ImeClauseAdornmentStyle
	{
		/// <summary>
		/// None is the zero value, so default(ImeClauseAdornmentStyle) or an unset field of this
		/// type asks InsertText to add no adornment to the inserted text.
		/// </summary>
		None,
		/// <summary>
		/// The members carry no explicit values, so each takes its declaration position: None is 0,
		/// SolidLine is 1 and WavyLine is 4. Any code that casts these values to int or stores them
		/// depends on that order. Reordering members or inserting one in the middle renumbers every
		/// member that follows.
		/// </summary>
		SolidLine,
		/// <summary>
		/// Each member is one distinct adornment that InsertText can apply to a clause, so clauses
		/// in the same composition string can be drawn differently.
		/// </summary>
		SolidThickLine,
		DottedLine,
		/// <summary>
		/// WavyLine is the last member, so appending a new style after it leaves the numbers of the
		/// existing members unchanged.
		/// </summary>
		WavyLine,
	}
}
