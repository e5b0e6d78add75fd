using System;
using System.Collections.Generic;
using System.Linq;
using Infragistics.Controls.Editors.Primitives;
using System.ComponentModel;
using Infragistics.Documents;


namespace Infragistics.Controls.Editors
{
	#region ActiveDocumentViewChangedEventArgs

	/// <summary>
	/// Provides data for the <see cref="XamSyntaxEditor.ActiveDocumentViewChanged"/> event.
	/// </summary>
	/// <remarks>
	/// <para class="body">
	/// Instances of the ActiveDocumentViewChangedEventArgs class are passed to event handlers for 
	/// <see cref="XamSyntaxEditor.ActiveDocumentViewChanged"/> via the event args parameter of the event handling method.
	/// </para>
	/// </remarks>
	/// <seealso cref="XamSyntaxEditor.ActiveDocumentViewChanged"/>
	public class ActiveDocumentViewChangedEventArgs : EventArgs
	{
		#region Member Variables

		private DocumentViewBase _oldDocumentView;
		private DocumentViewBase _newDocumentView;

		#endregion //Member Variables

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="ActiveDocumentViewChangedEventArgs"/> class.
		/// </summary>
		/// <param name="oldDocumentView">Value of the <see cref="OldDocumentView"/> property.</param>
		/// <param name="newDocumentView">Value of the <see cref="NewDocumentView"/> property.</param>
		public ActiveDocumentViewChangedEventArgs( DocumentViewBase oldDocumentView, DocumentViewBase newDocumentView )
			: base()
		{
			// No validation is done, so either view may be null; the NewDocumentView docs describe
			// the null case.
			_oldDocumentView = oldDocumentView;
			_newDocumentView = newDocumentView;
		}

		#endregion

		#region Properties

		/// <summary>
		/// The <see cref="EditorDocumentView"/> that will be active if this event is not canceled and a value other than null is supplied as the new document view.
		/// </summary>
		/// <seealso cref="OldDocumentView"/>
		public DocumentViewBase NewDocumentView
		{
			get { return _newDocumentView; }
		}

		/// <summary>
		/// The <see cref="EditorDocumentView"/> that was active when this event was raised.
		/// </summary>
		/// <seealso cref="NewDocumentView"/>
		public DocumentViewBase OldDocumentView
		{
			get { return _oldDocumentView; }
		}



		#endregion
	}

	#endregion //ActiveDocumentViewChangedEventArgs

	#region ClipboardOperationExecutingEventArgs Class

	/// <summary>
	/// Event arguments for the <see cref="XamSyntaxEditor.ClipboardOperationExecuting"/> event.
	/// </summary>
	public class ClipboardOperationExecutingEventArgs : CancelEventArgs
	{
		#region Constructor

		/// <summary>
		/// Initializes an instance of the <see cref="ClipboardOperationExecutingEventArgs"/> class.
		/// </summary>
		public ClipboardOperationExecutingEventArgs(ClipboardOperation clipboardOperation, SyntaxEditorDataObject dataObject)
		{
			// A data object is required, and the operation is validated against the
			// ClipboardOperation enum before it is stored.
			CoreUtilities.ValidateNotNull(dataObject, "dataObject");
            CoreUtilities.ValidateEnum("clipboardOperation", typeof(ClipboardOperation), clipboardOperation);
			// Cancel comes from the CancelEventArgs base and starts as false.
			this.ClipboardOperation = clipboardOperation;
			this.DataObject = dataObject;
		}

		#endregion //Constructor

		#region Properties

        /// <summary>
        /// Gets the clipboard operation.
        /// </summary>
        public ClipboardOperation ClipboardOperation
        {
            // Read-only to handlers; only the constructor sets it.
            get;
            private set;
        }

		/// <summary>
		/// Gets the DataObject that is about to the added to the clipboard by the clipboard operation.
		/// </summary>
		public SyntaxEditorDataObject DataObject
		{
			get;
			private set;
		}

		#endregion //Properties
	}

	#endregion //ClipboardOperationExecutingEventArgs Class

	#region ClipboardOpertionExecutedEventArgs Class

	/// <summary>
	/// Event arguments for the <see cref="XamSyntaxEditor.ClipboardOperationExecuted"/> event.
	/// </summary>
	public class ClipboardOperationExecutedEventArgs : EventArgs
	{
		#region Constructor

