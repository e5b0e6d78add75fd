using System;
using System.Collections.Generic;
using Infragistics.Controls.Editors.Primitives;
using Infragistics.Documents;
using Infragistics.Documents.Parsing;
using Infragistics.Windows.Ime;

namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// A view of the document of a <see cref="XamSyntaxEditor"/> in which the text is edited: it owns a caret,
	/// a selection and the handling of keyboard and mouse input.
	/// </summary>
	public class EditorDocumentView : DocumentViewBase
	{
		#region Member Variables

		private AdornmentInfo _caretAdornment;
		private bool _makeCaretPositionPreferredAfterNextLayout;
		private bool _verifyLineWithCaretIsFullyInViewAfterNextLayout;

		#endregion //Member Variables

		#region Constructor

		internal EditorDocumentView(XamSyntaxEditor syntaxEditor)
			: base(syntaxEditor)
		{
			this.ImeEditorHelperState = new ImeEditorHelperState();
			this.Presenter = new EditorDocumentViewPresenter(this);
			this.Caret = new Caret(this);
			this.SelectionManager = new ViewSelectionManager(this);
			this.KeyboardHandler = new ViewKeyboardHandler(this);
			this.MouseHandler = new ViewMouseHandler(this);
			this.BuiltInMargins = new MarginBase[] { new LineNumberMargin(), new RulerMargin() };
		}

		#endregion //Constructor

		#region Events

		/// <summary>
		/// Raised when the selection of the view changes.
		/// </summary>
		public event EventHandler<SyntaxEditorSelectionChangedEventArgs> SelectionChanged;

		#endregion //Events

		#region Properties

		/// <summary>
		/// Returns the margins that every editor view has (line numbers, ruler).
		/// </summary>
		public IEnumerable<MarginBase> BuiltInMargins { get; private set; }

		/// <summary>
		/// Returns the caret of the view.
		/// </summary>
		public Caret Caret { get; private set; }

		/// <summary>
		/// Returns the length of the selected text.
		/// </summary>
		public int SelectionLength
		{
			// the caret measures itself before the selection manager exists
			get { return this.SelectionManager == null ? 0 : this.SelectionManager.SelectionLength; }
		}

		/// <summary>
		/// Returns the object that manages the selection of the view.
		/// </summary>
		public ViewSelectionManager SelectionManager { get; private set; }

		internal ImeEditorHelperState ImeEditorHelperState { get; private set; }

		internal bool IsLineIndentingInProgress { get; set; }

		internal ViewKeyboardHandler KeyboardHandler { get; private set; }

		internal ViewMouseHandler MouseHandler { get; private set; }

		#endregion //Properties

		#region Methods

		#region Public Methods

		/// <summary>
		/// Makes this view the active view of the editor.
		/// </summary>
		public void Activate()
		{
			this.SyntaxEditor.ActiveDocumentView = this;
		}

		/// <summary>
		/// Moves the caret to the specified location and scrolls it into view.
		/// </summary>
		/// <param name="textLocation">The location to go to.</param>
		public void GoToTextLocation(TextLocation textLocation)
		{
			this.Caret.SetSnapshotPoint(textLocation, true);
			this.Caret.PreferredCharacterPosition = this.Caret.TextLocation.Character;
			this.VerifyLineWithCaretIsFullyInViewAfterNextLayout();
		}

		#endregion //Public Methods

		#region Internal Methods

		internal void ForceImeCompositionEnd()
		{
			this.Presenter.ForceImeCompositionEnd();
		}

		internal override void InvalidateLines()
		{
			base.InvalidateLines();
			this.Caret.OnAmbientPropertyChanged();
		}

		internal void MakeCaretPositionPreferredAfterNextLayout()
		{
			_makeCaretPositionPreferredAfterNextLayout = true;
		}

		internal override void OnDocumentChanged(TextDocument oldDocument, TextDocument newDocument)
		{
			base.OnDocumentChanged(oldDocument, newDocument);
			this.Caret.SetSnapshotPoint(new TextLocation(), true);
		}

		internal override void OnDocumentTextChanged(TextChangedEventArgs e)
		{
			base.OnDocumentTextChanged(e);
			this.SelectionManager.TranslateStartEndPointsToCurrentSnapshot();
			this.Caret.SetSnapshotPoint(this.Caret.SnapshotPoint.TranslateTo(this.CurrentSnapshot, PointTrackingMode.Positive), false);
		}

		internal override void OnLayoutChanged(DocumentViewLayoutChangedEventArgs args)
		{
			Caret caret = this.Caret;

			caret.UpdateExtents();
			caret.VerifyPixelLocation();

			if (_makeCaretPositionPreferredAfterNextLayout)
			{
				_makeCaretPositionPreferredAfterNextLayout = false;
				caret.PreferredCharacterPosition = caret.TextLocation.Character;
			}

			if (_verifyLineWithCaretIsFullyInViewAfterNextLayout)
			{
				int line = caret.TextLocation.Line;
				int first = this.FirstVisibleLineNumber;

				_verifyLineWithCaretIsFullyInViewAfterNextLayout = false;

				if (this.GetIsLineInView(line, true))
					this.EnsureCharacterInView(this.ViewLineFromLineIndex(line), caret.TextLocation.Character);
				else
				{
					// scroll vertically now, horizontally after the next layout
					this.BringLineIntoView(line, true);
					_verifyLineWithCaretIsFullyInViewAfterNextLayout = first != this.FirstVisibleLineNumber;
				}
			}

			base.OnLayoutChanged(args);
		}

		internal override void OnTextAreaInitialized()
		{
			AdornmentLayer caretLayer = this.Presenter.TextArea.AdornmentLayersManager.GetAdornmentLayer(AdornmentLayerInfo.Caret);

			if (_caretAdornment != null)
				_caretAdornment.Layer.RemoveAdornment(_caretAdornment);

			// the caret presenter places itself at the caret's pixel location
			_caretAdornment = caretLayer.AddAdornment(this.Caret.Presenter, new System.Windows.Point(), null);

			base.OnTextAreaInitialized();
		}

		internal void RaiseSelectionChanged(SyntaxEditorSelectionChangedEventArgs args)
		{
			EventHandler<SyntaxEditorSelectionChangedEventArgs> handler = this.SelectionChanged;

			if (handler != null)
				handler(this, args);
		}

		internal void VerifyLineWithCaretIsFullyInViewAfterNextLayout()
		{
			_verifyLineWithCaretIsFullyInViewAfterNextLayout = true;
			this.InvalidateTextLayer();
		}

		#endregion //Internal Methods

		#endregion //Methods
	}
}
