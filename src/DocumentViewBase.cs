using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Infragistics.Controls.Editors.Primitives;
using Infragistics.Documents;
using Infragistics.Documents.Parsing;

namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// Base class of a view of the document of a <see cref="XamSyntaxEditor"/>: the lines it shows, its scroll
	/// position and its adornments.
	/// </summary>
	public abstract class DocumentViewBase
	{
		#region Member Variables

		private const double ScrollPadding = 16;

		private TextDocumentSnapshot _currentSnapshot;
		private int _firstVisibleLineNumber;
		private double _horizontalLineOffset;
		private TranslateTransform _textAreaTransform = new TranslateTransform();
		private List<SyntaxEditorAdornmentGeneratorBase> _adornmentGenerators;

		#endregion //Member Variables

		#region Constructor

		internal DocumentViewBase(XamSyntaxEditor syntaxEditor)
		{
			this.SyntaxEditor = syntaxEditor;
			this.ScrollManager = new ScrollManager(this);
			this.VisibleLinesManager = new VisibleLinesManager(this);
			this.HookDocument(syntaxEditor.Document, true);
		}

		#endregion //Constructor

		#region Events

		/// <summary>
		/// Raised after the lines of the view were laid out.
		/// </summary>
		public event EventHandler<DocumentViewLayoutChangedEventArgs> LayoutChanged;

		/// <summary>
		/// Raised when the view becomes the active view of the editor.
		/// </summary>
		public event EventHandler Activated;

		/// <summary>
		/// Raised when the view stops being the active view of the editor.
		/// </summary>
		public event EventHandler Deactivated;

		#endregion //Events

		#region Properties

		/// <summary>
		/// Returns true when the first and the last line of the document are in view.
		/// </summary>
		public bool AreAllLinesInView
		{
			get { return this.IsFirstLineInView && this.IsLastLineInView; }
		}

		/// <summary>
		/// Returns the snapshot of the document that the view shows.
		/// </summary>
		public TextDocumentSnapshot CurrentSnapshot
		{
			get { return _currentSnapshot; }
		}

		/// <summary>
		/// Returns the document of the view.
		/// </summary>
		public TextDocument Document
		{
			get { return this.SyntaxEditor.Document; }
		}

		/// <summary>
		/// Gets or sets the zero-based index of the line shown at the top of the view.
		/// </summary>
		public int FirstVisibleLineNumber
		{
			get { return _firstVisibleLineNumber; }
			set
			{
				_firstVisibleLineNumber = value;
				this.ScrollManager.OnFirstVisibleLineChanged();
				this.InvalidateTextLayer();
			}
		}

		/// <summary>
		/// Gets or sets how far the lines are scrolled to the left, in device independent pixels.
		/// </summary>
		public double HorizontalLineOffset
		{
			get { return _horizontalLineOffset; }
			set
			{
				if (value != _horizontalLineOffset)
				{
					_horizontalLineOffset = value;
					_textAreaTransform.X = -value;
					this.ScrollManager.OnFirstVisibleLineChanged();
					this.InvalidateTextLayer();
				}
			}
		}

		/// <summary>
		/// Returns true when the view is the active view of the editor.
		/// </summary>
		public bool IsActive
		{
			get { return this.SyntaxEditor.ActiveDocumentView == this; }
		}

		/// <summary>
		/// Returns true when the first line of the document is in view.
		/// </summary>
		public bool IsFirstLineInView
		{
			get { return this.GetIsLineInView(0, false); }
		}

		/// <summary>
		/// Returns true when the last line of the document is fully in view.
		/// </summary>
		public bool IsLastLineInView
		{
			get { return this.GetIsLineInView(this.CurrentSnapshot.LineCount - 1, true); }
		}

		/// <summary>
		/// Returns the zero-based index of the last line that is fully in view.
		/// </summary>
		public int LastVisibleLineNumber
		{
			get
			{
				DocumentViewLineCollection lines = this.VisibleLines;
				int i = lines.Count - 1;

				if (i > 0 && lines[i].Bounds.Bottom > lines.HeightOfVisibleLineArea)
					i--;

				return i < 0 ? this.FirstVisibleLineNumber : lines[i].SnapshotLineInfo.LineIndex;
			}
		}

		/// <summary>
		/// Returns the control that presents the view.
		/// </summary>
		public EditorDocumentViewPresenter Presenter { get; internal set; }

		/// <summary>
		/// Returns the object that manages the scroll bars of the view.
		/// </summary>
		public ScrollManager ScrollManager { get; private set; }

		/// <summary>
		/// Returns the editor that owns the view.
		/// </summary>
		public XamSyntaxEditor SyntaxEditor { get; private set; }

		/// <summary>
		/// Returns the visible part of the text area, relative to the <see cref="Presenter"/>.
		/// </summary>
		public Rect TextAreaBounds
		{
			get
			{
				EditorDocumentViewTextArea textArea = this.Presenter.TextArea;

				return new Rect(textArea.TranslatePoint(new Point(this.HorizontalLineOffset, 0), this.Presenter), textArea.RenderSize);
			}
		}

		/// <summary>
		/// Returns the lines in view.
		/// </summary>
		public DocumentViewLineCollection VisibleLines
		{
			get { return this.VisibleLinesManager.VisibleLines; }
		}

		internal VisibleLinesManager VisibleLinesManager { get; private set; }

		#endregion //Properties

		#region Methods

		#region Public Methods

		/// <summary>
		/// Scrolls the view so that the specified line is fully in view, centering it.
		/// </summary>
		/// <param name="lineIndex">The zero-based index of the line.</param>
		public void BringLineIntoView(int lineIndex)
		{
			this.BringLineIntoView(lineIndex, false);
		}

		/// <summary>
		/// Scrolls the view so that the specified line is fully in view.
		/// </summary>
		/// <param name="lineIndex">The zero-based index of the line.</param>
		/// <param name="softScroll">True to scroll only as far as needed; false to center the line.</param>
		public void BringLineIntoView(int lineIndex, bool softScroll)
		{
			int first = this.FirstVisibleLineNumber;

			if (!this.GetIsLineInView(lineIndex, true))
			{
				int count = Math.Max(1, this.VisibleLines.ComputedMaxNumberOfVisibleLines - 1);

				first = Math.Max(0, softScroll ? (lineIndex < first ? lineIndex : lineIndex - count + 1) : lineIndex - count / 2);
			}

			// also when nothing scrolls: the callers wait for the LayoutChanged that follows
			this.FirstVisibleLineNumber = first;
		}

		/// <summary>
		/// Scrolls the view horizontally so that the specified character of a line is in view.
		/// </summary>
		/// <param name="line">The line of the character.</param>
		/// <param name="character">The zero-based index of the character on the line.</param>
		public void EnsureCharacterInView(DocumentViewLine line, int character)
		{
			this.EnsureCharacterInView(line, character, PointTrackingMode.Positive);
		}

		/// <summary>
		/// Scrolls the view horizontally so that the specified character of a line is in view.
		/// </summary>
		/// <param name="line">The line of the character.</param>
		/// <param name="character">The zero-based index of the character on the line.</param>
		/// <param name="pointTrackingMode">The direction of the move that led to the character.</param>
		public void EnsureCharacterInView(DocumentViewLine line, int character, PointTrackingMode pointTrackingMode)
		{
			if (line != null)
				this.EnsureXOffsetInView(line.GetXOffsetFromCharacterIndex(character));
		}

		/// <summary>
		/// Scrolls the view horizontally so that the specified horizontal offset of a line is in view.
		/// </summary>
		/// <param name="xOffset">The offset from the start of the line, in device independent pixels.</param>
		public void EnsureXOffsetInView(double xOffset)
		{
			EditorDocumentViewTextArea textArea = this.Presenter.TextArea;
			double width = textArea == null ? 0 : textArea.ActualWidth - ScrollPadding;

			if (width <= 0)
				return;

			if (xOffset < this.HorizontalLineOffset)
				this.HorizontalLineOffset = Math.Max(0, xOffset - ScrollPadding);
			else if (xOffset > this.HorizontalLineOffset + width)
				this.HorizontalLineOffset = xOffset - width;
		}

		/// <summary>
		/// Returns true when the specified line is in view.
		/// </summary>
		/// <param name="lineIndex">The zero-based index of the line.</param>
		/// <param name="ignorePartialLines">True to count only lines that are fully in view.</param>
		/// <returns>True when the line is in view.</returns>
		public bool GetIsLineInView(int lineIndex, bool ignorePartialLines)
		{
			DocumentViewLine line = this.ViewLineFromLineIndex(lineIndex);

			return line != null && (!ignorePartialLines || line.Bounds.Bottom <= this.VisibleLines.HeightOfVisibleLineArea);
		}

		/// <summary>
		/// Returns the width of the margins at the specified side of the view.
		/// </summary>
		/// <param name="marginLocation">The side of the view.</param>
		/// <returns>The width in device independent pixels.</returns>
		public double GetMarginAreaWidth(EditorDocumentViewMarginLocation marginLocation)
		{
			return this.Presenter.GetMarginAreaWidth(marginLocation);
		}

		/// <summary>
		/// Returns the location in the document of a point of the text area.
		/// </summary>
		/// <param name="point">The point relative to the text area.</param>
		/// <returns>The snapshot point of the nearest character.</returns>
		public SnapshotPoint SnapshotPointFromScreenPoint(Point point)
		{
			TextDocumentSnapshot snapshot = this.CurrentSnapshot;
			DocumentViewLine line = this.ViewLineFromVerticalOffset(point.Y);
			TextLocation location = line == null ? new TextLocation() : line.TextLocationFromPoint(point);

			return SnapshotPoint.FromTextLocation(SyntaxEditorUtilities.EnsureTextLocationIsValid(snapshot, location), snapshot);
		}

		/// <summary>
		/// Returns the location in the document of a point of the text area.
		/// </summary>
		/// <param name="point">The point relative to the text area.</param>
		/// <returns>The text location of the nearest character.</returns>
		public TextLocation TextLocationFromScreenPoint(Point point)
		{
			return this.SnapshotPointFromScreenPoint(point).GetTextLocation();
		}

		/// <summary>
		/// Returns the visible line with the specified index.
		/// </summary>
		/// <param name="lineIndex">The zero-based index of the line in the document.</param>
		/// <returns>The line, or null if it is not in view.</returns>
		public DocumentViewLine ViewLineFromLineIndex(int lineIndex)
		{
			DocumentViewLineCollection lines = this.VisibleLines;
			int i = lines.Count == 0 ? -1 : lineIndex - lines[0].SnapshotLineInfo.LineIndex;

			return i >= 0 && i < lines.Count ? lines[i] : null;
		}

		/// <summary>
		/// Returns the visible line at the specified vertical offset of the text area; the first or last visible
		/// line for offsets above or below the lines.
		/// </summary>
		/// <param name="verticalOffset">The offset from the top of the text area.</param>
		/// <returns>The line, or null if no line is in view.</returns>
		public DocumentViewLine ViewLineFromVerticalOffset(double verticalOffset)
		{
			DocumentViewLineCollection lines = this.VisibleLines;

			foreach (DocumentViewLine line in lines)
			{
				if (verticalOffset < line.Bounds.Bottom)
					return line;
			}

			return lines.Count == 0 ? null : lines[lines.Count - 1];
		}

		/// <summary>
		/// Converts a point of the text area into a point of the <see cref="Presenter"/>, leaving the horizontal
		/// scrolling in it (like the bounds of the lines).
		/// </summary>
		/// <param name="textAreaPoint">The point relative to the text area.</param>
		/// <returns>The point relative to the presenter.</returns>
		public Point ViewPointFromTextAreaPoint(Point textAreaPoint)
		{
			Point point = this.Presenter.TextArea.TranslatePoint(textAreaPoint, this.Presenter);

			return new Point(point.X + this.HorizontalLineOffset, point.Y);
		}

		#endregion //Public Methods

		#region Internal Methods

		internal void CreateAdornmentGeneratorsIfNecessary()
		{
			if (_adornmentGenerators != null)
				return;

			_adornmentGenerators = new List<SyntaxEditorAdornmentGeneratorBase>();

			foreach (AdornmentGeneratorProvider provider in new AdornmentGeneratorProvider[] {
				new CurrentLineHighlightAdornmentGeneratorProvider(),
				new SelectionAdornmentGeneratorProvider(),
				new SyntaxErrorAdornmentGeneratorProvider(),
				new WhitespaceAdornmentGeneratorProvider(),
				new ImeClauseAdornmentGeneratorProvider() })
			{
				_adornmentGenerators.Add(provider.CreateAdornmentGenerator(this));
			}
		}

		internal int GetNormalizedLineIndex(int lineIndex)
		{
			return Math.Max(0, Math.Min(lineIndex, this.CurrentSnapshot.LineCount - 1));
		}

		internal virtual void InvalidateLines()
		{
			this.RebuildLines();

			// the presenter takes the editor's Background when it is arranged
			this.Presenter.InvalidateArrange();
		}

		internal void InvalidateTextLayer()
		{
			EditorDocumentViewTextArea textArea = this.Presenter.TextArea;

			if (textArea != null)
				textArea.AdornmentLayersManager.InvalidateLayer(AdornmentLayerInfo.TextForeground);
		}

		internal virtual void OnDocumentChanged(TextDocument oldDocument, TextDocument newDocument)
		{
			this.HookDocument(oldDocument, false);
			this.HookDocument(newDocument, true);
			_firstVisibleLineNumber = 0;
			this.HorizontalLineOffset = 0;
			this.InvalidateLines();
			this.Presenter.OnDocumentReadOnlyStatusChange();
		}

		internal virtual void OnDocumentTextChanged(TextChangedEventArgs e)
		{
			_currentSnapshot = e.AfterSnapshot;
			this.RebuildLines();
		}

		internal void OnIsActiveChanged()
		{
			EventHandler handler = this.IsActive ? this.Activated : this.Deactivated;

			// the keyboard input goes to the active view
			if (this.IsActive && this.SyntaxEditor.IsKeyboardFocusWithin)
				this.Presenter.Focus();

			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		// Called by the TextAdornmentLayer once the lines it loaded are laid out.
		internal virtual void OnLayoutChanged(DocumentViewLayoutChangedEventArgs args)
		{
			EventHandler<DocumentViewLayoutChangedEventArgs> handler = this.LayoutChanged;

			if (handler != null)
				handler(this, args);
		}

		internal void OnRemoved()
		{
			this.HookDocument(this.Document, false);

			if (_adornmentGenerators != null)
			{
				foreach (SyntaxEditorAdornmentGeneratorBase generator in _adornmentGenerators)
					generator.Unload();

				_adornmentGenerators = null;
			}

			this.Presenter.OnUnloaded();

			if (this.Presenter.TextArea != null)
				this.Presenter.RemoveAllMarginPresenters();
		}

		internal virtual void OnTextAreaInitialized()
		{
			this.Presenter.TextArea.RenderTransform = _textAreaTransform;

			foreach (SyntaxEditorAdornmentGeneratorBase generator in _adornmentGenerators)
				generator.OnTextAreaInitialized();
		}

		internal void RefreshAdornments()
		{
			if (_adornmentGenerators != null)
			{
				foreach (SyntaxEditorAdornmentGeneratorBase generator in _adornmentGenerators)
					generator.OnRefreshAdornments();
			}
		}

		internal void RefreshLayersLayout()
		{
			if (this.Presenter.TextArea != null)
				this.Presenter.TextArea.AdornmentLayersManager.InvalidateAllLayers();
		}

		#endregion //Internal Methods

		#region Private Methods

		private void HookDocument(TextDocument document, bool hook)
		{
			if (document == null)
				return;

			if (hook)
			{
				_currentSnapshot = document.CurrentSnapshot;
				document.TextChanged += this.Document_TextChanged;
				document.PropertyChanged += this.Document_PropertyChanged;
			}
			else
			{
				document.TextChanged -= this.Document_TextChanged;
				document.PropertyChanged -= this.Document_PropertyChanged;
			}
		}

		private void RebuildLines()
		{
			this.VisibleLinesManager.ForceVisibleLinesRebuildOnNextLayoutPass();
			this.VisibleLinesManager.ResetLongestLinesCache();
			this.InvalidateTextLayer();
		}

		private void Document_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "IsReadOnly")
				this.Presenter.OnDocumentReadOnlyStatusChange();
		}

		private void Document_TextChanged(object sender, TextChangedEventArgs e)
		{
			this.OnDocumentTextChanged(e);
		}

		#endregion //Private Methods

		#endregion //Methods
	}
}