		/// <summary>
		/// Initializes an instance of the <see cref="ClipboardOperationExecutedEventArgs"/> class.
		/// </summary>
		public ClipboardOperationExecutedEventArgs(ClipboardOperation clipboardOperation, SyntaxEditorDataObject dataObject)
		{
			// Same validation as the executing args. Unlike that class, this one derives from
			// plain EventArgs and has no Cancel.
			CoreUtilities.ValidateNotNull(dataObject, "dataObject");
            CoreUtilities.ValidateEnum("clipboardOperation", typeof(ClipboardOperation), clipboardOperation);
			this.ClipboardOperation = clipboardOperation;
			this.DataObject = dataObject;
		}

		#endregion //Constructor

		#region Properties

        /// <summary>
        /// Gets the clipboard operation.
        /// </summary>
        public ClipboardOperation ClipboardOperation
        {
            get;
            private set;
        }

		/// <summary>
		/// Gets the DataObject that has been added to the clipboard by the clipboard operation.
		/// </summary>
		public SyntaxEditorDataObject DataObject
		{
			get;
			private set;
		}

		#endregion //Properties
	}

	#endregion //ClipboardOpertionExecutedEventArgs Class	

	#region DocumentChangedEventArgs

	/// <summary>
	/// Provides data for the <see cref="XamSyntaxEditor.DocumentChanged"/> event.
	/// </summary>
	/// <remarks>
	/// <para class="body">
	/// Instances of the DocumentChangedEventArgs class are passed to event handlers for 
	/// <see cref="XamSyntaxEditor.DocumentChanged"/> via the event args parameter of the event handling method.
	/// </para>
	/// </remarks>
	/// <seealso cref="XamSyntaxEditor.DocumentChanged"/>
	public class DocumentChangedEventArgs : EventArgs
	{
		#region Member Variables

		private TextDocument _oldDocument;
		private TextDocument _newDocument;

		#endregion //Member Variables

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="DocumentChangedEventArgs"/> class.
		/// </summary>
		/// <param name="oldDocument">Value of the <see cref="OldDocument"/> property.</param>
		/// <param name="newDocument">Value of the <see cref="NewDocument"/> property.</param>
		public DocumentChangedEventArgs( TextDocument oldDocument, TextDocument newDocument )
			: base()
		{
			// No validation is done, so either document may be null.
			_oldDocument = oldDocument;
			_newDocument = newDocument;
		}

		#endregion

		#region Properties

		/// <summary>
		/// The <see cref="Infragistics.Documents.TextDocument"/> that was being edited by the editor when this event was raised.
		/// </summary>
		/// <seealso cref="NewDocument"/>
		public TextDocument OldDocument
		{
			get { return _oldDocument; }
		}

		/// <summary>
		/// The <see cref="Infragistics.Documents.TextDocument"/> that will be edited by the editor if this document is set to be the editor's document.
		/// </summary>
		/// <seealso cref="OldDocument"/>
		public TextDocument NewDocument
		{
			get { return _newDocument; }
		}

		#endregion
	}

	#endregion //DocumentChangedEventArgs

	#region DocumentViewLayoutChangedEventArgs
	/// <summary>
	/// Provides data for the <see cref="EditorDocumentView.LayoutChanged"/> event.
	/// </summary>
	/// <remarks>
	/// <para class="body">
	/// Instances of the DocumentViewLayoutChangedEventArgs class are passed to event handlers for 
	/// <see cref="EditorDocumentView.LayoutChanged"/> via the event args parameter of the event handling method.
	/// </para>
	/// </remarks>
	/// <seealso cref="EditorDocumentView.LayoutChanged"/>
	public class DocumentViewLayoutChangedEventArgs : EventArgs
	{
		#region Member Variables

