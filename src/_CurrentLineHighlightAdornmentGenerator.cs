/*
 * Keeps one translucent rectangle on the text-background adornment layer, sized and placed over
 * the view line that holds the caret. Layout changes, caret moves, adornment refreshes and
 * text-area initialization all lead to UpdateHighlight, which creates the rectangle when needed,
 * moves it, or removes it. Unloading detaches both handlers and clears the view reference, so any
 * later update returns early. The provider builds a generator for each document view it is given.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// Draws a rectangle behind the line that holds the caret when <see cref="XamSyntaxEditor.CurrentLineHighlightVisibility"/> is Visible.
	/// </summary>
	internal class CurrentLineHighlightAdornmentGenerator : SyntaxEditorAdornmentGeneratorBase
	{
		#region Member Variables

		/// <summary>
		/// Static, so every generator fills its rectangle with the same brush object.
		/// </summary>
		private static readonly Brush s_highlightBrush = XamSyntaxEditor.CreateFrozenBrush(0x30, 0xA0, 0xA0, 0xA0);

		private EditorDocumentView _documentView;
		/// <summary>
		/// The one rectangle on the layer, or null while no highlight is shown; UpdateHighlight
		/// checks this to decide whether to add a new adornment.
		/// </summary>
		private AdornmentInfo _adornmentInfo;

		#endregion //Member Variables

		#region Constructor

		internal CurrentLineHighlightAdornmentGenerator(EditorDocumentView documentView)
			: base(documentView, AdornmentLayerInfo.TextBackground)
		{
			_documentView = documentView;
			_documentView.LayoutChanged += this.OnLayoutChanged;
			_documentView.Caret.PropertyChanged += this.OnCaretPropertyChanged;
		}

		#endregion //Constructor

		#region Base Class Overrides

		protected internal override void OnRefreshAdornments()
		{
			this.UpdateHighlight();
		}

		protected internal override void OnTextAreaInitialized()
		{
			base.OnTextAreaInitialized();
			this.UpdateHighlight();
		}

		protected internal override void OnUnloaded()
		{
			_documentView.LayoutChanged -= this.OnLayoutChanged;
			_documentView.Caret.PropertyChanged -= this.OnCaretPropertyChanged;
			// With the view cleared, any later UpdateHighlight call stops at its first check.
			_documentView = null;
			this.RemoveHighlight();
		}

		#endregion //Base Class Overrides

		#region Methods

		private void OnCaretPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Other caret property changes do not change which line the highlight covers.
			if (e.PropertyName == "TextLocation")
				this.UpdateHighlight();
		}

		private void OnLayoutChanged(object sender, DocumentViewLayoutChangedEventArgs e)
		{
			this.UpdateHighlight();
		}

		private void RemoveHighlight()
		{
			if (_adornmentInfo != null)
			{
				this.AdornmentLayer.RemoveAdornment(_adornmentInfo);
				_adornmentInfo = null;
			}
		}

		private void UpdateHighlight()
		{
			if (_documentView == null || this.AdornmentLayer == null)
				return;

			DocumentViewLine line = null;
			// When highlighting is off, line stays null and the rectangle is removed below; a null
			// from ViewLineFromLineIndex is handled the same way.
			if (_documentView.SyntaxEditor.CurrentLineHighlightVisibility == Visibility.Visible)
				line = _documentView.ViewLineFromLineIndex(_documentView.Caret.TextLocation.Line);

			if (line == null)
			{
				this.RemoveHighlight();
				return;
			}

			if (_adornmentInfo == null)
				_adornmentInfo = this.AdornmentLayer.AddAdornment(new Rectangle { Fill = s_highlightBrush }, new Point(0, 0), null);

			Rectangle highlight = (Rectangle)_adornmentInfo.Element;
			// The band spans the full text-area width and the caret line's height, and its
			// position is set again on every update.
			highlight.Width = _documentView.Presenter.TextArea.ActualWidth;
			highlight.Height = line.Bounds.Height;
			_adornmentInfo.PixelLocation = new Point(_documentView.HorizontalLineOffset, line.Bounds.Top);
		}

		#endregion //Methods
	}

	/// <summary>
	/// Class that provides a generator of <see cref="CurrentLineHighlightAdornmentGenerator"/>.
	/// </summary>
	internal class CurrentLineHighlightAdornmentGeneratorProvider : AdornmentGeneratorProvider
	{
		public override SyntaxEditorAdornmentGeneratorBase CreateAdornmentGenerator(DocumentViewBase documentView)
		{
			return new CurrentLineHighlightAdornmentGenerator(documentView as EditorDocumentView);
		}
	}
}
