/*
 * Restores an editor selection during undo or redo. Execute attaches a one-time handler to the
 * view's LayoutChanged event and re-adds this unit to the undo manager so the opposite step can
 * replay it. On the next layout change, the handler resolves the stored locations against the
 * current snapshot, sets the selection, refreshes the layers and detaches itself.
 */
using System;
using Infragistics.Undo;
using Infragistics.Documents;
using Infragistics.Documents.Parsing;

namespace Infragistics.Controls.Editors
{
    /// <summary>
    /// An undo unit that captures information regarding the state of the selection that was used to perform the operation.
    /// </summary>
    public class SelectionUndoUnit : UndoUnit
    {
        TextDocument _document;
        EditorDocumentView _documentView;
        TextLocation _selectionStart;
        TextLocation _selectionEnd;
        /// <summary>
        /// On redo, picks which stored location becomes the collapsed caret: the end when true, the
        /// start otherwise.
        /// </summary>
        bool _isNormalized;

        internal SelectionUndoUnit(TextDocument document, EditorDocumentView documentView, TextLocation selectionStart, TextLocation selectionEnd, bool isNormalized)
        {
            _document = document;
            _documentView = documentView;
            _selectionStart = selectionStart;
            _selectionEnd = selectionEnd;
            _isNormalized = isNormalized;
        }

        public override object Target
        {
            get { return _document; }
        }

        protected override bool Execute(UndoExecuteContext executeInfo)
        {
            ViewSelectionManager selectionManager = _documentView.SelectionManager;

            // Declared as null first so the lambda can refer to itself when it unsubscribes.
            EventHandler<DocumentViewLayoutChangedEventArgs> layoutChanged = null;

            layoutChanged = (sender, args) =>
            {
                // Undo restores the full start-to-end range, while redo collapses the selection to
                // a single point.
                if (executeInfo.ExecuteItemType == UndoHistoryItemType.Undo)
                {
                    // The locations are resolved when the handler runs, so they map onto the
                    // snapshot after the edit has been applied.
                    selectionManager.SelectionStart = SnapshotPoint.FromTextLocation(_selectionStart, _document.CurrentSnapshot);
                    selectionManager.SelectionEnd = SnapshotPoint.FromTextLocation(_selectionEnd, _document.CurrentSnapshot);
                }
                else
                {
                    if (_isNormalized)
                        selectionManager.SelectionEnd = selectionManager.SelectionStart = SnapshotPoint.FromTextLocation(_selectionEnd, _document.CurrentSnapshot);
                    else
                        selectionManager.SelectionEnd = selectionManager.SelectionStart = SnapshotPoint.FromTextLocation(_selectionStart, _document.CurrentSnapshot);
                }

                _documentView.RefreshLayersLayout();

                _documentView.LayoutChanged -= layoutChanged;
            };

            _documentView.LayoutChanged += layoutChanged;

            // Re-adding this unit lets the next undo or redo step restore the selection in the
            // other direction.
            executeInfo.UndoManager.AddChange(this);

            return true;
        }

        public override string GetDescription(UndoHistoryItemType itemType, bool detailed)
        {
            return null;
        }

        protected override UndoMergeAction Merge(UndoMergeContext mergeInfo)
        {
            // Never merges, so each selection unit stays a separate history entry.
            return UndoMergeAction.NotMerged;
        }
    }
}
