/*
 * Maps each SyntaxEditorCommandType to an action on the XamSyntaxEditor passed as the command
 * parameter. CanExecute gates every call: view-option commands need only an editor, while the
 * others also need a document and an active view, plus conditions such as a selection or an
 * editable document. Execute re-runs CanExecute, dispatches to the editor or to the active view's
 * selection manager, then notifies CommandSourceManager. CanExecuteChanged listeners hear both
 * WPF's requery and RaiseCanExecuteChanged.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Infragistics.Documents;

namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// A command that performs a <see cref="SyntaxEditorCommandType"/> action on the <see cref="XamSyntaxEditor"/> passed as its parameter.
	/// </summary>
	public class SyntaxEditorCommand : ICommand
	{
		#region Member Variables

		/// <summary>
		/// Handlers added through CanExecuteChanged, kept so that RaiseCanExecuteChanged can call
		/// this instance's listeners directly.
		/// </summary>
		private EventHandler _canExecuteChanged;

		#endregion //Member Variables

		#region Constructor

		/// <summary>
		/// Creates a new instance of the <see cref="SyntaxEditorCommand"/> class.
		/// </summary>
		/// <param name="commandType">The action the command performs.</param>
		public SyntaxEditorCommand(SyntaxEditorCommandType commandType)
		{
			this.CommandType = commandType;
			// Each instance is registered with CommandSourceManager at construction.
			CommandSourceManager.Register(this);
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Returns the action the command performs.
		/// </summary>
		public SyntaxEditorCommandType CommandType { get; private set; }

		#endregion //Properties

		#region ICommand Members

		#region CanExecuteChanged

		/// <summary>
		/// Raised when the result of <see cref="CanExecute"/> may have changed.
		/// </summary>
		public event EventHandler CanExecuteChanged
		{
			add
			{
				// Each handler goes into both lists, so it runs on WPF's global requery and on
				// RaiseCanExecuteChanged. Remove takes it out of both lists, keeping them in step.
				_canExecuteChanged += value;
				CommandManager.RequerySuggested += value;
			}
			remove
			{
				_canExecuteChanged -= value;
				CommandManager.RequerySuggested -= value;
			}
		}

		#endregion //CanExecuteChanged

		#region CanExecute

		/// <summary>
		/// Returns whether the command can be executed on the <see cref="XamSyntaxEditor"/> passed as the parameter.
		/// </summary>
		/// <param name="parameter">The <see cref="XamSyntaxEditor"/>.</param>
		public bool CanExecute(object parameter)
		{
			XamSyntaxEditor editor = parameter as XamSyntaxEditor;
			// A null parameter, or one that is not a XamSyntaxEditor, disables every command type.
			if (editor == null)
				return false;

			switch (this.CommandType)
			{
				// Split options and visibility toggles change only editor properties, so they are
				// enabled even before a document or view exists.
				case SyntaxEditorCommandType.AllowEditAreaVerticalSplits:
				case SyntaxEditorCommandType.AllowEditAreaHorizontalSplits:
				case SyntaxEditorCommandType.AllowEditAreaVerticalAndHorizontalSplits:
				case SyntaxEditorCommandType.DoNotAllowEditAreaSplitting:
				case SyntaxEditorCommandType.ToggleWhitespaceVisibility:
				case SyntaxEditorCommandType.ToggleCurrentLineHighlightVisibility:
				case SyntaxEditorCommandType.ToggleRulerMarginVisibility:
					return true;
			}

			TextDocument document = editor.Document;
			EditorDocumentView view = editor.ActiveDocumentView;
			if (document == null || view == null)
				return false;

			switch (this.CommandType)
			{
				case SyntaxEditorCommandType.Copy:
					// Copy needs a non-empty selection but works on a read-only document. Cut also
					// needs the document to be editable.
					return view.SelectionManager.SelectionLength > 0;
				case SyntaxEditorCommandType.Cut:
					return !document.IsReadOnly && view.SelectionManager.SelectionLength > 0;
				case SyntaxEditorCommandType.Undo:
					// Undo and Redo are off for a read-only document even when the undo manager
					// has history.
					return !document.IsReadOnly && document.UndoManager.CanUndo;
				case SyntaxEditorCommandType.Redo:
					return !document.IsReadOnly && document.UndoManager.CanRedo;
				case SyntaxEditorCommandType.Paste:
				case SyntaxEditorCommandType.IncreaseIndent:
				case SyntaxEditorCommandType.DecreaseIndent:
				case SyntaxEditorCommandType.ConvertToLowercase:
				case SyntaxEditorCommandType.ConvertToUppercase:
				case SyntaxEditorCommandType.DeleteCurrentCharacter:
				case SyntaxEditorCommandType.DeletePreviousCharacter:
				case SyntaxEditorCommandType.DeleteToBeginningOfCurrentWord:
				case SyntaxEditorCommandType.DeleteToEndOfCurrentWord:
					// Paste, indent, case and delete commands need only an editable document; they
					// are enabled even with an empty selection.
					return !document.IsReadOnly;
				case SyntaxEditorCommandType.SplitEditAreaVertically:
					// The argument true asks about a vertical split and false about a horizontal
					// one, matching the Execute cases below.
					return editor.CanSplit(true);
				case SyntaxEditorCommandType.SplitEditAreaHorizontally:
					return editor.CanSplit(false);
				case SyntaxEditorCommandType.RemoveSplitFromEditArea:
					// Removing a split is allowed in any split state other than NotSplit.
					return editor.SplitStatus != EditorDocumentViewSplitStatus.NotSplit;
			}

			// moves and selections
			return true;
		}

		#endregion //CanExecute

		#region Execute

		/// <summary>
		/// Performs the command on the <see cref="XamSyntaxEditor"/> passed as the parameter.
		/// </summary>
		/// <param name="parameter">The <see cref="XamSyntaxEditor"/>.</param>
		public void Execute(object parameter)
		{
			// Re-checking here turns a call that CanExecute would reject into a no-op, for example
			// Cut on a read-only document.
			if (!this.CanExecute(parameter))
				return;

			XamSyntaxEditor editor = (XamSyntaxEditor)parameter;
			EditorDocumentView view = editor.ActiveDocumentView;
			// sm is null only when the view is null. CanExecute allows a null view only for the
			// split-option and toggle commands, and none of those cases use sm.
			ViewSelectionManager sm = view != null ? view.SelectionManager : null;

			switch (this.CommandType)
			{
				case SyntaxEditorCommandType.Cut: sm.Cut(); break;
				case SyntaxEditorCommandType.Copy: sm.Copy(); break;
				case SyntaxEditorCommandType.Paste: sm.Paste(); break;
				// Undo and Redo go through the view's selection manager, while CanExecute reads
				// the document's undo manager.
				case SyntaxEditorCommandType.Undo: sm.Undo(); break;
				case SyntaxEditorCommandType.Redo: sm.Redo(); break;
				case SyntaxEditorCommandType.SplitEditAreaVertically: editor.SplitStatus = EditorDocumentViewSplitStatus.SplitVertically; break;
				case SyntaxEditorCommandType.SplitEditAreaHorizontally: editor.SplitStatus = EditorDocumentViewSplitStatus.SplitHorizontally; break;
				case SyntaxEditorCommandType.RemoveSplitFromEditArea: editor.SplitStatus = EditorDocumentViewSplitStatus.NotSplit; break;
				case SyntaxEditorCommandType.AllowEditAreaVerticalSplits: editor.SplitOptions = EditorDocumentViewSplitOptions.AllowVerticalSplitsOnly; break;
				case SyntaxEditorCommandType.AllowEditAreaHorizontalSplits: editor.SplitOptions = EditorDocumentViewSplitOptions.AllowHorizontalSplitsOnly; break;
				case SyntaxEditorCommandType.AllowEditAreaVerticalAndHorizontalSplits: editor.SplitOptions = EditorDocumentViewSplitOptions.AllowVerticalAndHorizontalSplits; break;
				case SyntaxEditorCommandType.DoNotAllowEditAreaSplitting: editor.SplitOptions = EditorDocumentViewSplitOptions.SplittingNotAllowed; break;
				case SyntaxEditorCommandType.IncreaseIndent: sm.IncreaseIndent(); break;
				case SyntaxEditorCommandType.DecreaseIndent: sm.DecreaseIndent(); break;
				case SyntaxEditorCommandType.ConvertToLowercase: sm.ConvertToLowercase(); break;
				case SyntaxEditorCommandType.ConvertToUppercase: sm.ConvertToUppercase(); break;
				case SyntaxEditorCommandType.DeleteCurrentCharacter: sm.DeleteCurrentCharacter(); break;
				case SyntaxEditorCommandType.DeletePreviousCharacter: sm.DeletePreviousCharacter(); break;
				case SyntaxEditorCommandType.DeleteToBeginningOfCurrentWord: sm.DeleteToBeginningOfCurrentWord(); break;
				case SyntaxEditorCommandType.DeleteToEndOfCurrentWord: sm.DeleteToEndOfCurrentWord(); break;
				case SyntaxEditorCommandType.MoveDown: sm.MoveDown(); break;
				case SyntaxEditorCommandType.MovePageDown: sm.MovePageDown(); break;
				case SyntaxEditorCommandType.MovePageUp: sm.MovePageUp(); break;
				case SyntaxEditorCommandType.MoveToBottomOfPage: sm.MoveToBottomOfPage(); break;
				case SyntaxEditorCommandType.MoveToNextCharacter: sm.MoveToNextCharacter(); break;
				case SyntaxEditorCommandType.MoveToNextWord: sm.MoveToNextWord(); break;
				case SyntaxEditorCommandType.MoveToPreviousCharacter: sm.MoveToPreviousCharacter(); break;
				case SyntaxEditorCommandType.MoveToPreviousWord: sm.MoveToPreviousWord(); break;
				case SyntaxEditorCommandType.MoveToEndOfDocument: sm.MoveToEndOfDocument(); break;
				case SyntaxEditorCommandType.MoveToEndOfLine: sm.MoveToEndOfLine(); break;
				case SyntaxEditorCommandType.MoveToFirstNonWhitespaceOnLine: sm.MoveToFirstNonWhitespaceOnLine(); break;
				case SyntaxEditorCommandType.MoveToStartOfDocument: sm.MoveToStartOfDocument(); break;
				case SyntaxEditorCommandType.MoveToStartOfLine: sm.MoveToStartOfLine(); break;
				case SyntaxEditorCommandType.MoveToTopOfPage: sm.MoveToTopOfPage(); break;
				case SyntaxEditorCommandType.MoveUp: sm.MoveUp(); break;
				case SyntaxEditorCommandType.SelectDown: sm.SelectDown(); break;
				case SyntaxEditorCommandType.SelectNextCharacter: sm.SelectNextCharacter(); break;
				case SyntaxEditorCommandType.SelectNextWord: sm.SelectNextWord(); break;
				case SyntaxEditorCommandType.SelectPageDown: sm.SelectPageDown(); break;
				case SyntaxEditorCommandType.SelectPageUp: sm.SelectPageUp(); break;
				case SyntaxEditorCommandType.SelectPreviousCharacter: sm.SelectPreviousCharacter(); break;
				case SyntaxEditorCommandType.SelectPreviousWord: sm.SelectPreviousWord(); break;
				case SyntaxEditorCommandType.SelectToBottomOfPage: sm.SelectToBottomOfPage(); break;
				case SyntaxEditorCommandType.SelectToEndOfDocument: sm.SelectToEndOfDocument(); break;
				case SyntaxEditorCommandType.SelectToEndOfLine: sm.SelectToEndOfLine(); break;
				case SyntaxEditorCommandType.SelectToFirstNonWhitespaceOnLine: sm.SelectToFirstNonWhitespaceOnLine(); break;
				case SyntaxEditorCommandType.SelectToStartOfDocument: sm.SelectToStartOfDocument(); break;
				case SyntaxEditorCommandType.SelectToStartOfLine: sm.SelectToStartOfLine(); break;
				case SyntaxEditorCommandType.SelectToTopOfPage: sm.SelectToTopOfPage(); break;
				case SyntaxEditorCommandType.SelectUp: sm.SelectUp(); break;
				// Each toggle flips the current value. Hidden also counts as not visible, so it
				// becomes Visible.
				case SyntaxEditorCommandType.ToggleWhitespaceVisibility: editor.WhitespaceIndicatorVisibility = Toggle(editor.WhitespaceIndicatorVisibility); break;
				case SyntaxEditorCommandType.ToggleCurrentLineHighlightVisibility: editor.CurrentLineHighlightVisibility = Toggle(editor.CurrentLineHighlightVisibility); break;
				case SyntaxEditorCommandType.ToggleRulerMarginVisibility: editor.RulerMarginVisibility = Toggle(editor.RulerMarginVisibility); break;
			}

			// Runs after every command that passed CanExecute, because a command can change the
			// selection, the undo history or the split status that CanExecute reads.
			CommandSourceManager.NotifyCanExecuteChanged(typeof(SyntaxEditorCommand));
		}

		#endregion //Execute

		#endregion //ICommand Members

		#region Methods

		/// <summary>
		/// Raises only the handlers added through this instance; other RequerySuggested listeners
		/// are not called.
		/// </summary>
		internal void RaiseCanExecuteChanged()
		{
			EventHandler handler = _canExecuteChanged;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		/// <summary>
		/// Only Visible maps to Collapsed; Collapsed and Hidden both map to Visible.
		/// </summary>
		private static Visibility Toggle(Visibility visibility)
		{
			return visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
		}

		#endregion //Methods
	}
}
