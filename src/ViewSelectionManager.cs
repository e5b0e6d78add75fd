using System;
using System.Windows;
using System.Windows.Input;
using Infragistics.Controls.Editors.Primitives;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.Windows.Threading;
using Infragistics.Documents;
using Infragistics.Documents.Parsing;
using Infragistics.Undo;

namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// An object that helps manage selection for an <see cref="XamSyntaxEditor"/>/<see cref="EditorDocumentView"/> relationship.
	/// </summary>
	public class ViewSelectionManager : INotifyPropertyChanged
	{	
		#region Private Members

        bool _isMouseSelectionInProgress;
        bool _mouseIsDown;
        bool _mouseDownOriginatedInLineNumberMargin;
        Point _mouseDownPointInTextAreaCoordinates;

        SnapshotPoint _selectionStart;
        SnapshotPoint _selectionStartNormalized;
        SnapshotPoint _selectionEnd;
        SnapshotPoint _selectionEndNormalized;
        /// <summary>
        /// True when SelectionStart lies after SelectionEnd. That is a backward selection, where
        /// SelectionEnd (the caret end) is the lower boundary. Only UpdateNormalizedLocations
        /// writes it.
        /// </summary>
        bool _isNormalized;
        /// <summary>
        /// While set, SelectionEnd changes leave the caret alone. It is used when the caret itself
        /// is the source of the change, so the update does not loop back into the caret.
        /// </summary>
        bool _bypassCaretPositionUpdates;
        /// <summary>
        /// Set only while SetSelectedText runs. While it is set, the SelectedText setter leaves the
        /// selection uncollapsed. TranslateStartEndPointsToCurrentSnapshot also picks tracking
        /// modes that keep the new text inside the selection.
        /// </summary>
        bool _preserveSelectionOnSelectedTextSet;
        bool _suppressPropertyChangedNotifications;
        bool _suppressSelectionChangedEvents;
        DispatcherTimer _timer;
        Point _lastMouseMovePointInTextAreaCoordinates;
        /// <summary>
        /// SelectionEnd as it was when SelectionChanged was last raised.
        /// RaiseSelectionChangedEvents compares against it to drop repeated notifications.
        /// </summary>
        SnapshotPoint _lastEventSnapshotPoint;

		#endregion // Private Members

		#region Constructor
		
        /// <summary>
        /// Both boundaries start on the caret, so a new manager has an empty selection there.
        /// UpdateNormalizedLocations fills the normalized pair, which would otherwise hold default
        /// points.
        /// </summary>
        internal ViewSelectionManager(EditorDocumentView documentView)
        {
            CoreUtilities.ValidateNotNull(documentView, "documentView");
            CoreUtilities.ValidateNotNull(documentView.SyntaxEditor, "documentView.SyntaxEditor");

            this.DocumentView = documentView;
            this.SyntaxEditor = documentView.SyntaxEditor;

            // Selection starts at the caret by default
            _selectionStart = documentView.Caret.SnapshotPoint;
			_selectionEnd = _selectionStart;

			this.UpdateNormalizedLocations();       
        }

		#endregion // Constructor

		#region Public/Internal Properties

        /// <summary>
        /// Gets or sets the text that is selected in the <see cref="EditorDocumentView"/> associated with this object.
        /// </summary>
		public string SelectedText
		{
            get
            {
                return SyntaxEditorUtilities.GetTextBetweenSnapshotPoints(this.DocumentView.CurrentSnapshot, this.SelectionStartNormalized, this.SelectionEndNormalized);
            }

            set
            {
                // Replaces the range SelectionStartNormalized..SelectionLength. An empty value
                // deletes the selection, and an empty selection turns the call into an insert at
                // that point.
                TextDocument document = this.SyntaxEditor.Document;

                // Lets start our undo transaction
                document.UndoManager.StartTransaction(null/*transactionName*/, null/*transactionContext*/);

                // Lets record the change so that the caret returns to it's location
                // when undo/redo comes back around. We only need to do this once because
                // the actual text change will store off caret information itself to 
                // put back the carot location.
                document.UndoManager.AddChange(new SelectionUndoUnit(document, this.DocumentView, this.SelectionStart.GetTextLocation(), this.SelectionEnd.GetTextLocation(), this.IsNormalized));

                this.DocumentView.VerifyLineWithCaretIsFullyInViewAfterNextLayout();

                // Note: This should automatically replace the caret in 
                // the view because it will hit our caret listener.
                document.Replace(value, this.SelectionStartNormalized.Position, this.SelectionLength);
                document.UndoManager.CurrentTransaction.Commit();

                // Skipped while SetSelectedText runs, which keeps the selection over the new text.
                // Otherwise the branch keeps whichever raw boundary is the lower one (SelectionEnd
                // when IsNormalized) and collapses the other onto it.
                if (!_preserveSelectionOnSelectedTextSet)
                {
                    if (this.IsNormalized)
                    {                        
                        CancelCurrentSelection(true/*preserveCaretPosition*/);
                    }
                    else
                    {
                        CancelCurrentSelection(false/*preserveCaretPosition*/);
                    }
                }

                RaisePropertyChanged("SelectedText");
                this.UpdateCommandsStatus();
            }
        }
        
        /// <summary>
        /// Gets or sets the end of the selected text, which is typically the caret location.
        /// </summary>
        public SnapshotPoint SelectionEnd
        {
            get { return _selectionEnd; }
            set
            {
                SnapshotPoint newPoint = SyntaxEditorUtilities.EnsureSnapshotPointIsValid(value);

                // Setting the current value again does nothing: no caret move, no scrolling, no
                // events and no command refresh.
                if (newPoint != _selectionEnd)
                {
                    _selectionEnd = newPoint;
                    this.UpdateNormalizedLocations();

                    if (!_suppressPropertyChangedNotifications)
                    {
                        this.RaisePropertyChanged("SelectionEnd");
                    }

                    if (!_bypassCaretPositionUpdates)
                    {
                        TextLocation newLineLocation = SyntaxEditorUtilities.EnsureTextLocationIsValid(this.SyntaxEditor.Document.CurrentSnapshot, newPoint.GetTextLocation());
                        EditorDocumentView documentView = this.DocumentView;

                        // Let's see if the line is currently in view.
                        if (documentView.ViewLineFromLineIndex(newLineLocation.Line) == null)
                        {
                            // When the target line has no view line, the view is scrolled first.
                            // Placing the caret, scrolling its column into view and raising
                            // SelectionChanged all wait for the next LayoutChanged.
                            documentView.BringLineIntoView(newLineLocation.Line, true /*softScroll*/);

                            // Note: This all works best when the layout is refreshed after the scroll we did above.
                            // We can take this by using an internal event on the EditorDocumentView that will 
                            // break itself from being subscribed to after it is raised...
                            EventHandler<DocumentViewLayoutChangedEventArgs> layoutChanged = null;

                            // One-shot handler that unsubscribes itself after its first run. It
                            // uses the newLineLocation captured when SelectionEnd was set, not the
                            // end value at the time it runs.
                            layoutChanged = (sender, args) =>
                                {
                                    documentView.Caret.SetSnapshotPoint(newLineLocation, false /*viewLocationPointTrackingMode*/);
                                    EnsureSelectionEndCharacterIsInView();

                                    documentView.LayoutChanged -= layoutChanged;

                                    if (!_suppressSelectionChangedEvents)
                                    {
                                        //raise selection changed events if any subscribed
                                        RaiseSelectionChangedEvents();
                                    }
                                };

                            // Subscribe to the event
                            documentView.LayoutChanged += layoutChanged;
                        }
                        else
                        {
                            documentView.Caret.SetSnapshotPoint(newLineLocation, false /*viewLocationPointTrackingMode*/);

                            EnsureSelectionEndCharacterIsInView();

                            if (!_suppressSelectionChangedEvents)
                            {
                                //raise selection changed events if any subscribed
                                RaiseSelectionChangedEvents();
                            }
                        }
                    }

                    // Commands are refreshed whether or not the caret was moved, so CanExecute of
                    // selection-dependent commands follows every change to the end.
                    this.UpdateCommandsStatus();
                }
            }
        }
        
        /// <summary>
        /// Gets the normalized end boundary of the currently selected content. (If the end is before the start, then they are swapped so our <see cref="SelectionStart"/> is always before our <see cref="SelectionEnd"/>.)
        /// </summary>        
        public SnapshotPoint SelectionEndNormalized
        {
            get { return _selectionEndNormalized; }
            private set
            {
                _selectionEndNormalized = value;
            }
        }

        /// <summary>
        /// Gets the length of the contents that are selected.
        /// </summary>
        public int SelectionLength
        {
            get
            {
                return SyntaxEditorUtilities.GetLengthBetweenSnapshotPoints(this.SelectionStartNormalized, this.SelectionEndNormalized);
            }
        }

        /// <summary>
        /// Gets or sets the beginning of the currently selected region.
        /// </summary>
        public SnapshotPoint SelectionStart
        {
            get { return _selectionStart; }
            // Unlike SelectionEnd, changing the start neither moves the caret nor raises
            // SelectionChanged. Callers that need those call RaiseAllNotificationsHelper.
            set
            {
                SnapshotPoint newPoint = SyntaxEditorUtilities.EnsureSnapshotPointIsValid(value);

                if (newPoint != _selectionStart)
                {
                    _selectionStart = newPoint;
                    this.UpdateNormalizedLocations();

                    if (!_suppressPropertyChangedNotifications)
                    {
                        this.RaisePropertyChanged("SelectionStart");
                    }

                    this.UpdateCommandsStatus();
                }
            }
        }

        /// <summary>
        /// Gets the  normalized beginning of the currently selected content. (If the start is after the end, then they are swapped so our <see cref="SelectionStart"/> is always before our <see cref="SelectionEnd"/>.)
        /// </summary>
        public SnapshotPoint SelectionStartNormalized
        {
            get { return _selectionStartNormalized; }
            private set
            {
                _selectionStartNormalized = value;
            }
        }

		#endregion // Public/Internal Properties

		#region Internal/Private Properties

        internal bool IsMouseSelectionInProgress
        {
            get
            {
                return _isMouseSelectionInProgress;
            }

            // Raises PropertyChanged on every set, even when the value does not change.
            private set
            {
                _isMouseSelectionInProgress = value;

                if (!_suppressPropertyChangedNotifications)
                {
                    this.RaisePropertyChanged("IsMouseSelectionInProgress");
                }
            }
        }
        internal int TotalLinesSpannedBySelection
		{
			get
			{
				// Don't count a last line that the selection only reaches at its first character
                if (this.SelectionLength == 0)
                    return 1;

                int actualSelectionEndLine = this.SelectionEndNormalized.GetTextLocation().Character == 0 ?
                    Math.Max(this.SelectionStartNormalized.GetTextLocation().Line, this.SelectionEndNormalized.GetTextLocation().Line - 1)
                    : this.SelectionEndNormalized.GetTextLocation().Line;

                // At least one line is always reported, so indenting and outdenting act on the
                // caret line at minimum.
                return Math.Max(1, actualSelectionEndLine - this.SelectionStartNormalized.GetTextLocation().Line + 1);
			}
		}

        private Infragistics.Controls.Editors.EditorDocumentView DocumentView
        {
            get;
            set;
        }

        private bool IsNormalized
        {
            get { return _isNormalized; }
            set
            {
                _isNormalized = value;
            }
        }

        private Infragistics.Controls.Editors.XamSyntaxEditor SyntaxEditor
        {
            get;
            set;
        }

        /// <summary>
        /// Created on first use, which is also the only place the tick handler is attached.
        /// </summary>
        private DispatcherTimer Timer
        {
            get
            {
                if (_timer == null)
                {
                    // Note: The tick needs to be at least 100ms, otherwise the scrolling goes too fast.
                    _timer = new DispatcherTimer();
                    _timer.Interval = TimeSpan.FromMilliseconds(100);
                    _timer.Tick += new EventHandler(this.OnTimerTick);
                }

                return _timer;
            }
        }
        
		#endregion // Internal/Private Properties

		#region Public Methods
		
        /// <summary>
        /// Converts the selected text to its lower-case equivalent.
        /// </summary>
        public void ConvertToLowercase()
        {
            this.ChangeCaseOfSelectedText(false);
        }

        /// <summary>
        /// Converts the selected text to its upper-case equivalent.
        /// </summary>
        public void ConvertToUppercase()
        {
            this.ChangeCaseOfSelectedText(true);
        }
        
        /// <summary>
        /// Copies the currently selected text to the clipboard.
        /// </summary>
        public void Copy()
        {
            XamSyntaxEditor editor = this.SyntaxEditor;
            // Acts on the active view's selection manager, which is not necessarily this one.
            ViewSelectionManager selectionManager = editor.ActiveDocumentView.SelectionManager;

            // An empty selection copies nothing and raises no events.
            if (selectionManager.SelectionLength > 0)
            {
                SyntaxEditorDataObject data = new SyntaxEditorDataObject(selectionManager.SelectedText, SyntaxEditorDataFormats.Text);
                ClipboardOperationExecutingEventArgs eventArgs = new ClipboardOperationExecutingEventArgs(ClipboardOperation.Copy, data);

                // The text written to the clipboard is read back from the data object after the
                // Executing event, not reused from SelectedText.
                editor.RaiseClipboardOperationExecuting(eventArgs);

                if (!eventArgs.Cancel)
                {
                    editor.ClipboardManager.SetText(data.GetData(SyntaxEditorDataFormats.Text) as string);

                    editor.RaiseClipboardOperationExecuted(new ClipboardOperationExecutedEventArgs(ClipboardOperation.Copy, data));
                }
            }
        }

        /// <summary>
        /// Cuts the currently selected text to the clipboard.
        /// </summary>
        public void Cut()
        {
            XamSyntaxEditor editor = this.SyntaxEditor;

			// If the Document is null, we shouldn't try to clipboard. We also won't allow if the document is readonly.
			if (null == editor.Document)
				return;

			if (editor.Document.IsReadOnly)
				return;

            ViewSelectionManager selectionManager = editor.ActiveDocumentView.SelectionManager;

            if (selectionManager.SelectionLength > 0)
            {
                SyntaxEditorDataObject data = new SyntaxEditorDataObject(selectionManager.SelectedText, SyntaxEditorDataFormats.Text);
                ClipboardOperationExecutingEventArgs eventArgs = new ClipboardOperationExecutingEventArgs(ClipboardOperation.Cut, data);

                editor.RaiseClipboardOperationExecuting(eventArgs);

                if (!eventArgs.Cancel)
                {
                    // Any IME composition is ended before the clipboard write and the delete, with
                    // the selection re-applied to the resulting snapshot.
                    this.EndCompositionIfActive();
                    editor.ClipboardManager.SetText(data.GetData(SyntaxEditorDataFormats.Text) as string);
                    // Deleting through SelectedText runs the change inside an undo transaction and
                    // collapses the selection.
                    selectionManager.SelectedText = "";

                    editor.RaiseClipboardOperationExecuted(new ClipboardOperationExecutedEventArgs(ClipboardOperation.Cut, data));
                }
            }
        }

        /// <summary>
        /// Decreases the indent of the current line one unit.
        /// </summary>
        public void DecreaseIndent()
        {
            // Covers every line touched by the normalized selection, starting at its first line.
            // An empty selection still counts as one line, the caret's.
            this.SyntaxEditor.Document.OutdentLines(this.SelectionStartNormalized.GetTextLocation().Line, this.TotalLinesSpannedBySelection);
        }

        /// <summary>
        /// Deletes the character that is immediately after the current caret position.
        /// </summary>
        public void DeleteCurrentCharacter()
        {
            this.DeleteCharacterHelper(false);
        }

        /// <summary>
        /// Deletes the character that is immediately before the current caret position.
        /// </summary>
        public void DeletePreviousCharacter()
        {
            this.DeleteCharacterHelper(true);
        }

        /// <summary>
        /// Deletes the current word, to the left of the caret position.
        /// </summary>
        public void DeleteToBeginningOfCurrentWord()
        {
            this.DeleteWordHelper(true);
        }

        /// <summary>
        /// Deletes the current word, to the right of the caret position.
        /// </summary>
        public void DeleteToEndOfCurrentWord()
        {
            this.DeleteWordHelper(false);
        }

        /// <summary>
        /// Increases the indent of the current line one unit.
        /// </summary>
        public void IncreaseIndent()
        {
            this.SyntaxEditor.Document.IndentLines(this.SelectionStartNormalized.GetTextLocation().Line, this.TotalLinesSpannedBySelection);
        }

        /// <summary>
        /// Moves the caret to the next line down, adjusting the line offset if necessary.
        /// </summary>
        public void MoveDown()
        {
            this.MoveUpDown(false, false);
        }

        /// <summary>
        /// Moves the caret to the equivalent character on the last line of the page.
        /// </summary>
        public void MovePageDown()
        {
            this.MovePageUpDown(false, false, false);
        }

        /// <summary>
        /// Moves the caret to the equivalent character on the first line of the page.
        /// </summary>
        public void MovePageUp()
        {
            this.MovePageUpDown(true, false, false);
        }

        /// <summary>
        /// Moves the caret to the equivalent character on the last line of the page.
        /// </summary>
        public void MoveToBottomOfPage()
        {
            this.MovePageUpDown(false, false, true);
        }

		/// <summary>
		/// Moves the caret one unit to the right.
		/// </summary>
		public void MoveToNextCharacter()
		{
			this.MoveLeftRight(false, false, false);
		}

		/// <summary>
		/// Moves the caret to the beginning of the next word.
		/// </summary>
		public void MoveToNextWord()
		{
			this.MoveLeftRight(false, true, false);
		}

		/// <summary>
		/// Moves the caret one unit to the left.
		/// </summary>
		public void MoveToPreviousCharacter()
		{
			this.MoveLeftRight(true, false, false);
		}

		/// <summary>
		/// Moves the caret to the end of the previous word.
		/// </summary>
		public void MoveToPreviousWord()
		{
			this.MoveLeftRight(true, true, false);
		}
        
        /// <summary>
        /// Moves the caret to the end of the last character on the last line of the document.
        /// </summary>
        public void MoveToEndOfDocument()
        {
            if (this.DocumentView == null || this.DocumentView.Document == null)
                return;

            EditorDocumentView documentView = this.DocumentView;
            TextDocumentSnapshot snapshot = this.DocumentView.Document.CurrentSnapshot;
            // Offset Length is one past the last character, which is the end of the last line.
            documentView.GoToTextLocation(snapshot.LocationFromOffset(snapshot.Length));
        }

        /// <summary>
        /// Moves the caret to the end of the current line.
        /// </summary>
        public void MoveToEndOfLine()
        {
            if (this.DocumentView == null || this.DocumentView.Document == null)
                return;

            EditorDocumentView documentView = this.DocumentView;
            Caret currentCaret = documentView.Caret;
            DocumentViewLine line = documentView.ViewLineFromLineIndex(currentCaret.TextLocation.Line);

            // When the caret line has no view line, the view scrolls and the move runs on the next
            // layout. If the line is still missing at that point, the caret stays put, but the
            // handler still unsubscribes.
            if (line == null)
            {
                documentView.BringLineIntoView(currentCaret.TextLocation.Line, true /*softScroll*/);

                EventHandler<DocumentViewLayoutChangedEventArgs> layoutChanged = null;

                layoutChanged = (sender, args) =>
                    {
                        line = documentView.ViewLineFromLineIndex(currentCaret.TextLocation.Line);

                        if (line != null)
                        {
                            currentCaret.SetSnapshotPoint(line.LineEndTextLocation, true /*updatePixelLocation*/);
                            // Recording the column as the preferred position makes later up and
                            // down moves aim for this column.
                            currentCaret.PreferredCharacterPosition = line.LineEndTextLocation.Character;
                            documentView.EnsureXOffsetInView(line.GetXOffsetFromCharacterIndex(line.LineEndTextLocation.Character));
                        }

                        documentView.LayoutChanged -= layoutChanged;
                    };

                // Subscribe to the event
                documentView.LayoutChanged += layoutChanged;
            }
            else
            {
                currentCaret.SetSnapshotPoint(line.LineEndTextLocation, true /*updatePixelLocation*/);
                currentCaret.PreferredCharacterPosition = line.LineEndTextLocation.Character;
                documentView.EnsureXOffsetInView(line.GetXOffsetFromCharacterIndex(line.LineEndTextLocation.Character));
            }
        }

        /// <summary>
        /// Moves the caret to the first character on the current line that is not whitespace.
        /// </summary>
        public void MoveToFirstNonWhitespaceOnLine()
        {
            if (this.DocumentView == null || this.DocumentView.Document == null)
                return;

            EditorDocumentView documentView = this.DocumentView;
            TextDocument document = documentView.Document;
            Caret currentCaret = documentView.Caret;
            TextLocation firstNonWhitespaceLocation = SyntaxEditorUtilities.GetLocationOfFirstNonWhitespaceTokenOnLine(document.CurrentSnapshot, currentCaret.TextLocation.Line);
            TextLocation newTextLocation;

            // Toggles between two targets. From the first non-whitespace character it goes to
            // column 0; from anywhere else it goes to that character. For example, on "    foo" a
            // caret at 4 goes to 0, and a caret at 0 or 7 goes to 4.
            if (currentCaret.TextLocation.Character == firstNonWhitespaceLocation.Character)
            {
                newTextLocation = new TextLocation(currentCaret.TextLocation.Line, 0);
            }
            else
            {
                newTextLocation = firstNonWhitespaceLocation;
            }

            DocumentViewLine line = documentView.ViewLineFromLineIndex(currentCaret.TextLocation.Line);

            if (line == null)
            {
                documentView.BringLineIntoView(currentCaret.TextLocation.Line, true /*softScroll*/);

                EventHandler<DocumentViewLayoutChangedEventArgs> layoutChanged = null;

                layoutChanged = (sender, args) =>
                    {
                        line = documentView.ViewLineFromLineIndex(currentCaret.TextLocation.Line);

                        if (line != null)
                        {
                            currentCaret.SetSnapshotPoint(newTextLocation, true /*updatePixelLocation*/);
                            currentCaret.PreferredCharacterPosition = newTextLocation.Character;
                            documentView.EnsureXOffsetInView(line.GetXOffsetFromCharacterIndex(newTextLocation.Character));
                        }

                        documentView.LayoutChanged -= layoutChanged;
                    };

                // Subscribe to the event
                documentView.LayoutChanged += layoutChanged;
            }
            else
            {
                currentCaret.SetSnapshotPoint(newTextLocation, true /*updatePixelLocation*/);
                currentCaret.PreferredCharacterPosition = newTextLocation.Character;
                documentView.EnsureXOffsetInView(line.GetXOffsetFromCharacterIndex(newTextLocation.Character));
            }
        }

        /// <summary>
        /// Moves the caret to the beginning of the first character on the first line of the document.
        /// </summary>
        public void MoveToStartOfDocument()
        {
            if (this.DocumentView == null || this.DocumentView.Document == null)
                return;

            EditorDocumentView documentView = this.DocumentView;
            TextDocument document = documentView.Document;
            TextDocumentSnapshot snapshot = document.CurrentSnapshot;

            Caret currentCaret = documentView.Caret;
            // The caret move waits for the layout caused by scrolling to the top. It then lands at
            // column 0 of the line at vertical offset 0.
            documentView.FirstVisibleLineNumber = 0;

            EventHandler<DocumentViewLayoutChangedEventArgs> layoutChanged = null;
            
            layoutChanged = (sender, args) =>
            {
                DocumentViewLine line = documentView.ViewLineFromVerticalOffset(0/*verticalOffset*/);
                TextLocation newTextLocation = new TextLocation(line.SnapshotLineInfo.LineIndex, 0);
                currentCaret.SetSnapshotPoint(newTextLocation, true /*updatePixelLocation*/);
                currentCaret.PreferredCharacterPosition = 0;

                documentView.LayoutChanged -= layoutChanged;
            };

            // Subscribe to the event
            documentView.LayoutChanged += layoutChanged;
        }

        /// <summary>
        /// Moves the caret to the beginning of the current line.
        /// </summary>
        public void MoveToStartOfLine()
        {
            if (this.DocumentView == null || this.DocumentView.Document == null)
                return;

            EditorDocumentView documentView = this.DocumentView;
            TextDocument document = documentView.Document;
            Caret currentCaret = documentView.Caret;

            DocumentViewLine line = documentView.ViewLineFromLineIndex(currentCaret.TextLocation.Line);

            if (line == null)
            {
                documentView.BringLineIntoView(currentCaret.TextLocation.Line, true /*softScroll*/);

                EventHandler<DocumentViewLayoutChangedEventArgs> layoutChanged = null;

                layoutChanged = (sender, args) =>
                {
                    line = documentView.ViewLineFromLineIndex(currentCaret.TextLocation.Line);

                    if (line != null)
                    {
                        currentCaret.SetSnapshotPoint(line.LineStartTextLocation, true/*updatePixelLocation*/);
                        currentCaret.PreferredCharacterPosition = 0;
                        documentView.EnsureXOffsetInView(line.GetXOffsetFromCharacterIndex(line.LineStartTextLocation.Character));
                    }

                    documentView.LayoutChanged -= layoutChanged;
                };

                // Subscribe to the event
                documentView.LayoutChanged += layoutChanged;
            }
            else
            {
                currentCaret.SetSnapshotPoint(line.LineStartTextLocation, true/*updatePixelLocation*/);
                currentCaret.PreferredCharacterPosition = 0;
                documentView.EnsureXOffsetInView(line.GetXOffsetFromCharacterIndex(line.LineStartTextLocation.Character));
            }
        }

        /// <summary>
        /// Moves the caret to the equivalent character on the first line of the page.
        /// </summary>
        public void MoveToTopOfPage()
        {
            this.MovePageUpDown(true, false, true);
        }

        /// <summary>
        /// Moves the caret to the next line up, adjusting the line offset if necessary.
        /// </summary>
        public void MoveUp()
        {
            this.MoveUpDown(true, false);
        }
        
        /// <summary>
        /// Pastes the contents of the Clipboard to the current caret location.
        /// </summary>
        public void Paste()
        {
            XamSyntaxEditor editor = this.SyntaxEditor;

			// If the document is null, we shouldn't try to paste. We also won't paste if the document is readonly.
			if (null == editor.Document)
				return;

			if (editor.Document.IsReadOnly)
				return;

            if (editor.ClipboardManager.ContainsText())
            {
                // Paste replaces the active view's selection: a selection is overwritten, and an
                // empty selection turns the paste into an insert at the caret.
                SyntaxEditorDataObject data = new SyntaxEditorDataObject(editor.ClipboardManager.GetText(), SyntaxEditorDataFormats.Text);
                ClipboardOperationExecutingEventArgs eventArgs = new ClipboardOperationExecutingEventArgs(ClipboardOperation.Paste, data);

                editor.RaiseClipboardOperationExecuting(eventArgs);

                if (!eventArgs.Cancel)
                {
                    this.EndCompositionIfActive();
                    editor.ActiveDocumentView.SelectionManager.SelectedText = data.GetData(SyntaxEditorDataFormats.Text) as string;

                    editor.RaiseClipboardOperationExecuted(new ClipboardOperationExecutedEventArgs(ClipboardOperation.Paste, data));
                }
            }
        }

		/// <summary>
		/// Redoes an action that has been previously rolled back.
		/// </summary>
		public void Redo()
		{
            XamSyntaxEditor editor = this.SyntaxEditor;

            // If the document is null, we shouldn't try to undo/redo. We also won't allow if the document is readonly.
            if (null == editor.Document)
                return;

            if (editor.Document.IsReadOnly)
                return;

            UndoManager undoManager = editor.Document.UndoManager;

            // Steps back or forward one unit per call. Nothing happens when there is nothing to
            // redo or the document is read-only.
            if (undoManager.CanRedo)
                undoManager.Redo(1);
		}

        /// <summary>
        /// Extends the current selection one unit down, adjusting the line offset if necessary.
        /// </summary>
        public void SelectDown()
        {
            this.MoveUpDown(false, true);
        }

        /// <summary>
        /// Selects the currently highlighted line's contents.
        /// </summary>
        public void SelectLine()
        {
            if (this.DocumentView == null || this.DocumentView.Document == null)
                return;

            EditorDocumentView documentView = this.DocumentView;
            TextDocument document = documentView.Document;
            Caret currentCaret = documentView.Caret;

            DocumentViewLine line = documentView.ViewLineFromLineIndex(currentCaret.TextLocation.Line);

            if (line == null)
            {
                documentView.BringLineIntoView(currentCaret.TextLocation.Line, true /*softScroll*/);

                EventHandler<DocumentViewLayoutChangedEventArgs> layoutChanged = null;

                layoutChanged = (sender, args) =>
                    {
                        line = documentView.ViewLineFromLineIndex(currentCaret.TextLocation.Line);

                        if (line != null)
                        {
                            // The start is set before the end, so the caret finishes at the line
                            // end.
                            this.SelectionStart = SnapshotPoint.FromTextLocation(line.LineStartTextLocation, document.CurrentSnapshot);
                            this.SelectionEnd = SnapshotPoint.FromTextLocation(line.LineEndTextLocation, document.CurrentSnapshot);
                        }

                        documentView.LayoutChanged -= layoutChanged;
                    };

                // Subscribe to the event
                documentView.LayoutChanged += layoutChanged;
            }
            else
            {
                this.SelectionStart = SnapshotPoint.FromTextLocation(line.LineStartTextLocation, document.CurrentSnapshot);
                this.SelectionEnd = SnapshotPoint.FromTextLocation(line.LineEndTextLocation, document.CurrentSnapshot);
            }
        }

        /// <summary>
        /// Selects the current view beginning from the current <see cref="SelectionEnd"/> to the character one unit past it. In LTR languages, this is considered "to the right".
        /// </summary>
        public void SelectNextCharacter()
        {
            this.MoveLeftRight(false, false, true);
        }

		/// <summary>
		/// Selects the current view beginning from the current <see cref="SelectionEnd"/> all the way to the end of the next word.
		/// </summary>
		public void SelectNextWord()
		{
			this.MoveLeftRight(false, true, true);
		}

        /// <summary>
        /// Extends the current selection one page down, adjusting the line offset if necessary.
        /// </summary>
        public void SelectPageDown()
        {
            this.MovePageUpDown(false, true, false);
        }

        /// <summary>
        /// Extends the current selection one page up, adjusting the line offset if necessary.
        /// </summary>
        public void SelectPageUp()
        {
            this.MovePageUpDown(true, true, false);
        }

        /// <summary>
        /// Selects the current view beginning from the current <see cref="SelectionEnd"/> to the character one unit before it. In LTR languages, this is considered "to the left".
        /// </summary>
        public void SelectPreviousCharacter()
        {
            this.MoveLeftRight(true, false, true);
        }

		/// <summary>
		/// Selects the current view beginning from the current <see cref="SelectionEnd"/> all the way to the previous word.
		/// </summary>
		public void SelectPreviousWord()
		{
			this.MoveLeftRight(true, true, true);
		}

        /// <summary>
        /// Selects the contents between the current caret location and the end of the last character on this page.
        /// </summary>
        public void SelectToBottomOfPage()
        {
            this.MovePageUpDown(false, true, true);
        }

		/// <summary>
		/// Selects the contents between the current caret location and the end of the last line of the document.
		/// </summary>
		public void SelectToEndOfDocument()
		{
            if (this.DocumentView == null || this.DocumentView.Document == null)
                return;

            EditorDocumentView documentView = this.DocumentView;
            TextDocument document = documentView.Document;
            Caret currentCaret = documentView.Caret;

            TextDocumentSnapshot snapshot = document.CurrentSnapshot;
            int lastLineIndex = snapshot.LineCount - 1;
            DocumentViewLine line = documentView.ViewLineFromLineIndex(lastLineIndex);

            if (line == null)
            {
                documentView.BringLineIntoView(lastLineIndex, true /*softScroll*/);

                EventHandler<DocumentViewLayoutChangedEventArgs> layoutChanged = null;

                layoutChanged = (sender, args) =>
                {
                    line = documentView.ViewLineFromLineIndex(lastLineIndex);

                    if (line != null)
                    {
                        SelectionEnd = SnapshotPoint.FromTextLocation(line.LineEndTextLocation, document.CurrentSnapshot);
                    }

                    currentCaret.PreferredCharacterPosition = currentCaret.TextLocation.Character;
                    documentView.LayoutChanged -= layoutChanged;
                };

                // Subscribe to the event
                documentView.LayoutChanged += layoutChanged;
            }
            else
            {
                this.SelectionEnd = SnapshotPoint.FromTextLocation(line.LineEndTextLocation, document.CurrentSnapshot);
                currentCaret.PreferredCharacterPosition = currentCaret.TextLocation.Character;
            }
		}
        
		/// <summary>
		/// Selects the contents between the current caret location and the end of the current line. 
		/// </summary>
        public void SelectToEndOfLine()
        {
            if (this.DocumentView == null || this.DocumentView.Document == null)
                return;

            EditorDocumentView documentView = this.DocumentView;
            TextDocument document = documentView.Document;
            Caret currentCaret = documentView.Caret;

            DocumentViewLine line = documentView.ViewLineFromLineIndex(currentCaret.TextLocation.Line);

            if (line == null)
            {
                documentView.BringLineIntoView(currentCaret.TextLocation.Line, true /*softScroll*/);

                EventHandler<DocumentViewLayoutChangedEventArgs> layoutChanged = null;

                layoutChanged = (sender, args) =>
                    {
                        line = documentView.ViewLineFromLineIndex(currentCaret.TextLocation.Line);

                        if (line != null)
                        {
                            SelectionEnd = SnapshotPoint.FromTextLocation(line.LineEndTextLocation, document.CurrentSnapshot);
                        }

                        currentCaret.PreferredCharacterPosition = currentCaret.TextLocation.Character;
                        documentView.LayoutChanged -= layoutChanged;
                    };

                // Subscribe to the event
                documentView.LayoutChanged += layoutChanged;
            }
            else
            {
                this.SelectionEnd = SnapshotPoint.FromTextLocation(line.LineEndTextLocation, document.CurrentSnapshot);
                currentCaret.PreferredCharacterPosition = currentCaret.TextLocation.Character;
            }
        }

        /// <summary>
        /// Selects the contents between the current caret location and the first character that this not whitespace. 
        /// </summary>
        public void SelectToFirstNonWhitespaceOnLine()
        {
            if (this.DocumentView == null || this.DocumentView.Document == null)
                return;

            EditorDocumentView documentView = this.DocumentView;
            TextDocument document = documentView.Document;
            Caret currentCaret = documentView.Caret;
            // Same toggle as MoveToFirstNonWhitespaceOnLine, but only SelectionEnd moves, so the
            // anchor stays.
            TextLocation firstNonWhitespaceLocation = SyntaxEditorUtilities.GetLocationOfFirstNonWhitespaceTokenOnLine(document.CurrentSnapshot, currentCaret.TextLocation.Line);
            TextLocation newTextLocation;

            if (currentCaret.TextLocation.Character == firstNonWhitespaceLocation.Character)
            {
                newTextLocation = new TextLocation(currentCaret.TextLocation.Line, 0);
            }
            else
            {
                newTextLocation = firstNonWhitespaceLocation;
            }

            DocumentViewLine line = documentView.ViewLineFromLineIndex(currentCaret.TextLocation.Line);

            if (line == null)
            {
                documentView.BringLineIntoView(currentCaret.TextLocation.Line, true /*softScroll*/);

                EventHandler<DocumentViewLayoutChangedEventArgs> layoutChanged = null;

                layoutChanged = (sender, args) =>
                    {
                        line = documentView.ViewLineFromLineIndex(currentCaret.TextLocation.Line);

                        if (line != null)
                        {
                            this.SelectionEnd = SnapshotPoint.FromTextLocation(newTextLocation, document.CurrentSnapshot);
                        }

                        currentCaret.PreferredCharacterPosition = currentCaret.TextLocation.Character;
                        documentView.LayoutChanged -= layoutChanged;
                    };

                // Subscribe to the event
                documentView.LayoutChanged += layoutChanged;
            }
            else
            {
                this.SelectionEnd = SnapshotPoint.FromTextLocation(newTextLocation, document.CurrentSnapshot);
                currentCaret.PreferredCharacterPosition = currentCaret.TextLocation.Character;
            }
        }

		/// <summary>
		/// Selects the contents between the current caret location and the beginning of the first character on this document.
		/// </summary>
        public void SelectToStartOfDocument()
        {
            if (this.DocumentView == null || this.DocumentView.Document == null)
                return;

            EditorDocumentView documentView = this.DocumentView;
            TextDocument document = documentView.Document;
            Caret currentCaret = documentView.Caret;

            DocumentViewLine line = documentView.ViewLineFromLineIndex(0);

            if (line == null)
            {
                documentView.BringLineIntoView(0 /*lineIndex*/, true /*softScroll*/);

                EventHandler<DocumentViewLayoutChangedEventArgs> layoutChanged = null;

                layoutChanged = (sender, args) =>
                {
                    line = documentView.ViewLineFromLineIndex(0);

                    if (line != null)
                    {
		                this.SelectionEnd = SnapshotPoint.FromTextLocation(new TextLocation(0, 0), document.CurrentSnapshot);
					}

		            currentCaret.PreferredCharacterPosition = currentCaret.TextLocation.Character;
                    documentView.LayoutChanged -= layoutChanged;
                };

                // Subscribe to the event
                documentView.LayoutChanged += layoutChanged;
            }
			else
			{
				this.SelectionEnd = SnapshotPoint.FromTextLocation(new TextLocation(0, 0), document.CurrentSnapshot);
				currentCaret.PreferredCharacterPosition = currentCaret.TextLocation.Character;
			}
        }

		/// <summary>
		/// Selects the contents between the current caret location and the beginning of the first character on this line.
		/// </summary>
        public void SelectToStartOfLine()
        {
            if (this.DocumentView == null || this.DocumentView.Document == null)
                return;

            EditorDocumentView documentView = this.DocumentView;
            TextDocument document = documentView.Document;
            Caret currentCaret = documentView.Caret;
            DocumentViewLine line = documentView.ViewLineFromLineIndex(currentCaret.TextLocation.Line);

            if (line == null)
            {
                documentView.BringLineIntoView(currentCaret.TextLocation.Line, true /*softScroll*/);

                EventHandler<DocumentViewLayoutChangedEventArgs> layoutChanged = null;

                layoutChanged = (sender, args) =>
                    {
                        line = documentView.ViewLineFromLineIndex(currentCaret.TextLocation.Line);

                        if (line != null)
                        {
                            this.SelectionEnd = SnapshotPoint.FromTextLocation(line.LineStartTextLocation, document.CurrentSnapshot);
                        }

                        currentCaret.PreferredCharacterPosition = currentCaret.TextLocation.Character;
                        documentView.LayoutChanged -= layoutChanged;
                    };

                // Subscribe to the event
                documentView.LayoutChanged += layoutChanged;
            }
            else
            {
                this.SelectionEnd = SnapshotPoint.FromTextLocation(line.LineStartTextLocation, document.CurrentSnapshot);
                currentCaret.PreferredCharacterPosition = currentCaret.TextLocation.Character;
            }
        }

        /// <summary>
        /// Selects the contents between the current caret location and the first character on this page.
        /// </summary>
        public void SelectToTopOfPage()
        {
            this.MovePageUpDown(true, true, true);
        }

        /// <summary>
        /// Extends the current selection one unit up, adjusting the line offset if necessary.
        /// </summary>
        public void SelectUp()
        {
            this.MoveUpDown(true, true);
        }

		/// <summary>
		/// Undoes the previous action on the current <see cref="EditorDocumentView"/>.
		/// </summary>
		public void Undo()
		{
            XamSyntaxEditor editor = this.SyntaxEditor;

            // If the document is null, we shouldn't try to undo/redo. We also won't allow if the document is readonly.
            if (null == editor.Document)
                return;

            if (editor.Document.IsReadOnly)
                return;

            UndoManager undoManager = editor.Document.UndoManager;

            if (undoManager.CanUndo)
                undoManager.Undo(1);
		}

		#endregion // Public Methods
		
		#region Internal Methods

        /// <summary>
        /// Passing true collapses the start onto the end and keeps the caret where it is. Because
        /// the SelectionStart setter raises no SelectionChanged, every notification is raised
        /// explicitly. Passing false collapses the end onto the start, and the SelectionEnd setter
        /// moves the caret there.
        /// </summary>
        internal void CancelCurrentSelection(bool preserveCaretPosition)
        {
            if (preserveCaretPosition)
            {
                this.SelectionStart = this.SelectionEnd;
                RaiseAllNotificationsHelper();
                return;
            }

            this.SelectionEnd = this.SelectionStart;
        }

        internal static bool GetIsTextAreaPointInSelection(Point pointInTextAreaCoordinates, EditorDocumentView documentView)
        {
            SnapshotPoint snapshotPoint = documentView.SnapshotPointFromScreenPoint(pointInTextAreaCoordinates);
            return GetIsSnapshotPointInSelection(snapshotPoint, documentView);
        }

        /// <summary>
        /// Both ends are inclusive, so a point on either boundary counts as selected. With an empty
        /// selection, the caret position itself counts as inside.
        /// </summary>
        internal static bool GetIsSnapshotPointInSelection(SnapshotPoint snapshotPoint, EditorDocumentView documentView)
        {
            return snapshotPoint.Position >= documentView.SelectionManager.SelectionStartNormalized.Position
                && snapshotPoint.Position <= documentView.SelectionManager.SelectionEndNormalized.Position;
        }

        /// <summary>
        /// The margin flag is stored before ProcessMouseDownPoint, which reads it. Capturing the
        /// mouse keeps MouseMove and button-up arriving while the pointer is outside the presenter,
        /// which the auto-scroll timer depends on.
        /// </summary>
        internal void OnMouseLeftButtonDown(MouseButtonEventArgs e, bool mouseDownOriginatedInLineNumberMargin)
        {
            _mouseIsDown = true;
            _mouseDownPointInTextAreaCoordinates = e.GetPosition(this.DocumentView.Presenter.TextArea);
            _mouseDownOriginatedInLineNumberMargin = mouseDownOriginatedInLineNumberMargin;

            this.ProcessMouseDownPoint(_mouseDownPointInTextAreaCoordinates);
            this.DocumentView.Presenter.CaptureMouse();
        }

        internal void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // Stops auto-scroll and releases capture whether or not a drag took place.
            _mouseIsDown = false;
            this.IsMouseSelectionInProgress = false;
            this.Timer.Stop();
            this.DocumentView.Presenter.ReleaseMouseCapture();

            // If we are in composition and have made a selection,
            // we need to end composition and preserve our selection boundaries.
            EditorDocumentView documentView = this.DocumentView;
            if (documentView.ImeEditorHelperState.IsInComposition && this.SelectionLength > 0)
            {
                // The boundaries are kept as integer offsets because ending the composition
                // produces a new snapshot. They are rebuilt against the current snapshot
                // afterwards.
                int startPos = (int)this.SelectionStart;
                int endPos = (int)this.SelectionEnd;

                documentView.ForceImeCompositionEnd();

                this.SelectionStart = new SnapshotPoint(documentView.CurrentSnapshot, startPos);
                this.SelectionEnd = new SnapshotPoint(documentView.CurrentSnapshot, endPos);
            }
        }

        internal void OnMouseMove(MouseEventArgs e)
        {
            if (_mouseIsDown)
            {
                EditorDocumentView documentView = this.DocumentView;
                EditorDocumentViewTextArea textArea = documentView.Presenter.TextArea;
                Point currentMousePointInTextAreaCoordinates = e.GetPosition(textArea);
                _lastMouseMovePointInTextAreaCoordinates = currentMousePointInTextAreaCoordinates;

                // Inside the text area, or level with it when the drag began in the line-number
                // margin, the end follows the pointer directly and auto-scroll stops. Outside it,
                // the timer takes over.
                if (textArea.ContainsPoint(currentMousePointInTextAreaCoordinates) || (_mouseDownOriginatedInLineNumberMargin && textArea.ContainsY(currentMousePointInTextAreaCoordinates)))
                {
                    if (this.Timer.IsEnabled)
                    {
                        this.Timer.Stop();
                    }

                    TextLocation newTextLocation = documentView.TextLocationFromScreenPoint(currentMousePointInTextAreaCoordinates);

                    if (_mouseDownOriginatedInLineNumberMargin)
                    {
                        newTextLocation = new TextLocation(newTextLocation.Line, 0);

                        if (newTextLocation.Line >= this.SelectionStart.GetTextLocation().Line)
                        {
                            if (newTextLocation.Line < documentView.CurrentSnapshot.LineCount - 1)
                            {
                                newTextLocation = new TextLocation(newTextLocation.Line + 1, 0);
                            }
                            else
                            {
                                newTextLocation = SyntaxEditorUtilities.EnsureTextLocationIsValid(documentView.CurrentSnapshot, new TextLocation(newTextLocation.Line, Int32.MaxValue)); 
                            }
                        }
                        else
                        {
                            newTextLocation = new TextLocation(newTextLocation.Line, 0);
                        }
                    }
                    this.SelectionEnd = SnapshotPoint.FromTextLocation(newTextLocation, documentView.CurrentSnapshot);
                    // A drag resets the preferred column, so a following up or down move keeps the
                    // column where the drag ended.
                    documentView.Caret.PreferredCharacterPosition = documentView.Caret.TextLocation.Character;
                }
                else if ((textArea.ContainsY(currentMousePointInTextAreaCoordinates) && !textArea.ContainsX(currentMousePointInTextAreaCoordinates)) || textArea.IsPointAbove(currentMousePointInTextAreaCoordinates) || textArea.IsPointBelow(currentMousePointInTextAreaCoordinates))
                {
                    // With the pointer beside, above or below the text area, the timer is started
                    // once. Each tick then scrolls and extends the selection.
                    if (!this.Timer.IsEnabled)
                    {
                        this.Timer.Start();
                    }
                }

                // Set on every move while the button is down, even if the selection did not
                // change.
                this.IsMouseSelectionInProgress = true;
            }
        }

        internal void ProcessMouseDownPoint(Point pointInTextAreaCoordinates)
        {
            // A press that starts in the line-number margin leaves the selection untouched here;
            // the whole-line drag rules in OnMouseMove and OnTimerTick take over.
            if (_mouseDownOriginatedInLineNumberMargin)
                return;

            _suppressPropertyChangedNotifications = true;
            _suppressSelectionChangedEvents = true;

            try
            {
                // The chained assignment sets SelectionEnd first, which moves the caret to the
                // clicked point, and then collapses SelectionStart onto that same point. Both
                // setters run with notifications and SelectionChanged suppressed; the helper call
                // then raises them once.
                this.SelectionStart = this.SelectionEnd = DocumentView.SnapshotPointFromScreenPoint(pointInTextAreaCoordinates);
                RaiseAllNotificationsHelper();
            }
            finally
            {
                _suppressPropertyChangedNotifications = false;
                _suppressSelectionChangedEvents = false;
            }
        }

        /// <summary>
        /// Only SelectionEnd is compared, so a change to SelectionStart alone raises no
        /// SelectionChanged. The view is notified before the editor.
        /// </summary>
        internal void RaiseSelectionChangedEvents()
        {
            if (this.SelectionEnd != _lastEventSnapshotPoint)
            {
                this.DocumentView.RaiseSelectionChanged(new SyntaxEditorSelectionChangedEventArgs(this.DocumentView));
                this.SyntaxEditor.RaiseSelectionChanged(new SyntaxEditorSelectionChangedEventArgs(this.DocumentView));
                _lastEventSnapshotPoint = this.SelectionEnd;
            }
        }

        /// <summary>
        /// Setting the end to 0 before the start makes the last assignment a real change to
        /// SelectionEnd in every case, including when 0..Length was already selected. As a result,
        /// the caret always lands at the document end and SelectionChanged is raised.
        /// </summary>
        internal void SelectAll()
        {
            TextDocumentSnapshot snapshot = this.DocumentView.Document.CurrentSnapshot;

            // Collapse the selection at the start of the document first, then
            // extend the end of the selection to the end of the document.
            SnapshotPoint zeroPoint = new SnapshotPoint(snapshot, 0);
            this.SelectionEnd = zeroPoint;
            this.SelectionStart = zeroPoint;
            this.SelectionEnd = new SnapshotPoint(snapshot, snapshot.Length);
        }

        // Translates the start/end points to the current snapshot after performing
        // a complex operation on the document (e.g. Replace All via the UI).
        internal void TranslateStartEndPointsToCurrentSnapshot()
        {
            // Writes the fields directly instead of going through the setters, so translating
            // after an edit neither moves the caret nor raises per-boundary events. A boundary
            // whose snapshot is not compatible with the current one is left as it is.
            TextDocumentSnapshot currentSnapshot = this.DocumentView.CurrentSnapshot;

            if (_selectionStart.Snapshot.IsCompatibleWith(currentSnapshot))
            {
                // Negative tracking keeps a point in front of text inserted exactly at it. The
                // start keeps its place this way during line indenting, and while a forward
                // selection is preserved, so text inserted at the start ends up inside the
                // selection.
                if (this.DocumentView.IsLineIndentingInProgress || (_preserveSelectionOnSelectedTextSet && !_isNormalized))
                    _selectionStart = _selectionStart.TranslateTo(currentSnapshot, PointTrackingMode.Negative);
                else
                    _selectionStart = _selectionStart.TranslateTo(currentSnapshot);
            }
 
            if (_selectionEnd.Snapshot.IsCompatibleWith(currentSnapshot))
            {
                // The end normally tracks positively, so text inserted at it falls inside the
                // selection. While a backward selection is preserved, the end is the lower
                // boundary, so it tracks negatively to the same effect.
                _selectionEnd = _selectionEnd.TranslateTo(currentSnapshot, _preserveSelectionOnSelectedTextSet && _isNormalized ? PointTrackingMode.Negative : PointTrackingMode.Positive);
            }

            // The suppression covers only the normalized-location notices raised by
            // UpdateNormalizedLocations. The finally block clears the flag even if that call
            // throws.
            _suppressPropertyChangedNotifications = true;
            try
            {
                this.UpdateNormalizedLocations();
            }
            finally
            {
                _suppressPropertyChangedNotifications = false;
            }
        }

        /// <summary>
        /// Caret-driven update. It collapses the selection onto the caret without moving the caret
        /// again, and raises one batch of notifications instead of one per boundary.
        /// </summary>
        internal void UpdateSelectionWithCaretLocation()
        {
            _bypassCaretPositionUpdates = true;
            _suppressPropertyChangedNotifications = true;
            _suppressSelectionChangedEvents = true;

            try
            {
                // The assignment writes _selectionStart first and then SelectionEnd. If the end
                // already sits at the caret, the setter sees no change and skips
                // UpdateNormalizedLocations, so the explicit call below keeps the normalized pair
                // in step with the new start.
                this.SelectionEnd = _selectionStart = DocumentView.Caret.SnapshotPoint;
                // RaiseAllNotificationsHelper ignores the suppression flags, so SelectionStart,
                // SelectionEnd and SelectionChanged are raised exactly once here.
                RaiseAllNotificationsHelper();
                
                this.UpdateNormalizedLocations();
            }
            finally
            {
                _bypassCaretPositionUpdates = false;
                _suppressPropertyChangedNotifications = false;
                _suppressSelectionChangedEvents = false;
            }
        }

		#endregion // Internal Methods	
        
		#region Private Methods

        /// <summary>
        /// With no selection, the character after the caret is converted and the caret then moves
        /// past it; at the document end nothing changes. With a selection, the converted text
        /// replaces it and the selection stays. ToUpper and ToLower use the current culture.
        /// </summary>
        private void ChangeCaseOfSelectedText(bool toUpper)
        {
            if (this.DocumentView == null || this.DocumentView.Document == null)
                return;

            if (this.DocumentView.Document.IsReadOnly)
                return;

            if (this.SelectionLength == 0)
            {
                // True while at least one character follows the caret. For example, with length
                // 10, a caret at 9 converts the character at 9, while a caret at 10 does nothing.
                if (this.SelectionStart.Position + 1 <= this.SelectionStart.Snapshot.Length)
                {
                    this.SelectionEnd = this.SelectionStart + 1;

                    // Note: We need to preserve the state of the selection since we're not allowing the action to collapse it, so we're using a seperate Set
                    // method which will only set the selected text, not the selection
                    this.SetSelectedText((toUpper ? this.SelectedText.ToUpper() : this.SelectedText.ToLower()), false/*preserveSelection*/);
                    // Collapsing onto the end leaves the caret after the converted character.
                    this.SelectionStart = this.SelectionEnd;
                }
            }
            else
            {
                this.SetSelectedText((toUpper ? this.SelectedText.ToUpper() : this.SelectedText.ToLower()), true/*preserveSelection*/);
            }
        }

		/// <summary>
		/// Handles deleting a character.
		/// </summary>
		/// <param name="previous">True to delete the character before the caret position, or false to delete the character after the caret position.</param>
        private void DeleteCharacterHelper(bool previous)
        {
            if (this.DocumentView == null || this.DocumentView.Document == null)
                return;

            EditorDocumentView documentView = this.DocumentView;
            TextDocument document = documentView.Document;
            Caret caret = documentView.Caret;

            if (document.IsReadOnly)
                return;

            // A non-empty selection is deleted instead of a single character, in either direction.
            if (this.SelectionLength > 0)
            {
                this.SelectedText = "";
                return;
            }

            TextDocumentSnapshot currentSnapshot = document.CurrentSnapshot;

            // This updates the caret
            if (caret.SnapshotPoint.Snapshot.Version.VersionNumber != currentSnapshot.Version.VersionNumber)
                caret.SnapshotPoint = caret.SnapshotPoint.TranslateTo(currentSnapshot);

            SnapshotLineInfo snapshotLineInfo = currentSnapshot.LineFromIndex(caret.TextLocation.Line);

            if (previous)
            {
                TextLocation currentTextLocation = caret.TextLocation;

                // Backspace at column 0 removes the previous line's line ending, which may be one
                // or two characters. For example, a line starting at offset 40 with a CR LF before
                // it deletes offsets 38 and 39, joining the two lines. At (0,0) nothing is
                // deleted.
                if (currentTextLocation.Character == 0)
                {
                    if (currentTextLocation.Line != 0)
                    {
                        SnapshotLineInfo previousLine = currentSnapshot.LineFromIndex(currentTextLocation.Line - 1);
                        Token lastToken = previousLine.GetTokenAtIndex(previousLine.TokenCount - 1, true);

                        // Note: This is different from how WPF behaves, since if we're backspacing and we're at the first column of a line,
                        // we actually delete back into the previous line. They almost always keep the last line ending of line
                        // N, and just connect the contents of line N + 1 to the end of line N.
                        int lastLineEnding = lastToken.LexerToken.NewLineCharCount;

                        // OverallOffset + Character is the caret's document offset, with Character
                        // being 0 here. Math.Max keeps the start offset from going below 0.
                        SyntaxEditorUtilities.ReplaceTextHelper(documentView, document, caret.SnapshotPoint, string.Empty, Math.Max(0, snapshotLineInfo.OverallOffset + currentTextLocation.Character - lastLineEnding), lastLineEnding);

                        return;
                    }
                }
                else
                {
                    SyntaxEditorUtilities.ReplaceTextHelper(documentView, document, caret.SnapshotPoint, string.Empty, Math.Max(0, snapshotLineInfo.OverallOffset + currentTextLocation.Character - 1), 1);
                    return;
                }

                return;
            }

            // Forward delete removes one character at the caret offset.
            SyntaxEditorUtilities.ReplaceTextHelper(documentView, document, caret.SnapshotPoint, string.Empty, Math.Max(0, snapshotLineInfo.OverallOffset + caret.TextLocation.Character), 1);
        }

        /// <summary>
        /// Handles deleting a word.
        /// </summary>
        /// <param name="previous">True to delete the character before the caret position, or false to delete the character after the caret position.</param>
        private void DeleteWordHelper(bool previous)
        {
            if (this.DocumentView == null || this.DocumentView.Document == null)
                return;

            EditorDocumentView documentView = this.DocumentView;
            TextDocument document = documentView.Document;

            if (document.IsReadOnly)
                return;

            if (this.SelectionLength > 0)
            {
                this.SelectedText = "";
                return;
            }

            Caret caret = documentView.Caret;
            TextDocumentSnapshot snapshot = document.CurrentSnapshot;
            TextLocation currentTextLocation = caret.TextLocation;
            TextSpan wordSpan = SyntaxEditorUtilities.GetSpanOfWordOrTokenAtLocation(snapshot, currentTextLocation);

            // To support proper behavior in RTL languages, the length to delete must be computed on the right side of the current text location.
            // This will effectively be the same computation for a left-to-right language, but will be reversed for a RTL language.
            if(!previous)
            {
                // Deletes from the caret to the end of the word or token around it. For example, a
                // word spanning 10..15 with the caret at 13 deletes 2 characters.
                int lengthToDelete = wordSpan.End - caret.SnapshotPoint.Position;
                SyntaxEditorUtilities.ReplaceTextHelper(documentView, document, caret.SnapshotPoint, string.Empty, caret.SnapshotPoint.Position, lengthToDelete);
            }

            else
            {
                int lengthToDelete = 0;

                // With the caret at the start of a word, the word before it is deleted instead. At
                // column 0, that means the previous line's last word together with its line
                // ending. At (0,0) nothing is deleted.
                if (caret.SnapshotPoint.Position == wordSpan.Start)
                {
                    TextDocumentSnapshot currentSnapshot = snapshot;
                    currentSnapshot.LineFromIndex(caret.TextLocation.Line);


                    if (currentTextLocation.Character == 0)
                    {
                        if (currentTextLocation.Line != 0)
                        {
                            SnapshotLineInfo previousLine = document.CurrentSnapshot.LineFromIndex(currentTextLocation.Line - 1);
                            int lastLineEnding = previousLine.GetTokenAtIndex(previousLine.TokenCount - 1, true).LexerToken.NewLineCharCount;

                            // The last character of the previous line, or column 0 when that line
                            // is empty, decides which word is removed.
                            TextLocation previousLineTextLocation = new TextLocation(previousLine.LineIndex, Math.Max(0, previousLine.TextLength - 1));
                            TextSpan previousWordSpan = SyntaxEditorUtilities.GetSpanOfWordOrTokenAtLocation(currentSnapshot, previousLineTextLocation);
                            // For example, a last word at offsets 20..23 followed by a 2-character
                            // line ending deletes 5 characters from offset 20.
                            lengthToDelete = lastLineEnding + previousWordSpan.Length;
                            SyntaxEditorUtilities.ReplaceTextHelper(documentView, document, caret.SnapshotPoint, string.Empty, previousWordSpan.Offset, lengthToDelete);
                            return;
                        }
                    }
                    else
                    {
                        TextLocation previousTextLocation = new TextLocation(currentTextLocation.Line, currentTextLocation.Character - 1);
                        TextSpan previousWordSpan = SyntaxEditorUtilities.GetSpanOfWordOrTokenAtLocation(currentSnapshot, previousTextLocation);
                        lengthToDelete = previousWordSpan.Length;
                        SyntaxEditorUtilities.ReplaceTextHelper(documentView, document, caret.SnapshotPoint, string.Empty, previousWordSpan.Offset, lengthToDelete);
                        return;
                    }
                }
                else
                {
                    // With the caret inside a word, text is deleted from the word start up to the
                    // caret. For example, a word starting at 10 with the caret at 13 deletes 3
                    // characters from offset 10.
                    lengthToDelete = caret.SnapshotPoint.Position - wordSpan.Start;
                    SyntaxEditorUtilities.ReplaceTextHelper(documentView, document, caret.SnapshotPoint, string.Empty, caret.SnapshotPoint.Position - lengthToDelete, lengthToDelete);
                }
            }
        }

        /// <summary>
        /// Ending the composition produces a new snapshot. The selection is saved as offsets and
        /// re-applied to that snapshot, so the caller acts on the same range.
        /// </summary>
        private void EndCompositionIfActive()
        {
            if (this.DocumentView.ImeEditorHelperState.IsInComposition)
            {
                EditorDocumentView documentView = this.DocumentView;
                int startPos = (int)this.SelectionStart;
                 int endPos = (int)this.SelectionEnd;

                 documentView.ForceImeCompositionEnd();

                this.SelectionStart = new SnapshotPoint(documentView.CurrentSnapshot, startPos);
                this.SelectionEnd = new SnapshotPoint(documentView.CurrentSnapshot, endPos);
             }
        }

        private void EnsureSelectionEndCharacterIsInView()
        {
            // Queued on the dispatcher instead of running inside the setter. It reads
            // _selectionEnd when it runs, not when it was queued.
            this.SyntaxEditor.Dispatcher.BeginInvoke(new Action(() =>
            {
                DocumentViewBase documentView = this.DocumentView;
                DocumentViewLine line = documentView.ViewLineFromLineIndex(_selectionEnd.GetTextLocation().Line);

                if (line != null)
                {
					documentView.EnsureCharacterInView(line, _selectionEnd.GetTextLocation().Character, PointTrackingMode.Positive);
                }
            }));
        }

        private int GetPixelsToScrollFromDistance(double distance)
        {
            if (distance < 30d)
                return 1;

            if (distance < 50d)
                return 2;

            if (distance < 70d)
                return 3;

            if (distance < 100d)
                return 4;

            return 5;
        }

        /// <summary>
        /// Lines scrolled per tick, by distance in pixels past the edge: under 30 gives 1, under 50
        /// gives 3, under 70 gives 5, under 100 gives 7, and anything else gives 10. For example,
        /// 45 px below the area scrolls 3 lines every 100 ms.
        /// </summary>
        private int GetLinesToScrollFromDistance(double distance)
        {
            if (distance < 30d)
                return 1;

            if (distance < 50d)
                return 3;

            if (distance < 70d)
                return 5;

            if (distance < 100d)
                return 7;

            return 10;
        }

		private void MoveLeftRight(bool moveLeft, bool moveByWord, bool select)
		{
            if (this.DocumentView == null || this.DocumentView.Document == null)
                return;

            EditorDocumentView documentView = this.DocumentView;
            TextDocument document = documentView.Document;
			Caret caret = documentView.Caret;

			// The increment is the number of characters to step: 1 normally, or the line-ending
			// length when crossing a line boundary. For example, moving left from column 0 across
			// a CR LF gives -2.
			int increment = moveLeft ? -1 : 1;
			TextLocation currentTextLocation = caret.TextLocation;

			if (increment == -1)
			{
				if (currentTextLocation.Character == 0)
				{
					if (currentTextLocation.Line != 0)
					{
						SnapshotLineInfo previousLine = document.CurrentSnapshot.LineFromIndex(currentTextLocation.Line - 1);
						Token lastToken = previousLine.GetTokenAtIndex(previousLine.TokenCount - 1, true);
						increment = -1 * lastToken.LexerToken.NewLineCharCount;
					}
				}
			}
			else
			{
				SnapshotLineInfo snapshotLineInfo = document.CurrentSnapshot.LineFromIndex(currentTextLocation.Line);
				Token lastToken = snapshotLineInfo.GetTokenAtIndex(snapshotLineInfo.TokenCount - 1, true);

                // Moving right from the offset where the line's last token starts steps over that
                // token's line-ending characters in one move. If that count is 0, the increment is
                // 0 and the helper does nothing.
                if (increment == 1 && document.CurrentSnapshot.OffsetFromLocation(currentTextLocation) == lastToken.OverallOffset)
                    increment = lastToken.LexerToken.NewLineCharCount;
			}

			// When the caret line is not in view, the move runs after the next layout, so a view
			// line exists for scrolling the new column into view.
			if (!documentView.GetIsLineInView(currentTextLocation.Line, false))
			{
				documentView.BringLineIntoView(currentTextLocation.Line, true);

				EventHandler<DocumentViewLayoutChangedEventArgs> layoutChanged = null;
				layoutChanged = (sender, args) => 
					{
						this.MoveLeftRightHelper(document, increment, caret, moveByWord, select);						
						documentView.LayoutChanged -= layoutChanged;
					};
				documentView.LayoutChanged += layoutChanged;
			}
			else
			{
				this.MoveLeftRightHelper(document, increment, caret, moveByWord, select);
			}
		}

		private void MoveLeftRightHelper(TextDocument document, int increment, Caret caret, bool moveByWord, bool select)
		{
			if (increment == 0)
				return;

			// A plain arrow key with a selection only collapses it: left collapses onto the lower
			// boundary and right onto the upper one, with no further caret movement.
			if (!moveByWord && !select && this.SelectionLength > 0)
			{
				// If we're moving back, and the selection is nonempty, then just stop where our selection begins
				// otherwise, move to where our selection ends
				// RaiseAllNotificationsHelper is called so the selection related UI gets updated
				if (increment < 0)
				{
					if (this.IsNormalized)
					{
						this.SelectionStart = this.SelectionEnd;
						RaiseAllNotificationsHelper();
					}
					else
					{
						this.CancelCurrentSelection(false/*preserveCaretPosition*/);
					}
				}
				else
				{
					if (this.IsNormalized)
					{
						this.CancelCurrentSelection(false/*preserveCaretPosition*/);
					}
					else
					{
						this.SelectionStart = this.SelectionEnd;
						RaiseAllNotificationsHelper();
					}
				}

				return;
			}

			if (!moveByWord & select)
			{
				// If we're selecting text and just making this adjustment, then do just the SelectionEnd
				this.SelectionEnd = SyntaxEditorUtilities.NewSnapshotPointFromOldSnapshotPointAddingCharacters(document.CurrentSnapshot, this.SelectionEnd, increment);
			}
			else
			{
				if (moveByWord)
				{
					TextLocation nextLocation = SyntaxEditorUtilities.GetAdjacentTokenOrWordLocation(document.CurrentSnapshot, this.SelectionEnd.GetTextLocation(), increment > 0 ? true : false);

                    // Since we're manipulating the caret which might precede the selection end prior to setting the selection end we'll manipulate the selection first.
                    //
                    if (!select)
                    {
                        if (this.SelectionLength > 0)
                            this.CancelCurrentSelection(true/*preserveCaretPosition*/);

                        caret.Move(nextLocation.Line - caret.TextLocation.Line, nextLocation.Character - caret.TextLocation.Character, false, true);
                    }
                    else
                    {
                        this.SelectionEnd = SnapshotPoint.FromTextLocation(nextLocation, document.CurrentSnapshot);
                    }
				}
				else if (increment < 0)
				{
					caret.MoveLeft();
				}
				else
				{
					caret.MoveRight();
				}

				DocumentViewLine viewLine = this.DocumentView.ViewLineFromLineIndex(caret.TextLocation.Line);

				if (viewLine != null)
					this.DocumentView.EnsureCharacterInView(viewLine, caret.TextLocation.Character);
			}

			// Every horizontal move resets the preferred column to where the caret ended up.
			caret.PreferredCharacterPosition = caret.TextLocation.Character;
		}

        private void MovePageUpDown(bool moveUp, bool select, bool restrictToCurrentPage)
        {
            if (this.DocumentView == null || this.DocumentView.Document == null)
                return;

            EditorDocumentView documentView = this.DocumentView;
            TextDocument document = documentView.Document;
            Caret caret = documentView.Caret;

            // Captured before scrolling. After a page scroll, the line at this same vertical pixel
            // position becomes the target, so the caret keeps its place on screen.
            Point oldCaretPixelLocation = caret.PixelLocation;
            TextLocation newTextLocation;

            // When the view cannot scroll any further, paging goes to the first (or last) line at
            // the preferred column, clamped to that line.
            if (moveUp && documentView.IsFirstLineInView)
            {
                newTextLocation = SyntaxEditorUtilities.EnsureTextLocationIsValid(document.CurrentSnapshot, new TextLocation(0, caret.PreferredCharacterPosition));

                if (select)
                {
                    this.SelectionEnd = SnapshotPoint.FromTextLocation(newTextLocation, document.CurrentSnapshot);
                }
                else
                {
                    caret.SetSnapshotPoint(newTextLocation,  true/*updatePixelLocation*/);
                }

                return;
            }

            if (!moveUp && documentView.IsLastLineInView)
            {
                newTextLocation = SyntaxEditorUtilities.EnsureTextLocationIsValid(document.CurrentSnapshot, new TextLocation(document.CurrentSnapshot.LineCount - 1, caret.PreferredCharacterPosition));

                if (select)
                {
                    this.SelectionEnd = SnapshotPoint.FromTextLocation(newTextLocation, document.CurrentSnapshot);
                }
                else
                {
                    caret.SetSnapshotPoint(newTextLocation, true/*updatePixelLocation*/);
                }

                return;
            }

            // Top-of-page and bottom-of-page moves stay on the visible page. They do nothing when
            // already on its first or last visible line.
            if (restrictToCurrentPage)
            {
                if (select)
                {
                    if (moveUp && this.SelectionEnd.GetTextLocation().Line == documentView.FirstVisibleLineNumber)
                        return;

                    if (!moveUp && this.SelectionEnd.GetTextLocation().Line == documentView.LastVisibleLineNumber)
                        return;
                }
                else
                {
                    if (moveUp && caret.TextLocation.Line == documentView.FirstVisibleLineNumber)
                        return;

                    if (!moveUp && caret.TextLocation.Line == documentView.LastVisibleLineNumber)
                        return;
                }
            }

            if (!restrictToCurrentPage)
            {
                if (moveUp)
                {
                    documentView.ScrollManager.ScrollPageUp();
                }
                else
                {
                    documentView.ScrollManager.ScrollPageDown();
                }

                EventHandler<DocumentViewLayoutChangedEventArgs> layoutChanged = null;

                layoutChanged = (sender, args) =>
                    {
                        this.MovePageUpDownHelper(moveUp, select, restrictToCurrentPage, documentView, document, this, caret, oldCaretPixelLocation);
                        documentView.LayoutChanged -= layoutChanged;
                    };

                // Subscribe to the event
                documentView.LayoutChanged += layoutChanged;
            }
            else
            {
                this.MovePageUpDownHelper(moveUp, select, restrictToCurrentPage, documentView, document, this, caret, oldCaretPixelLocation);
            }
        }

        private void MovePageUpDownHelper(bool moveUp, bool select, bool restrictToCurrentPage, EditorDocumentView documentView, TextDocument document, ViewSelectionManager selectionManager, Caret caret, Point oldCaretPixelLocation)
        {
            DocumentViewLine oldLine = documentView.ViewLineFromVerticalOffset(oldCaretPixelLocation.Y);

            TextLocation newTextLocation;

            if (restrictToCurrentPage)
            {
                if (moveUp)
                {
                    newTextLocation = SyntaxEditorUtilities.EnsureTextLocationIsValid(document.CurrentSnapshot, new TextLocation(documentView.FirstVisibleLineNumber, caret.PreferredCharacterPosition));
                }
                else
                {
                    newTextLocation = SyntaxEditorUtilities.EnsureTextLocationIsValid(document.CurrentSnapshot, new TextLocation(documentView.LastVisibleLineNumber, caret.PreferredCharacterPosition));
                }
            }
            else
            {
                newTextLocation = oldLine.TextLocationFromPoint(oldCaretPixelLocation);
            }

            DocumentViewLineCollection visibleLines = documentView.VisibleLines;

            if (moveUp && visibleLines.Count > 0)
            {
                if (visibleLines[0].SnapshotLineInfo.LineIndex == 0)
                {
                    newTextLocation = new TextLocation(0, newTextLocation.Character);
                }
            }

            if (select)
            {
                selectionManager.SelectionEnd = SnapshotPoint.FromTextLocation(newTextLocation, document.CurrentSnapshot);
            }
            else
            {
                caret.SetSnapshotPoint(newTextLocation, true/*updatePixelLocation*/);
            }
        }

		private void MoveUpDown(bool moveUp, bool select)
		{
            if (this.DocumentView == null || this.DocumentView.Document == null)
                return;

            EditorDocumentView documentView = this.DocumentView;
            TextDocument document = documentView.Document;
            Caret caret = documentView.Caret;

			int increment = moveUp ? -1 : 1;

			if (select)
			{
				SnapshotPoint currentPoint = this.SelectionEnd;
				TextLocation currentTextLocation = currentPoint.GetTextLocation();

				DocumentViewLine viewLine = documentView.ViewLineFromLineIndex(currentTextLocation.Line);
				bool bringLineIntoView = false;

				// If the end's line has no view line, the adjacent line in the direction of the
				// move is scrolled in. On the last visible line (or the first, when moving up) the
				// view scrolls one line, unless that is also the document's last (or first) line.
				// In each of these cases the move waits for the next layout.
				if (viewLine == null)
				{
					if (increment == 1)
					{
						documentView.BringLineIntoView(currentTextLocation.Line + 1, true /*softScroll*/);
					}
					else
					{
						documentView.BringLineIntoView(currentTextLocation.Line - 1, true /*softScroll*/);
					}

					bringLineIntoView = true;
				}
				else if (increment == 1 && viewLine.IsLastVisibleLine && !viewLine.IsLastLine)
				{
					documentView.ScrollManager.ScrollLineDown();
					bringLineIntoView = true;
				}
				else if (increment == -1 && viewLine.IsFirstVisibleLine && !viewLine.IsFirstLine)
				{
					documentView.ScrollManager.ScrollLineUp();
					bringLineIntoView = true;
				}

				// Starts from the preferred column rather than the current one, so a move through
				// short lines aims for the original column again.
				TextLocation oldLocation = new TextLocation(currentTextLocation.Line, caret.PreferredCharacterPosition);
				// The snapshot is captured now, and the deferred handler computes against it.
				TextDocumentSnapshot currentSnapshot = document.CurrentSnapshot;

				if (bringLineIntoView)
				{
					EventHandler<DocumentViewLayoutChangedEventArgs> layoutChanged = null;

					layoutChanged = (sender, args) =>
						{
							this.SelectionEnd = SyntaxEditorUtilities.SnapshotPointFromTextLocationAddingLines(currentSnapshot, oldLocation, increment);
							documentView.LayoutChanged -= layoutChanged;
						};

					// Subscribe to the event
					documentView.LayoutChanged += layoutChanged;
				}
				else
				{
					this.SelectionEnd = SyntaxEditorUtilities.SnapshotPointFromTextLocationAddingLines(currentSnapshot, oldLocation, increment);
				}

				return;
			}

			TextLocation newTextLocation = caret.TextLocation;

			if (!documentView.GetIsLineInView(newTextLocation.Line, false))
			{
				documentView.BringLineIntoView(newTextLocation.Line, true);


				EventHandler<DocumentViewLayoutChangedEventArgs> layoutChanged = null;
				layoutChanged = (sender, args) =>
				{
					this.MoveUpDownHelper(increment, caret);
					documentView.LayoutChanged -= layoutChanged;
				};
				documentView.LayoutChanged += layoutChanged;
			}
			else
			{
				this.MoveUpDownHelper(increment, caret);
			}
		}

		private void MoveUpDownHelper(int increment, Caret caret)
		{
			if (increment == -1)
			{
				caret.MoveUp();
			}
			else
			{
				caret.MoveDown();
			}

			DocumentViewLine viewLine = this.DocumentView.ViewLineFromLineIndex(caret.TextLocation.Line);

			if (viewLine != null)
				this.DocumentView.EnsureCharacterInView(viewLine, caret.TextLocation.Character);
		}

        // Timer code
        private void OnTimerTick(object sender, EventArgs e)
        {
            // Each tick scrolls vertically by a distance-based number of lines, or horizontally by
            // three times the distance past a side edge. It then moves SelectionEnd to match the
            // content that scrolled in.
            int linesToScroll = 1;
            EditorDocumentView documentView = this.DocumentView;
            EditorDocumentViewTextArea textArea = documentView.Presenter.TextArea;

            bool mouseAboveTextArea = textArea.IsPointAbove(_lastMouseMovePointInTextAreaCoordinates);
            bool mouseBelowTextArea = textArea.IsPointBelow(_lastMouseMovePointInTextAreaCoordinates);
            bool mouseLeftOfTextArea = textArea.IsPointLeft(_lastMouseMovePointInTextAreaCoordinates);
            bool mouseRightOfTextArea = textArea.IsPointRight(_lastMouseMovePointInTextAreaCoordinates);

            double scrollLeftDistance = 0d;
            double scrollRightDistance = 0d;

            if (mouseAboveTextArea)
            {
                // Above the area Y is negative, so its absolute value is the distance past the top
                // edge. Below the area, the distance is Y minus the area height. For example, a Y
                // of -45 scrolls 3 lines up per tick.
                linesToScroll = this.GetLinesToScrollFromDistance(Math.Abs(_lastMouseMovePointInTextAreaCoordinates.Y));
                documentView.ScrollManager.ScrollLinesUp(linesToScroll);
            }
            else if (mouseBelowTextArea)
            {
                linesToScroll = this.GetLinesToScrollFromDistance(_lastMouseMovePointInTextAreaCoordinates.Y - textArea.ActualHeight);
                documentView.ScrollManager.ScrollLinesDown(linesToScroll);
            }
            else if (_mouseDownOriginatedInLineNumberMargin)
            {
                // When the pointer is beside the area during a margin drag, nothing scrolls. The
                // end follows the same whole-line rule as in OnMouseMove.
                TextLocation newTextLocation = documentView.TextLocationFromScreenPoint(_lastMouseMovePointInTextAreaCoordinates);
                if (newTextLocation.Line >= this.SelectionStart.GetTextLocation().Line)
                {
                    if (newTextLocation.Line < documentView.CurrentSnapshot.LineCount - 1)
                    {
                        newTextLocation = new TextLocation(newTextLocation.Line + 1, 0);
                    }
                    else
                    {
                        newTextLocation = SyntaxEditorUtilities.EnsureTextLocationIsValid(documentView.CurrentSnapshot, new TextLocation(newTextLocation.Line, Int32.MaxValue)); 
                    }
                }
                else
                {
                    newTextLocation = new TextLocation(newTextLocation.Line, 0);
                }
                this.SelectionEnd = SnapshotPoint.FromTextLocation(newTextLocation, documentView.CurrentSnapshot);
            }

            // only scroll left/right if we're not in line number mode
            if (mouseLeftOfTextArea && !_mouseDownOriginatedInLineNumberMargin)
            {
                // The end is taken the scrolled distance beyond the pointer, at the content that
                // has just scrolled into view.
                scrollLeftDistance = 3 * Math.Abs(textArea.AdjustTextAreaPointForHorizontalLineOffset(_lastMouseMovePointInTextAreaCoordinates).X);
                documentView.ScrollManager.ScrollLeft(scrollLeftDistance);

                this.SelectionEnd = documentView.SnapshotPointFromScreenPoint(new Point(_lastMouseMovePointInTextAreaCoordinates.X - scrollLeftDistance, _lastMouseMovePointInTextAreaCoordinates.Y));
            }
            else if (mouseRightOfTextArea && !_mouseDownOriginatedInLineNumberMargin)
            {
                // Need to check lineWidth and only update scrollRightDistance if lineWidth > window width
                double maximumOffsetForLine = documentView.ViewLineFromVerticalOffset(_lastMouseMovePointInTextAreaCoordinates.Y).LineWidth - textArea.ActualWidth;
                // Scrolling right happens only while the line under the pointer is wider than the
                // text area and the view has not yet reached that line's right end.
                if (maximumOffsetForLine > 0 && documentView.HorizontalLineOffset < maximumOffsetForLine)
                {
                    scrollRightDistance = 3 * (textArea.AdjustTextAreaPointForHorizontalLineOffset(_lastMouseMovePointInTextAreaCoordinates).X - textArea.ActualWidth);
                    documentView.ScrollManager.ScrollRight(scrollRightDistance);

                    this.SelectionEnd = documentView.SnapshotPointFromScreenPoint(new Point(_lastMouseMovePointInTextAreaCoordinates.X + scrollRightDistance, _lastMouseMovePointInTextAreaCoordinates.Y));
                }
            }
            EventHandler<DocumentViewLayoutChangedEventArgs> layoutChanged = null;

            // Need to extend vertical part of selection to the most recent point when scrolling a new window full of text while we ARE selecting.
            layoutChanged = (s, args) =>
            {
                // The button may have been released, or the timer stopped, before this layout
                // arrives. In that case the selection is left as it is.
                if ((this.Timer.IsEnabled) && (_mouseIsDown))
                {
                    DocumentViewLineCollection visibleLines = documentView.VisibleLines;
                    if (_mouseDownOriginatedInLineNumberMargin)
                    {
                        // After a vertical scroll, the end is placed at the top of the area when
                        // scrolling up, or at the top of the last visible line when scrolling
                        // down, rather than at the pointer, which may lie far outside. Margin
                        // drags apply the whole-line rule to that point.
                        Point lineNumberPoint = mouseAboveTextArea?new Point(0,0):new Point(0, visibleLines[visibleLines.Count - 1].Bounds.Top);
                        TextLocation tempTextLocation = documentView.TextLocationFromScreenPoint(lineNumberPoint);
                        if (tempTextLocation.Line >= this.SelectionStart.GetTextLocation().Line)
                        {
                            if (tempTextLocation.Line < documentView.CurrentSnapshot.LineCount - 1)
                            {
                                tempTextLocation = new TextLocation(tempTextLocation.Line + 1, 0);
                            }
                            else
                            {
                                tempTextLocation = SyntaxEditorUtilities.EnsureTextLocationIsValid(documentView.CurrentSnapshot, new TextLocation(tempTextLocation.Line, Int32.MaxValue));
                            }
                        }
                        else
                        {
                            tempTextLocation = new TextLocation(tempTextLocation.Line, 0);
                        }
                        this.SelectionEnd = SnapshotPoint.FromTextLocation(tempTextLocation, documentView.CurrentSnapshot);
                    }
                    else
                    {
                        if (mouseAboveTextArea)
                        {
                            this.SelectionEnd = documentView.SnapshotPointFromScreenPoint(new Point(_lastMouseMovePointInTextAreaCoordinates.X, 0));
                        }
                        else if (mouseBelowTextArea)
                        {
                            this.SelectionEnd = documentView.SnapshotPointFromScreenPoint(new Point(_lastMouseMovePointInTextAreaCoordinates.X, visibleLines[visibleLines.Count - 1].Bounds.Top));
                        }
                    }
                }
                documentView.LayoutChanged -= layoutChanged;
            };

            // The handler is needed only after a vertical scroll. A horizontal scroll has already
            // set the end above.
            if (mouseAboveTextArea | mouseBelowTextArea)
            {
                // Subscribe to the event
                documentView.LayoutChanged += layoutChanged;
            }
        }

        /// <summary>
        /// Raises regardless of the suppression flags, so it sends one batch after updates made
        /// with those flags set. The normalized properties are not part of the batch.
        /// </summary>
        private void RaiseAllNotificationsHelper()
        {
            this.RaisePropertyChanged("SelectionStart");
            this.RaisePropertyChanged("SelectionEnd");
            this.RaiseSelectionChangedEvents();
        }

        private void RaisePropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The flag stops the SelectedText setter from collapsing the selection, and the finally
        /// block clears it even if the replace throws. With preserveSelection, the caret is put
        /// back on the selection end.
        /// </summary>
        private void SetSelectedText(string text, bool preserveSelection)
        {
            _preserveSelectionOnSelectedTextSet = true;

            try
            {
                this.SelectedText = text;

                if (preserveSelection)
                    this.DocumentView.Caret.SetSnapshotPoint(_selectionEnd, false /*syncSelection*/);
            }
            finally
            {
                _preserveSelectionOnSelectedTextSet = false;
            }
        }

        /// <summary>
        /// Re-evaluates CanExecute for every SyntaxEditorCommand, because their availability can
        /// depend on the selection.
        /// </summary>
        private void UpdateCommandsStatus()
        {
            CommandSourceManager.NotifyCanExecuteChanged(typeof(SyntaxEditorCommand));
        }

        /// <summary>
        /// Keeps SelectionStartNormalized &lt;= SelectionEndNormalized whatever order
        /// SelectionStart and SelectionEnd are in, and records in IsNormalized whether the two were
        /// swapped. For example, start 10 and end 4 give the normalized pair 4..10 with
        /// IsNormalized true, while start 4 and end 10 give the same pair with IsNormalized false.
        /// Every change to a raw boundary must be followed by this call, or SelectionLength and
        /// SelectedText read stale bounds.
        /// </summary>
        private void UpdateNormalizedLocations()
        {
            if (SyntaxEditorUtilities.IsFirstSnapshotPointAfterSecondSnapshotPoint(this.SelectionStart, this.SelectionEnd))
            {
                if (this.SelectionEndNormalized != this.SelectionStart || this.SelectionStartNormalized != this.SelectionEnd)
                {
                    this.SelectionEndNormalized = this.SelectionStart;
                    this.SelectionStartNormalized = this.SelectionEnd;
                }

                this.IsNormalized = true;
            }
            else
            {
                if (this.SelectionEndNormalized != this.SelectionEnd || this.SelectionStartNormalized != this.SelectionStart)
                {
                    this.SelectionEndNormalized = this.SelectionEnd;
                    this.SelectionStartNormalized = this.SelectionStart;
                }

                this.IsNormalized = false;
            }

            if (!_suppressPropertyChangedNotifications)
            {
                this.RaisePropertyChanged("SelectionStartNormalized");
                this.RaisePropertyChanged("SelectionEndNormalized");
            }
        }		

		#endregion // Private Methods
		
        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs whenever a property value has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