		private IEnumerable<DocumentViewLine> _newOrReformattedLines;
		private IEnumerable<DocumentViewLine> _deletedLines;
		private IEnumerable<DocumentViewLine> _translatedLines;
		#endregion //Member Variables

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="DocumentViewLayoutChangedEventArgs"/> class.
		/// </summary>
		/// <param name="newOrReformattedLines">Value of the <see cref="NewOrReformattedLines"/> property.</param>
		/// <param name="deletedLines">Value of the <see cref="DeletedLines"/> property.</param>
		/// <param name="translatedLines">Value of the <see cref="TranslatedLines"/> property.</param>
		public DocumentViewLayoutChangedEventArgs(
			IEnumerable<DocumentViewLine> newOrReformattedLines, 
			IEnumerable<DocumentViewLine> deletedLines, 
			IEnumerable<DocumentViewLine> translatedLines )
			: base()
		{
			// All three sequences are required but may be empty. They are stored as passed, so a
			// lazily evaluated query runs again on each enumeration and reflects later changes to
			// its source.
			CoreUtilities.ValidateNotNull(newOrReformattedLines, "newOrReformattedLines");
			CoreUtilities.ValidateNotNull(deletedLines, "deletedLines");
			CoreUtilities.ValidateNotNull(translatedLines, "translatedLines");
			
			_newOrReformattedLines = newOrReformattedLines;
			_deletedLines = deletedLines;
			_translatedLines = translatedLines;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Document view lines that were deleted.
		/// </summary>
		public IEnumerable<DocumentViewLine> DeletedLines
		{
			get { return _deletedLines; }
		}

		/// <summary>
		/// Document view lines that were either new or reformatted.
		/// </summary>
		public IEnumerable<DocumentViewLine> NewOrReformattedLines
		{
			get { return _newOrReformattedLines; }
		}

		/// <summary>
		/// Document view lines that were translated.
		/// </summary>
		public IEnumerable<DocumentViewLine> TranslatedLines
		{
			get { return _translatedLines; }
		}

		#endregion
	}
	#endregion //DocumentViewLayoutChangedEventArgs

	#region SyntaxEditorSelectionChangedEventArgs
	/// <summary>
	/// Provides data for the <see cref="EditorDocumentView.SelectionChanged"/> event.
	/// </summary>
	/// <remarks>
	/// <para class="body">
	/// Instances of the SyntaxEditorSelectionChangedEventArgs class are passed to event handlers for 
	/// <see cref="EditorDocumentView.SelectionChanged"/> via the event args parameter of the event handling method.
	/// </para>
	/// </remarks>
	/// <seealso cref="EditorDocumentView.SelectionChanged"/>
	public class SyntaxEditorSelectionChangedEventArgs : EventArgs
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="SyntaxEditorSelectionChangedEventArgs"/> class.
		/// </summary>
		/// <param name="documentView">Value of the <see cref="DocumentView"/> property.</param>
		public SyntaxEditorSelectionChangedEventArgs( EditorDocumentView documentView )
			: base()
		{
			// A selection change must always name its view.
			CoreUtilities.ValidateNotNull(documentView, "documentView");

			this.DocumentView = documentView;
		}

		#endregion

		#region Properties

		/// <summary>
		/// The editor view whose selection has changed.
		/// </summary>
		public EditorDocumentView DocumentView
		{
			// Private setter, so handlers can read the view but not replace it.
			get;
			private set;
		}
		#endregion
	}
	#endregion //SyntaxEditorSelectionChangedEventArgs

	#region SelectionDraggingEventArgs

	/// <summary>
	/// Provides data for the <see cref="XamSyntaxEditor.SelectionDragging"/> event.
	/// </summary>
	/// <remarks>
	/// <para class="body">
	/// Instances of the SelectionDraggingEventArgs class are passed to event handlers for 
	/// <see cref="XamSyntaxEditor.SelectionDragging"/> via the event args parameter of the event handling method.
	/// </para>
	/// </remarks>
	/// <seealso cref="XamSyntaxEditor.SelectionDragging"/>
	public class SelectionDraggingEventArgs : EventArgs
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="SelectionDraggingEventArgs"/> class.
		/// </summary>
		/// <param name="documentView">Value of the <see cref="DocumentView"/> property.</param>
		/// <param name="dataObject">Value of the <see cref="DataObject"/> property.</param>
		public SelectionDraggingEventArgs(
			EditorDocumentView documentView,
			SyntaxEditorDataObject dataObject)
			: base()
		{
			// Both the source view and the dragged data are required.
			CoreUtilities.ValidateNotNull(documentView, "documentView");
			CoreUtilities.ValidateNotNull(dataObject, "dataObject");

			this.DocumentView = documentView;
			this.DataObject = dataObject;
		}

		#endregion

		#region Properties

