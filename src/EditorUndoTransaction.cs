/*
 * An undo transaction bound to a text document and its editor view. It holds both through weak
 * references, so the undo history does not keep either one alive. When the undo system asks for a
 * transaction to wrap an execute, a fresh one is built for the same document and view pair, or
 * none is built if either target has been collected.
 */
using System;
using Infragistics.Documents;
using Infragistics.Undo;

namespace Infragistics.Controls.Editors
{
    /// <summary>
    /// Undo Transaction 
    /// </summary>
    public class EditorUndoTransaction : UndoTransaction
    {
        #region Member Variables

        /// <summary>
        /// Held weakly, so a document or view that is no longer used elsewhere can be garbage
        /// collected even while this transaction stays in the undo history.
        /// </summary>
        private WeakReference _document;
        private WeakReference _documentView;

        #endregion //Member Variables

        #region Constructor

        internal EditorUndoTransaction(TextDocument document, EditorDocumentView documentView)
            : base(null, null)
        {
            _document = new WeakReference(document);
            _documentView = new WeakReference(documentView);
        }

        #endregion //Constructor

        #region Base Class Overrides

        #region CreateExecuteTransaction

        /// <summary>
        /// Both targets must still be alive; if the view or the document has been collected, null
        /// is returned instead of a new transaction.
        /// </summary>
        protected override UndoTransaction CreateExecuteTransaction(UndoExecuteContext executeInfo)
        {
            var documentView = CoreUtilities.GetWeakReferenceTargetSafe(_documentView) as EditorDocumentView;

            if (documentView == null)
                return null;

            var document = CoreUtilities.GetWeakReferenceTargetSafe(_document) as TextDocument;

            if (document == null)
                return null;

            return new EditorUndoTransaction(document, documentView);
        }

        #endregion //CreateExecuteTransaction

        #region Target

        /// <summary>
        /// Reports the document, not the view, as the object this transaction acts on.
        /// </summary>
        public override object Target
        {
            get
            {
                return CoreUtilities.GetWeakReferenceTargetSafe(_document);
            }
        }

        #endregion //Target

        #region Undo

        protected override bool Execute(UndoExecuteContext executeInfo)
        {
            return base.Execute(executeInfo);
        }        
        #endregion //Undo

        #endregion //Base Class Overrides
    }
}
