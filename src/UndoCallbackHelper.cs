/*
 * Keeps a caret location and a document view. When an undo unit executes against that view's
 * editor document, the helper puts the caret back at the stored location.
 */
using Infragistics.Documents.Parsing;
using Infragistics.Documents;
using Infragistics.Undo;

namespace Infragistics.Controls.Editors
{
	internal class UndoCallbackHelper
	{
		#region Member Variables
		TextLocation _caretTextLocation;
        EditorDocumentView _documentView;
		#endregion //Member Variables

		#region Constructor
        internal UndoCallbackHelper(TextLocation caretTextLocation, EditorDocumentView documentView)
		{
			_caretTextLocation = caretTextLocation;
			_documentView = documentView;
		}
		#endregion //Constructor

		#region Methods

			#region Internal Methods
		/// <summary>
		/// Units whose target is not the editor's document are ignored, and the caret stays where
		/// it is.
		/// </summary>
		internal void OnUndoExecuted(TextDocumentUndoUnit unit, UndoExecuteContext executeInfo)
		{
			if (unit.Target == _documentView.SyntaxEditor.Document)
			{
				_documentView.Caret.SetSnapshotPoint(_caretTextLocation, true);
			}
		} 
			#endregion //Internal Methods



		#endregion //Methods
	}
}