		/// <summary>
		/// When set to true in the event handler for <see cref="XamSyntaxEditor.SelectionDragging"/>,
		/// the editor will cancel the drag operation.
		/// </summary>
		public bool Cancel
		{
			// Starts as false. It is the only property a handler can write; the view and data stay
			// as the editor supplied them.
			get;
			set;
		}

		/// <summary>
		/// A <see cref="SyntaxEditorDataObject"/> containing the data that will be dropped
		/// if a drag and drop is completed.
		/// </summary>
		public SyntaxEditorDataObject DataObject
		{
			get;
			private set;
		}

		/// <summary>
		/// The <see cref="EditorDocumentView"/> from which the drag operation originated.
		/// </summary>
		public EditorDocumentView DocumentView
		{
			get;
			private set;
		}

		#endregion
	}

	#endregion //SelectionDraggingEventArgs

	#region SelectionDroppingEventArgs
	/// <summary>
	/// Provides data for the <see cref="XamSyntaxEditor.SelectionDropping"/> event.
	/// </summary>
	/// <remarks>
	/// <para class="body">
	/// Instances of the SelectionDroppingEventArgs class are passed to event handlers for 
	/// <see cref="XamSyntaxEditor.SelectionDropping"/> via the event args parameter of the event handling method.
	/// </para>
	/// </remarks>
	/// <seealso cref="XamSyntaxEditor.SelectionDropping"/>
	public class SelectionDroppingEventArgs : EventArgs
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="SelectionDroppingEventArgs"/> class.
		/// </summary>
		/// <param name="documentView">Value of the <see cref="DocumentView"/> property.</param>
		/// <param name="dataObject">Value of the <see cref="DataObject"/> property.</param>
		/// <param name="dropPoint">Value of the <see cref="DropPoint"/> property.</param>
		/// <param name="isDragSourceExternal">Value of the <see cref="IsDragSourceExternal"/> property.</param>
		/// <param name="isOperationMove">Value of the <see cref="IsOperationMove"/> property.</param>
		public SelectionDroppingEventArgs(
			EditorDocumentView documentView,
			SyntaxEditorDataObject dataObject, 
			SnapshotPoint dropPoint,
			bool isDragSourceExternal,
			bool isOperationMove)
			: base()
		{
			// The target view and the dropped data are required.
			CoreUtilities.ValidateNotNull(documentView, "documentView");
			CoreUtilities.ValidateNotNull(dataObject, "dataObject");
			CoreUtilities.ValidateNotNull(dropPoint, "dropPoint");
			CoreUtilities.ValidateNotNull(isDragSourceExternal, "isDragSourceExternal");
			CoreUtilities.ValidateNotNull(isOperationMove, "isOperationMove");

			this.DocumentView = documentView;
			this.DataObject = dataObject;
			this.DropPoint = dropPoint;
			this.IsDragSourceExternal = isDragSourceExternal;
			this.IsOperationMove = isOperationMove;
		}

		#endregion
	
		#region Properties

		/// <summary>
		/// When set to true during the handling of <see cref="XamSyntaxEditor.SelectionDropping"/>,
		/// the editor will cancel the drop operation.
		/// </summary>
		public bool Cancel
		{
			// Starts as false. It is the only writable member, so handlers can veto the drop but
			// cannot change its data, point or mode.
			get;
			set;
		}

		/// <summary>
		/// A <see cref="SyntaxEditorDataObject"/> object containing the data that is being dropped.
		/// </summary>
		public SyntaxEditorDataObject DataObject
		{
			get;
			private set;
		}

		/// <summary>
		/// The <see cref="EditorDocumentView"/> instance that is the target of the drop action.
		/// </summary>
		public EditorDocumentView DocumentView
		{
			get;
			private set;
		}

		/// <summary>
		/// A <see cref="SnapshotPoint"/> object representing the location, in document coordinates, of the drop point.
		/// </summary>
		public SnapshotPoint DropPoint
		{
			get;
			private set;
		}

		/// <summary>
		/// A Boolean value indicating whether the source of the drag operation is from an external application
		/// or from an <see cref="EditorDocumentView"/>.
		/// </summary>
		public bool IsDragSourceExternal
		{
			get;
			private set;
		}

		/// <summary>
		/// A Boolean value indicating whether the operation is a move or a copy.  If the current drag source
		/// is from an external application or from a <see cref="EditorDocumentView"/> that does not support
		/// drag move these is no move possible so IsOperationMove will always return false.  Otherwise the
		/// desired drag operation (move or copy) will be determined by the current state of the keyboard.
		/// </summary>
		public bool IsOperationMove
		{
			get;
			private set;
		}
		#endregion	
	}
	#endregion //SelectionDroppingEventArgs

	#region SplitStatusChangedEventArgs

	/// <summary>
	/// Provides data for the <see cref="XamSyntaxEditor.SplitStatusChanged"/> event.
	/// </summary>
	/// <remarks>
	/// <para class="body">
	/// Instances of the SplitStatusChangedEventArgs class are passed to event handlers for 
	/// <see cref="XamSyntaxEditor.SplitStatusChanged"/> via the event args parameter of the event handling method.
	/// </para>
	/// </remarks>
	/// <seealso cref="XamSyntaxEditor.SplitStatusChanged"/>
	public class SplitStatusChangedEventArgs : EventArgs
	{
		#region Member Variables

		private EditorDocumentViewSplitStatus _oldSplitStatus;
		private EditorDocumentViewSplitStatus _newSplitStatus;

		#endregion //Member Variables

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="SplitStatusChangedEventArgs"/> class.
		/// </summary>
		/// <param name="oldSplitStatus">Value of the <see cref="OldSplitStatus"/> property.</param>
		/// <param name="newSplitStatus">Value of the <see cref="NewSplitStatus"/> property.</param>
		public SplitStatusChangedEventArgs( EditorDocumentViewSplitStatus oldSplitStatus, EditorDocumentViewSplitStatus newSplitStatus )
			: base()
		{
			CoreUtilities.ValidateNotNull(oldSplitStatus, "oldSplitStatus");
			CoreUtilities.ValidateNotNull(newSplitStatus, "newSplitStatus");

			_oldSplitStatus = oldSplitStatus;
			_newSplitStatus = newSplitStatus;
		}

		#endregion

		#region Properties

		/// <summary>
		/// The <see cref="EditorDocumentView"/>'s current <see cref="EditorDocumentViewSplitStatus"/>.
		/// </summary>
		/// <seealso cref="OldSplitStatus"/>
		public EditorDocumentViewSplitStatus NewSplitStatus
		{
			get { return _newSplitStatus; }
		}

		/// <summary>
		/// The <see cref="EditorDocumentView"/>'s split status before the split status change.
		/// </summary>
		/// <seealso cref="NewSplitStatus"/>
		public EditorDocumentViewSplitStatus OldSplitStatus
		{
			get { return _oldSplitStatus; }
		}



		#endregion
	}

	#endregion //SplitStatusChangedEventArgs

	#region ViewEventArgs

	/// <summary>
	/// Provides data for all of XamSyntaxEditor's events that signal when a <see cref="DocumentViewBase"/> is added or removed.
	/// </summary>
	/// <remarks>
	/// <para class="body">
	/// Instances of the ViewEventArgs class are passed to event handlers for 
	/// <see cref="XamSyntaxEditor.HierarchicalViewAdded"/> and <see cref="XamSyntaxEditor.FlatViewAdded"/>, via the event args parameter of the event handling method.
	/// </para>
	/// </remarks>
	/// <seealso cref="XamSyntaxEditor.HierarchicalViewAdded"/>
	/// <seealso cref="XamSyntaxEditor.FlatViewAdded"/>
	/// <seealso cref="XamSyntaxEditor.HierarchicalViewRemoved"/>
	/// <seealso cref="XamSyntaxEditor.FlatViewRemoved"/>
	public class ViewEventArgs : EventArgs
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="ViewEventArgs"/> class.
		/// </summary>
		/// <param name="documentView">Value of the <see cref="DocumentView"/> property.</param>
		public ViewEventArgs(DocumentViewBase documentView)
		{
			// Shared by the added and removed view events; both require a view.
			CoreUtilities.ValidateNotNull(documentView, "documentView");

			this.DocumentView = documentView;
		}
		#endregion // Constructor

		#region Properties
		#region Public

		/// <summary>
		/// Gets the <see cref="DocumentViewBase"/> that was added to/removed from the editor.
		/// </summary>
		public DocumentViewBase DocumentView
		{
			// Set only by the constructor, so handlers cannot swap the view.
			get;
			private set;
		}
		#endregion // Public
		#endregion // Properties
	}

	#endregion //ViewEventArgs
}
