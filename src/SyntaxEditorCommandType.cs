using System;
using Infragistics;

namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// Indicates the type of command.
	/// </summary>
	public enum SyntaxEditorCommandType
	{
		/// <summary>
		/// Cut selected text or current line to the clipboard
		/// </summary>
		Cut,

		/// <summary>
		/// Copy selected text or current line to the clipboard
		/// </summary>
		Copy,

		/// <summary>
		/// Paste text from the clipboard into the current document
		/// </summary>
		Paste,

		/// <summary>
		/// Undo the last execute action
		/// </summary>
		Undo,

		/// <summary>
		/// Redo the last undo action
		/// </summary>
		Redo,

		/// <summary>
		/// Split the current edit area vertically
		/// </summary>
		SplitEditAreaVertically,

		/// <summary>
		/// Split the current edit area horizontally
		/// </summary>
		SplitEditAreaHorizontally,

		/// <summary>
		/// Remove the horizontal or vertical split from the current edit area
		/// </summary>
		RemoveSplitFromEditArea,

		/// <summary>
		/// Allow splitting the edit area vertically
		/// </summary>
		AllowEditAreaVerticalSplits,

		/// <summary>
		/// Allow splitting the edit area horizontally
		/// </summary>
		AllowEditAreaHorizontalSplits,

		/// <summary>
		/// Allow splitting the edit area vertically and horizontally
		/// </summary>
		AllowEditAreaVerticalAndHorizontalSplits,

		/// <summary>
		/// Do not allow splitting the edit area
		/// </summary>
		DoNotAllowEditAreaSplitting,

		/// <summary>
		/// Increase the indent of the selected text
		/// </summary>
		IncreaseIndent,

		/// <summary>
		/// Decrease the indent of the selected text
		/// </summary>
		DecreaseIndent,

		/// <summary>
		/// Convert the selected text to lowercase
		/// </summary>
		ConvertToLowercase,

		/// <summary>
		/// Convert the selected text to uppercase
		/// </summary>
		ConvertToUppercase,

		/// <summary>
		/// Delete the character under the insertion point
		/// </summary>
		DeleteCurrentCharacter,

		/// <summary>
		/// Delete the character before the insertion point
		/// </summary>
		DeletePreviousCharacter,

		/// <summary>
		/// Delete to the beginning of the current word
		/// </summary>
		DeleteToBeginningOfCurrentWord,

		/// <summary>
		/// Delete to the end of the current word
		/// </summary>
		DeleteToEndOfCurrentWord,

		/// <summary>
		/// Move insertion point down one line
		/// </summary>
		MoveDown,

		/// <summary>
		/// Move insertion point down one page
		/// </summary>
		MovePageDown,

		/// <summary>
		/// Move insertion point up one page
		/// </summary>
		MovePageUp,

		/// <summary>
		/// Move insertion point to the bottom of the current page
		/// </summary>
		MoveToBottomOfPage,

		/// <summary>
		/// Move insertion point one character to the right
		/// </summary>
		MoveToNextCharacter,

		/// <summary>
		/// Move insertion point to the end of the current word
		/// </summary>
		MoveToNextWord,

		/// <summary>
		/// Move insertion point one character to the left
		/// </summary>
		MoveToPreviousCharacter,

		/// <summary>
		/// Move insertion point to the beginning of the current word
		/// </summary>
		MoveToPreviousWord,

		/// <summary>
		/// Move the insertion point to the end of the text
		/// </summary>
		MoveToEndOfDocument,

		/// <summary>
		/// Move the insertion point to the end of the line
		/// </summary>
		MoveToEndOfLine,

		/// <summary>
		/// Move the insertion point to the first non-whitespace character on the line
		/// </summary>
		MoveToFirstNonWhitespaceOnLine,

		/// <summary>
		/// Move the insertion point to the beginning of the text
		/// </summary>
		MoveToStartOfDocument,

		/// <summary>
		/// Move the insertion point to the beginning of the line
		/// </summary>
		MoveToStartOfLine,

		/// <summary>
		/// Move insertion point to the top of the current page
		/// </summary>
		MoveToTopOfPage,

		/// <summary>
		/// Move insertion point up one line
		/// </summary>
		MoveUp,

		/// <summary>
		/// Select one line down
		/// </summary>
		SelectDown,

		/// <summary>
		/// Select the next character
		/// </summary>
		SelectNextCharacter,

		/// <summary>
		/// Select the next word
		/// </summary>
		SelectNextWord,

		/// <summary>
		/// Select one page down
		/// </summary>
		SelectPageDown,

		/// <summary>
		/// Select one page up
		/// </summary>
		SelectPageUp,

		/// <summary>
		/// Select the previous character
		/// </summary>
		SelectPreviousCharacter,

		/// <summary>
		/// Select the previous word
		/// </summary>
		SelectPreviousWord,

		/// <summary>
		/// Select to the bottom of the page
		/// </summary>
		SelectToBottomOfPage,

		/// <summary>
		/// Select to the end of the text
		/// </summary>
		SelectToEndOfDocument,

		/// <summary>
		/// Select to the end of line
		/// </summary>
		SelectToEndOfLine,

		/// <summary>
		/// Select to the first non-whitespace character
		/// </summary>
		SelectToFirstNonWhitespaceOnLine,

		/// <summary>
		/// Select to the beginning of text
		/// </summary>
		SelectToStartOfDocument,

		/// <summary>
		/// Select to the beginning of line
		/// </summary>
		SelectToStartOfLine,

		/// <summary>
		/// Select to the top of the page
		/// </summary>
		SelectToTopOfPage,

		/// <summary>
		/// Select one line up
		/// </summary>
		SelectUp,

		/// <summary>
		/// Toggles the showing of whitespace characters
		/// </summary>
		ToggleWhitespaceVisibility,

		/// <summary>
		/// Toggles the highlighting of the current line
		/// </summary>
		ToggleCurrentLineHighlightVisibility,

		/// <summary>
		/// Toggles the showing of the ruler margin
		/// </summary>
		ToggleRulerMarginVisibility,
	}
}
