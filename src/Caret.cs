using System;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

using DocumentSnapshotPoint = Infragistics.Documents.SnapshotPoint;
using Infragistics.Controls.Editors.Primitives;
using Infragistics.Windows.Internal;
using Infragistics.Documents;
using Infragistics.Documents.Parsing;

namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// Represents the insertion point in the <see cref="XamSyntaxEditor"/>.
	/// <p class="body">The <b>Caret</b> represents the parts of the UI that support the 
    /// purpose of identifying where the next character will be inserted when the user 
    /// types on the keyboard, or the location where the next paste operation will start.</p>
    /// <p class="body">It is also the main point of reference when the user uses the keyboard 
    /// for navigation purposes. For example, when pressing Page Down or using the arrow keys 
    /// to move down one line, the embedded caret is the point of reference for that operation.</p>
    /// <p class="body">This object does not have a public constructor so one instance is 
    /// created and maintained internally per <see cref="EditorDocumentView"/>. Although the <b>Caret</b> 
    /// object is read-only, it does in internally modified and adjusted for various user actions 
    /// which either resets it's location or moves it in relation to its current location.</p>
	/// </summary>
    /// <seealso cref="XamSyntaxEditor.Caret"/>
    /// <seealso cref="EditorDocumentView.Caret"/>
	public class Caret : System.ComponentModel.INotifyPropertyChanged
	{
        #region Member Variables

        private SyntaxEditorCaretPresenter _caretPresenter;

        private int _characterColumn;
        private int _characterDisplayColumn = 1;
        private Point _pixelLocation;
        private TextLocation _textLocation;
        private bool _isVisible;
        private double _height;
        private double _width;
        private Brush _brush;
        private SnapshotPoint _snapshotPoint;

        private PropertyValueTracker _textUpdateModeTracker;
        private PropertyValueTracker _activeDocumentViewTracker;
        private PropertyValueTracker _caretBrushTracker;
        private PropertyValueTracker _focusTracker;

        [ThreadStatic]
        private static Regex s_firstNonWhitespaceRegex;

        #endregion //Member Variables

        #region Constructor

        /// <summary>
		/// Initializes a new instance of the <see cref="Caret"/> class.
		/// </summary>
        /// <param name="documentView">The documentView</param>
        /// <remarks>Caret objects are created and maintained internally by the <see cref="XamSyntaxEditor"/> logic</remarks>
        /// <seealso cref="EditorDocumentView.Caret"/>
		internal Caret(EditorDocumentView documentView)
		{
            CoreUtilities.ValidateNotNull(documentView, "documentView");
			CoreUtilities.ValidateNotNull(documentView.SyntaxEditor, "documentView.SyntaxEditor");

            // SyntaxEditor must be assigned before InitializeLocation, because the TextLocation
            // setter reads SyntaxEditor.Document for the tab extent.
            this.DocumentView = documentView;
			this.SyntaxEditor = documentView.SyntaxEditor;
			// InitializeLocation must run before UpdateExtents, which reads SnapshotPoint.Position
			// to measure the character under the caret.
			this.InitializeLocation();
			this.UpdateExtents();

			this.Brush = this.SyntaxEditor.CaretBrush;

			// set up trackers to be able to react when various properties change on the SyntaxEditor

			_caretBrushTracker = new PropertyValueTracker(this.SyntaxEditor,
				DependencyPropertyUtilities.GetName(XamSyntaxEditor.CaretBrushProperty),
				UpdateColor);

			// Switching the update mode changes the caret width, so the extents are recomputed.
			_textUpdateModeTracker = new PropertyValueTracker(this.SyntaxEditor,
				DependencyPropertyUtilities.GetName(XamSyntaxEditor.TextUpdateModeProperty),
				UpdateExtents);

			// Visibility needs both an active view and keyboard focus, so a change to either one
			// re-evaluates it.
			_activeDocumentViewTracker = new PropertyValueTracker(this.SyntaxEditor,
				DependencyPropertyUtilities.GetName(XamSyntaxEditor.ActiveDocumentViewProperty),
				UpdateVisibility);

			_focusTracker = new PropertyValueTracker(this.DocumentView.Presenter, UIElement.IsKeyboardFocusWithinProperty, UpdateVisibility);

		}

        #endregion //Constructor

        #region Base class overrides

        #region Public Properties

        #region Brush

        /// <summary>
        /// Gets or sets the brush to use for the caret.
        /// </summary>
        public Brush Brush
        {
            get 
            {
                return this._brush; 
            }
            private set
            {
                if (value != _brush)
                {
                    _brush = value;
                    this.RaisePropertyChanged("Brush");
                }
            }
        }

        #endregion //Brush 

        #region CharacterColumn

        /// <summary>
        /// Gets or sets the zero-based column for the actual character on the line.
        /// </summary>
        public int CharacterColumn
        {
            get { return this._characterColumn; }
            internal set
            {
                if (value != _characterColumn)
                {
                    _characterColumn = value;

                    this.RaisePropertyChanged("CharacterColumn");
                    // CharacterColumnNormalized is derived from this value, so it is notified
                    // along with it.
                    this.RaisePropertyChanged("CharacterColumnNormalized");
                }
            }
        }

        #endregion //CharacterColumn

        #region CharacterColumnNormalized

        /// <summary>
        /// Returns the normalized representation of <see cref="CharacterColumn"/>
        /// </summary>
        /// <remarks>
        /// <p class="body">The one-based version of the <see cref="TextLocation"/> object's <see cref="CharacterColumn"/> property.</p>
        /// </remarks>
        public int CharacterColumnNormalized
        {
            // For example, column 0 reports as 1.
            get { return this.CharacterColumn + 1; }
        }
        #endregion //CharacterColumnNormalized

        #region CharacterDisplayColumn

        /// <summary>
        /// Gets or sets the zero-based column for the character on the line that takes into account
        /// any tabs.
        /// </summary>
        /// <remarks>
        /// Unlike the CharacterColumn, this property takes into account any tabs by multiplying by the
        /// current tab-width.
        /// </remarks>
        public int CharacterDisplayColumn
        {
            get { return _characterDisplayColumn; }
            internal set
            {
                if (value != _characterDisplayColumn)
                {
                    _characterDisplayColumn = value;

                    this.RaisePropertyChanged("CharacterDisplayColumn");
                }
            }
        }

        #endregion //CharacterDisplayColumn

        #region Height

        /// <summary>
        /// Returns the height of the caret
        /// </summary>
        public double Height
        {
            get { return this._height; }
            private set
            {
                if (value != _height)
                {
                    _height  = value;

                    this.RaisePropertyChanged("Height");
                }
            }
        }

        #endregion //Height

        #region IsVisible

        /// <summary>
        /// When true the caret will be drawn; otherwise it will not be.
        /// </summary>
        public bool IsVisible
        {
            get { return this._isVisible; }
            private set
            {
                // There is no equality check here, so every assignment raises PropertyChanged,
                // even when the value is unchanged.
                _isVisible = value;

                this.RaisePropertyChanged("IsVisible");
            }
        }

        #endregion //IsVisible

        #region PixelLocation

        /// <summary>
        /// Returns the pixel based location relative to the top-left corner of the <see cref="XamSyntaxEditor"/>
        /// </summary>
        public Point PixelLocation
        {
            get { return this._pixelLocation; }
            private set
            {
                // Like IsVisible, this raises on every assignment, including repeats of the same
                // point.
                _pixelLocation = value;

                this.RaisePropertyChanged("PixelLocation");
            }
        }

        #endregion //PixelLocation

        #region TextLocation

        /// <summary>
        /// Returns the <see cref="TextLocation">location</see> of the caret
        /// </summary>
        public TextLocation TextLocation
        {
            get { return this._textLocation; }
            private set
            {
                if (value != _textLocation)
                {
                    _textLocation = value;

                    // The column properties are updated before TextLocation is raised, so handlers
                    // of that notification read matching columns.
                    this.CharacterColumn = this.TextLocation.Character;
                    this.CharacterDisplayColumn = SyntaxEditorUtilities.GetDisplayColumnFromTextLocation(this.DocumentView.CurrentSnapshot, value, this.SyntaxEditor.Document.TabExtent);

                    RaisePropertyChanged("TextLocation");
                    RaisePropertyChanged("TextLocationNormalized");
                }
            }
        }

        #endregion //TextLocation

        #region TextLocationNormalized

        /// <summary>
        /// Returns the normalized representation of <see cref="TextLocation"/>
        /// </summary>
        /// <remarks>
        /// <p class="body">The one-based version of the <see cref="TextLocation"/> object.</p>
        /// </remarks>
        public TextLocation TextLocationNormalized
        {
            get
            {
                // For example, (0,0) becomes (1,1).
                return new TextLocation(this.TextLocation.Line + 1, this.TextLocation.Character + 1);
            }
        }

        #endregion //TextLocationNormalized

        #region Width

        /// <summary>
        /// Returns the width of the caret
        /// </summary>
        public double Width
        {
            get { return this._width; }
            private set
            {
                if (value != _width)
                {
                    _width  = value;

                    this.RaisePropertyChanged("Width");
                }
            }
        }

		#endregion //Width 
    
        #endregion //Public Properties 

        #region Events

        /// <summary>
        /// Raised when the value of one of the properties changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion //Events
        
        #endregion //Base class overrides 

        #region Internal properties

        /// <summary>
        /// Gets or sets a value indicating whether the caret is required to be visible during a
        /// selection drag.
        /// </summary>
        internal bool IsRequiredToBeVisibleForSelectionDrag { get; set; }

        #region PreferredCharacterPosition

        /// <summary>
        /// This is the column that vertical moves try to return to. Horizontal moves and clicks set
        /// it; vertical moves leave it alone, so passing through a short line does not lose it.
        /// </summary>
        internal int PreferredCharacterPosition { get; set; }

        #endregion //PreferredCharacterPosition

        internal SyntaxEditorCaretPresenter Presenter
        {
            get
            {
                // Created lazily on first access, with one presenter per caret.
                if (_caretPresenter == null)
                {
                    _caretPresenter = new SyntaxEditorCaretPresenter(this);
                }

                return _caretPresenter;
            }
        }

        #region SnapshotPoint

        internal SnapshotPoint SnapshotPoint
        {
            get { return _snapshotPoint; }
            set 
            {
                // This always raises SnapshotPoint, while TextLocation raises only on change. It
                // updates neither PixelLocation nor the selection; SetSnapshotPoint does both.
                _snapshotPoint = value;

                this.TextLocation = value.GetTextLocation();

                this.RaisePropertyChanged("SnapshotPoint");
            }
        }

        #endregion //SnapshotPoint

        #endregion //Internal properties         

        #region Private properties

        #region DocumentView

        internal EditorDocumentView DocumentView { get; private set; }

        #endregion //DocumentView

        #region FirstNonWhitespaceRegex

        private static Regex FirstNonWhitespaceRegex
        {
            // Because the field is ThreadStatic, each thread lazily builds its own compiled
            // instance. [\S] matches the first non-whitespace character.
            get { return s_firstNonWhitespaceRegex ?? (s_firstNonWhitespaceRegex = Utilities.CreateRegexCompiled(@"[\S]", RegexOptions.None)); }
        }

        #endregion //FirstNonWhitespaceRegex

        #region SyntaxEditor

        internal XamSyntaxEditor SyntaxEditor { get; private set; }

        #endregion //SyntaxEditor

        #endregion //Private properties 

        #region Internal methods

        #region InitializeLocation

        // location
        internal void InitializeLocation()
        {
			this.SnapshotPoint = new SnapshotPoint(this.DocumentView.Document.CurrentSnapshot, 0);

			// Assigned through the field, so no PixelLocation notification is raised.
			_pixelLocation = new Point(0,0);

			if (this.DocumentView != null)
			{
				// The selection sync is queued on the dispatcher instead of running inline, so it
				// runs after this call (and the constructor) has returned.
				SyntaxEditor.Dispatcher.BeginInvoke(new Action(() =>
					this.DocumentView.SelectionManager.UpdateSelectionWithCaretLocation())
				);
			}
        }

        #endregion //InitializeLocation

        #region Move Methods

        internal void Move(int linesToMove, int characterPositionsToMove, bool wrapToAdjacentLineWhenNecessary, bool clearCurrentSelectionBeforeMove)
        {
            // A zero move is a no-op and leaves any selection untouched.
            if (linesToMove == 0 && characterPositionsToMove == 0)
                return;

            var documentView = this.DocumentView;
            var snapshot = documentView.CurrentSnapshot;

			if (clearCurrentSelectionBeforeMove)
			{
                var selectionManager = documentView.SelectionManager;
                // The selection is cancelled only when one exists.
                if (selectionManager.SelectionLength > 0)
                    selectionManager.CancelCurrentSelection(true);
			}

            // Wrapping applies only to purely horizontal moves.
            if (wrapToAdjacentLineWhenNecessary && characterPositionsToMove != 0 && linesToMove == 0)
            {
                if (characterPositionsToMove < 0)
                {
                    if (this.TextLocation.Character == 0 && this.TextLocation.Line > 0)
                    {
                        // moving backwards from beginning of line so ensure line move
                        linesToMove = -1;
                        // MoveHelper clamps int.MaxValue to the previous line's length, so the
                        // caret lands at its end.
                        characterPositionsToMove = int.MaxValue;
                    }
                }
                else
                {
                    var line = documentView.ViewLineFromLineIndex(this.TextLocation.Line);

                    // Being at or past the end of the line triggers the wrap; the last line never
                    // wraps forward.
                    if (characterPositionsToMove > 0 &&
                        this.TextLocation.Character >= line.SnapshotLineInfo.TextLength &&
                        this.TextLocation.Line < documentView.CurrentSnapshot.LineCount - 1)
                    {
                        // moving forward from end of line so ensure line move
                        linesToMove = 1;
                        // MoveHelper clamps int.MinValue to 0, which is the start of the next
                        // line.
                        characterPositionsToMove = int.MinValue;
                    }
                }
            }

            if (this.TextLocation.Line + linesToMove < 0)
            {
                linesToMove = -this.TextLocation.Line;
            }
            else if (this.TextLocation.Line + linesToMove >= snapshot.LineCount)
            {
                linesToMove = (snapshot.LineCount - 1) - this.TextLocation.Line;
            }

            // A partially visible target line counts as out of view and forces a scroll.
            if (documentView.GetIsLineInView(this.TextLocation.Line + linesToMove, /*ignorePartialLines*/true) == false)
            {
                // A move of one line scrolls by a single line; larger jumps bring the target line
                // into view.
                if (Math.Abs(linesToMove) == 1)
                {
                    if (linesToMove < 0)
                    {
                        // scroll up by one line 
                        documentView.ScrollManager.ScrollLineUp();
                    }
                    else
                    {
                        // scroll down by one line 
                        documentView.ScrollManager.ScrollLineDown();
                    }
                }
                else
                {
                    // scroll the new line into visibility
                    documentView.BringLineIntoView(this.TextLocation.Line + linesToMove);
                }

                // once the view is layed out move the caret and ensure it is visible
                EventHandler<DocumentViewLayoutChangedEventArgs> layoutChanged = null;

                // This runs after the next layout pass, then detaches itself so it fires only
                // once. The target index is normalized against the view as it is then. If no view
                // line is found, the caret stays where it is.
                layoutChanged = (object sender, DocumentViewLayoutChangedEventArgs args) =>
                {
                    int index = documentView.GetNormalizedLineIndex(this.TextLocation.Line + linesToMove);
                    var newLine = documentView.ViewLineFromLineIndex(index);

                    if (newLine != null)
                        this.MoveHelper(newLine, linesToMove, characterPositionsToMove, snapshot);

                    documentView.LayoutChanged -= layoutChanged;
                };

                documentView.LayoutChanged += layoutChanged;
            }
            else
            {
                var newLine = documentView.ViewLineFromLineIndex(this.TextLocation.Line + linesToMove);

                if (newLine != null)
                    this.MoveHelper(newLine, linesToMove, characterPositionsToMove, snapshot);
            }
        }

        /// <summary>
        /// Vertical moves pass 0 characters, so MoveHelper uses PreferredCharacterPosition for the
        /// column.
        /// </summary>
        internal void MoveDown()
        {
            this.Move(1, 0, false, true);
        }

        internal void MoveLeft()
        {
            // Horizontal moves default to wrapping and to clearing the selection.
            this.Move(0, -1, true, true);
        }

        internal void MoveLeft(bool wrapToAdjacentLineWhenNecessary)
        {
            this.Move(0, -1, wrapToAdjacentLineWhenNecessary, true);
        }

        internal void MoveLeft(bool wrapToAdjacentLineWhenNecessary, bool clearCurrentSelectionBeforeMove)
        {
            this.Move(0, -1, wrapToAdjacentLineWhenNecessary, clearCurrentSelectionBeforeMove);
        }

        internal void MoveRight()
        {
            this.Move(0, 1, true, true);
        }

        internal void MoveRight(bool wrapToAdjacentLineWhenNecessary)
        {
            this.Move(0, 1, wrapToAdjacentLineWhenNecessary, true);
        }

        internal void MoveRight(bool wrapToAdjacentLineWhenNecessary, bool clearCurrentSelectionBeforeMove)
        {
            this.Move(0, 1, wrapToAdjacentLineWhenNecessary, clearCurrentSelectionBeforeMove);
        }

        internal void MoveToFirstNonWhitespaceCharacterOnLine()
        {
            this.MoveToFirstNonWhitespaceCharacterHelper(0);
        }

        internal void MoveToFirstNonWhitespaceCharacterOnNextLine()
        {
            this.MoveToFirstNonWhitespaceCharacterHelper(1);
        }

        internal void MoveToFirstNonWhitespaceCharacterOnPreviousLine()
        {
            this.MoveToFirstNonWhitespaceCharacterHelper(-1);
        }

        internal void MoveToLineEnd()
        {
            // int.MaxValue is clamped to the line length.
            this.Move(0, int.MaxValue, false, true);
        }

        internal void MoveToLineStart()
        {
            // For example, column 6 moves by -6 to column 0. At column 0 this is a no-op through
            // Move's early return.
            this.Move(0, -this.TextLocation.Character, false, true);
        }

        internal void MoveToNextLineStart()
        {
            // int.MinValue is clamped to column 0.
            this.Move(1, int.MinValue, false, true);
        }

        internal void MoveToPreviousLineEnd()
        {
            this.Move(-1, int.MaxValue, false, true);
        }

        internal void MoveToPreviousLineStart()
        {
            this.Move(-1, int.MinValue, false, true);
        }

        /// <summary>
        /// Extents are updated now. The pixel position waits for the next layout, since the line
        /// geometry may change; the handler detaches after one run.
        /// </summary>
        internal void OnAmbientPropertyChanged()
        {
            this.UpdateExtents();

            var documentView = this.DocumentView;

            EventHandler<DocumentViewLayoutChangedEventArgs> layoutChanged = null;

            layoutChanged = (object sender, DocumentViewLayoutChangedEventArgs args) =>
            {
                if (documentView.VisibleLines.Count > 0)
                {
                    // Get the line containing the caret. Since that might not be in view, this could
                    // make us get a null return value so in that case then use the last line in view
                    var line = documentView.ViewLineFromLineIndex(this.TextLocation.Line);

                    if (line == null)
                        line = documentView.VisibleLines[documentView.VisibleLines.Count - 1];
                    
                    this.PixelLocation = line.PointFromCharacterIndex(this.TextLocation.Character);
                }

                documentView.LayoutChanged -= layoutChanged;
            };

            documentView.LayoutChanged += layoutChanged;
        }

        /// <summary>
        /// The tracking mode decides which side of the character is kept in view.
        /// </summary>
        private void EnsureCharacterInView(PointTrackingMode pointTrackingMode)
        {
			var documentView = this.DocumentView;
			var newLine = documentView.ViewLineFromLineIndex(this.TextLocation.Line);

			documentView.EnsureCharacterInView(
				newLine,
				this.TextLocation.Character,
				pointTrackingMode);
        }

        private void MoveHelper(DocumentViewLine newLine, int linesToMove, int characterPositionsToMove, Documents.TextDocumentSnapshot snapshot)
        {
            var textLocation = this.TextLocation;

            int newCharacterPosition = textLocation.Character;

            if (characterPositionsToMove != 0)
            {
                // The sum is done in long because Character plus int.MaxValue would overflow int.
                // For example, 5 + int.MaxValue clamps to TextLength, and 7 + int.MinValue clamps
                // to 0.
                newCharacterPosition = (int)Math.Min(
                    newLine.SnapshotLineInfo.TextLength,
                    Math.Max(0, (long)textLocation.Character + characterPositionsToMove));

                // Any horizontal move resets the preferred column.
                this.PreferredCharacterPosition = newCharacterPosition;
            }
            else
            {
                // For example, preferred column 12 on a 4-character line gives 4, while the
                // preferred value stays 12 for the next, longer line.
                newCharacterPosition = Math.Min(newLine.SnapshotLineInfo.TextLength, this.PreferredCharacterPosition);
            }

            var newTextLocation = new TextLocation(
                Math.Min(snapshot.LineCount, Math.Max(0, textLocation.Line + linesToMove)),
                newCharacterPosition);

            newTextLocation = SyntaxEditorUtilities.EnsureTextLocationIsValid(snapshot, newTextLocation);

            // Passing true makes the selection follow the caret.
            this.SetSnapshotPoint(newTextLocation, true);

            // Forward moves track OnOrAfter; backward and vertical moves track OnOrBefore.
            this.EnsureCharacterInView(characterPositionsToMove > 0 ? PointTrackingMode.OnOrAfter : PointTrackingMode.OnOrBefore);
        }

        private void MoveToFirstNonWhitespaceCharacterHelper(int offsetFromCurrentCaretLine)
        {
            var currentLine = this.DocumentView.CurrentSnapshot.LineFromIndex(this.TextLocation.Line + offsetFromCurrentCaretLine);

            string text = currentLine.GetText(false);

            var match = FirstNonWhitespaceRegex.Match(text);

            int charIndex = 0;
            // For example, "   foo" gives 3. A line with no non-whitespace goes to its end, so "
            // " gives 4.
            if (match.Success)
            {
                charIndex = match.Index;
            }
            else
            {
                charIndex = Math.Max(0, text.Length);
            }

            this.SetSnapshotPoint(new TextLocation(this.TextLocation.Line + offsetFromCurrentCaretLine, charIndex), true);
        }

        #endregion //Move Methods 

        internal void MoveUp()
        {
            this.Move(-1, 0, false, true);
        }

        #region ProcessMouseLeftButtonDown

        internal void ProcessMouseLeftButtonDownInView(EditorDocumentView documentView, MouseButtonEventArgs e)
        {
            bool controlPressed = Controls.PresentationUtilities.IsModifierPressed(ModifierKeys.Control);
            bool shiftPressed = Controls.PresentationUtilities.IsModifierPressed(ModifierKeys.Shift);
            bool controlShiftPressed = Controls.PresentationUtilities.IsModifierPressed(ModifierKeys.Control | ModifierKeys.Shift);
            // This is true only when neither Ctrl nor Shift is held. It is passed as
            // syncSelection, so modified clicks move the caret without resyncing the selection
            // here.
            bool clearSelection = !controlPressed && !shiftPressed && !controlShiftPressed;

            Point point = e.GetPosition(documentView.Presenter.TextArea);
            DocumentViewLine line = documentView.ViewLineFromVerticalOffset(point.Y);
            TextLocation textLocation;

            // A click that maps to no view line resets both the location and the preferred column
            // to zero.
            if (line == null)
            {
                // just set line and character to zero

                textLocation = default(TextLocation);

                this.SetSnapshotPoint(textLocation, clearSelection);

                this.PreferredCharacterPosition = 0;
            }
            else
            {
                this.SetSnapshotPoint(
                    DocumentSnapshotPoint.FromTextLocation(
                        line.TextLocationFromPoint(point),
                        this.DocumentView.CurrentSnapshot),
                    clearSelection);

                // A click sets the column that later vertical moves return to.
                this.PreferredCharacterPosition = this.TextLocation.Character;
            }
        }

        #endregion //ProcessMouseLeftButtonDown 

        internal void SetSnapshotPoint(TextLocation textLocation, bool syncSelection)
        {
            this.SetSnapshotPoint(
                DocumentSnapshotPoint.FromTextLocation(
                    textLocation,
                    this.DocumentView.Document.CurrentSnapshot),
                    syncSelection);
        }

        internal void SetSnapshotPoint(Infragistics.Documents.SnapshotPoint snapshotPoint, bool syncSelection)
        {
            var documentView = this.DocumentView;
            var currentSnapshot = documentView.Document.CurrentSnapshot;
            var textLocation = snapshotPoint.GetTextLocation();

            // An incompatible snapshot keeps the raw offset in the current snapshot; a compatible
            // one is translated through the edits.
            if (currentSnapshot.IsCompatibleWith(snapshotPoint.Snapshot) == false)
            {
                this.SnapshotPoint = new Documents.SnapshotPoint(currentSnapshot, snapshotPoint.Position);
            }
            else
            {
                this.SnapshotPoint = snapshotPoint.TranslateTo(currentSnapshot);
            }

            // The pixel position uses the location of the point as passed, taken before
            // translation, and is updated only when that line is realized in the view.
            var docViewLine = documentView.ViewLineFromLineIndex(textLocation.Line);

            if (docViewLine != null)
                this.PixelLocation = docViewLine.PointFromCharacterIndex(textLocation.Character);

            if (syncSelection)
            {
                this.DocumentView.SelectionManager.UpdateSelectionWithCaretLocation();
            }
        }

        #region UpdateExtents

        internal void UpdateExtents()
        {
            var appearance = this.SyntaxEditor.ControlAppearance;

			// get the height from a representative string
            Size measure = appearance.GetStringSize("I");

			// For example, a 15-pixel "I" gives a caret height of 17.
			this.Height = measure.Height + 2;

			// If we are in overtype or the selection is non-empty then use a suitable width
            if (this.SyntaxEditor.TextUpdateMode == EditorDocumentViewTextUpdateMode.Insert || this.DocumentView.SelectionLength > 0)
            {
                this.Width = 1;
                return;
            }

			// If we are not at the end of the document then measure the actual character at the caret
			// location and set that as the width
            var snapshot = this.DocumentView.Document.CurrentSnapshot;

            if (this.SnapshotPoint.Position < snapshot.Length)
            {
				// Position < Length guarantees that one character can be read.
				string text = this.DocumentView.Document.CurrentSnapshot.GetText(this.SnapshotPoint.Position, 1);

				Size tmpSize = appearance.GetStringSize(text);

                this.Width = Math.Max(tmpSize.Width, appearance.GetStringSize("i").Width);  // Use the wider size of a character or "i"
            }
			else // Otherwise if we are at the end of the document then set the width as a representative character
			{
				// Caret at the end of the document, assume the next character will be a single character
				this.Width = measure.Width;
			}
        }

        #endregion //UpdateExtents 

        #region UpdateVisibility

        internal void UpdateVisibility()
        {
            // In design mode the caret is never shown; a selection drag forces it visible.
            if (DesignerProperties.GetIsInDesignMode(this.SyntaxEditor))
            {
                this.IsVisible = false;
            }
            else
            {
                if (this.IsRequiredToBeVisibleForSelectionDrag)
                {
                    this.IsVisible = true;
                }
                else
                {
                    this.IsVisible = this.DocumentView.IsActive && this.DocumentView.Presenter.HasFocusResolved;
                }
            }
        }

        #endregion //UpdateVisibility 

        #region VerifyPixelLocation

        internal void VerifyPixelLocation()
        {
            // Edits can leave the stored location past the end of its line or of the document.
            var newLocation = SyntaxEditorUtilities.EnsureTextLocationIsValid(this.DocumentView.CurrentSnapshot, this.TextLocation);

            if (newLocation != this.TextLocation)
            {
                // An invalid location moves the caret, which also resyncs the selection.
                this.SetSnapshotPoint(newLocation, true);
            }
            else
            {
                var viewLine = this.DocumentView.ViewLineFromLineIndex(SyntaxEditorUtilities.EnsureTextLocationIsValid(this.DocumentView.CurrentSnapshot, this.TextLocation).Line);

                if (viewLine != null)
                    this.PixelLocation = viewLine.PointFromCharacterIndex(this.TextLocation.Character);
                else
                    this.PixelLocation = new Point(0, -100);
            }
        }

        #endregion //VerifyPixelLocation

        #endregion //Internal methods 

        #region Private methods

        #region RaisePropertyChanged

        private void RaisePropertyChanged(string propertyName)
        {
            // With no subscribers, nothing is raised.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));			
		}

        #endregion //RaisePropertyChanged 

        #endregion //Private methods 

        #region Internal methods

        #region UpdateColor
        /// <summary>
        /// Updates the color to use the current brush from the xamSyntaxEditor
        /// </summary>
        internal void UpdateColor()
        {
            this.Brush = this.SyntaxEditor.CaretBrush;
        }
        #endregion //UpdateColor

        #endregion //Internal methods
	}
}
