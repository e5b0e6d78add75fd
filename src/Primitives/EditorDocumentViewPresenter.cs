/*
 * Displays one document view of a syntax editor: a text area surrounded by four margin panels and
 * two scroll bar areas, all taken from the control template. Keyboard, mouse and text input are
 * forwarded to the handlers of an EditorDocumentView. Zoom and custom-margin changes on the owning
 * XamSyntaxEditor are tracked and applied here. As an IImeEditor, the class turns input-method
 * calls into document edits, selection changes and one undo transaction per composition. The
 * template parts are null until OnApplyTemplate runs, so the change callbacks check for them. The
 * IME helper is created and disposed whenever IME availability or the document's read-only state
 * is re-evaluated.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Data;
using System.Windows.Interop;
using System.Security;
using System.Security.Permissions;
using Infragistics.Windows.Ime;
using Infragistics.Windows.Internal;
using System.Windows.Shapes;
using System.Windows.Media;
using Infragistics.Undo;
using Infragistics.Documents;
using Infragistics.Controls.Primitives;
using Infragistics.Documents.Parsing;
using System.Text;

namespace Infragistics.Controls.Editors.Primitives
{
	/// <summary>
	/// This control presents an EditorDocumentView's content on the screen.  It contains the actual TextArea and a variety of margins on its left, right, top, or bottom sides.
	/// </summary>
	[TemplatePart(Name = TextAreaName, Type = typeof(EditorDocumentViewTextArea))]
	[TemplatePart(Name = TextAreaHostGridName, Type = typeof(Grid))]
	[TemplatePart(Name = VerticalScrollBarAreaName, Type = typeof(EditorDocumentViewScrollBarArea))]
	[TemplatePart(Name = HorizontalScrollBarAreaName, Type = typeof(EditorDocumentViewScrollBarArea))]
	[TemplatePart(Name = LeftMarginAreaName, Type = typeof(EditorDocumentViewMarginPanel))]
	[TemplatePart(Name = TopMarginAreaName, Type = typeof(EditorDocumentViewMarginPanel))]
	[TemplatePart(Name = RightMarginAreaName, Type = typeof(EditorDocumentViewMarginPanel))]
	[TemplatePart(Name = BottomMarginAreaName, Type = typeof(EditorDocumentViewMarginPanel))]
	[TemplatePart(Name = TextAreaLayoutTransformerName, Type = typeof(LayoutTransformer))]
	[TemplatePart(Name = TextAreaScaleTransformName, Type = typeof(ScaleTransform))]
	public class EditorDocumentViewPresenter : Control, IImeEditor
	{
		/// <summary>
		/// Runs once per type: it registers the default style key and a focus visual style for
		/// every instance of this class.
		/// </summary>
		static EditorDocumentViewPresenter()
		{

			// Keys the default style to this type, so the control template is looked up from the
			// style defined for EditorDocumentViewPresenter rather than for Control.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(EditorDocumentViewPresenter), new FrameworkPropertyMetadata(typeof(EditorDocumentViewPresenter)));

			// Note: We prevent the default style from creating a FocusVisual
			Style focusVisualStyle = new Style();
			// Sealing makes the empty style immutable, which it must be to serve as the shared
			// metadata default for all instances.
			focusVisualStyle.Seal();
			FocusVisualStyleProperty.OverrideMetadata(typeof(EditorDocumentViewPresenter), new FrameworkPropertyMetadata(focusVisualStyle));
		}

		#region Member Variables

		/// <summary>
		/// Names the template looks up with GetTemplateChild. OnApplyTemplate throws for a missing
		/// part under every one of these names except TextAreaHostGrid, which is optional.
		/// </summary>
		private const string TextAreaName = "TextArea";
		private const string TextAreaHostGridName = "TextAreaHostGrid";
		private const string VerticalScrollBarAreaName = "VerticalScrollBarArea";
		private const string HorizontalScrollBarAreaName = "HorizontalScrollBarArea";
		private const string LeftMarginAreaName = "LeftMarginArea";
		private const string TopMarginAreaName = "TopMarginArea";
		private const string RightMarginAreaName = "RightMarginArea";
		private const string BottomMarginAreaName = "BottomMarginArea";
		private const string TextAreaLayoutTransformerName = "TextAreaLayoutTransformer";
		private const string TextAreaScaleTransformName = "TextAreaScaleTransform";
		
		/// <summary>
		/// References to the template parts. They stay null until OnApplyTemplate assigns them, so
		/// anything that reads them must run after the template is applied.
		/// </summary>
		private EditorDocumentViewTextArea _textArea;
		private Grid _textAreaHostGrid;
		private EditorDocumentViewScrollBarArea _verticalScrollBarArea;
		private EditorDocumentViewScrollBarArea _horizontalScrollBarArea;
		private EditorDocumentViewMarginPanel _leftMarginArea;
		private EditorDocumentViewMarginPanel _topMarginArea;
		private EditorDocumentViewMarginPanel _rightMarginArea;
		private EditorDocumentViewMarginPanel _bottomMarginArea;

		/// <summary>
		/// Created in the constructor against the SyntaxEditor. They call
		/// OnCustomMarginVersionChanged and OnZoomLevelChanged when
		/// XamSyntaxEditor.CustomMarginVersion or ZoomLevel changes.
		/// </summary>
		private PropertyValueTracker _customMarginVersionTracker;
		private PropertyValueTracker _zoomLevelTracker;
		private ScaleTransform _textAreaScaleTransform;
		private LayoutTransformer _textAreaLayoutTransformer;
		/// <summary>
		/// Set true in OnGotFocus and false in OnLostFocus; it is one of the three focus signals
		/// that HasFocusResolved combines.
		/// </summary>
		private bool _hasFocus;

		#endregion //Member Variables

		#region Properties

		#region Attached

		#region MarginDefinition

		/// <summary>
		/// Read-only attached property that AddMarginToPanel sets on each margin presenter. It maps
		/// a presenter back to its MarginBase when margins are sorted or removed. The key is
		/// internal, so only this assembly can write it.
		/// </summary>
		internal static readonly DependencyPropertyKey MarginDefinitionPropertyKey = DependencyPropertyUtilities.RegisterAttachedReadOnly("MarginDefinition",
			typeof(MarginBase), typeof(EditorDocumentViewPresenter), null, null);

		internal static readonly DependencyProperty MarginDefinitionProperty =
			MarginDefinitionPropertyKey.DependencyProperty;

        internal static MarginBase GetMarginDefinition(DependencyObject d)
        {
            return (MarginBase)d.GetValue(MarginDefinitionProperty);
        }
 

		#endregion //MarginDefinition


		#region MarginPosition

		/// <summary>
		/// Read-only attached property with a default of 0. SortMarginPositionsInLocation sets it
		/// on each presenter to the zero-based index of its margin in the sorted order for that
		/// panel.
		/// </summary>
		internal static readonly DependencyPropertyKey MarginPositionPropertyKey = DependencyPropertyUtilities.RegisterAttachedReadOnly("MarginPosition",
			typeof(int), typeof(EditorDocumentViewPresenter), 0, null);

		internal static readonly DependencyProperty MarginPositionProperty =
			MarginPositionPropertyKey.DependencyProperty;

        internal static int GetMarginPosition(DependencyObject d)
        {
            return (int)d.GetValue(MarginPositionProperty);
        }
	

		#endregion //MarginPosition
		
		#endregion //Attached

		#region DocumentView

		/// <summary>
		/// Set once in the constructor and validated as non-null. Most input and IME members cast
		/// it to EditorDocumentView; the input overrides skip their forwarding when the cast fails.
		/// </summary>
		internal DocumentViewBase DocumentView
		{
			get;
            private set;
		}

		#endregion //DocumentView

		#region HasFocusResolved

		internal bool HasFocusResolved
		{
			get
			{
				// Requires both local focus and focus on the owning editor. Local focus comes from
				// the _hasFocus flag, logical focus or keyboard focus within. If the presenter is
				// focused but the SyntaxEditor does not contain keyboard focus, the result is
				// false.
				return (_hasFocus || this.IsFocused || this.IsKeyboardFocusWithin) && DocumentView.SyntaxEditor.IsKeyboardFocusWithin;
			}
		}

		#endregion //HasFocusResolved

        #region HorizontalScrollBarArea

        internal EditorDocumentViewScrollBarArea HorizontalScrollBarArea
        {
            get
            {
                return _horizontalScrollBarArea;
            }
        }
        #endregion

        #region LastGotFocusTickCount

        /// <summary>
        /// Holds Environment.TickCount from the last OnGotFocus: milliseconds since system start,
        /// which wraps around to negative values on long uptimes.
        /// </summary>
        private int _lastGotFocusTickCount;

        internal int LastGotFocusTickCount
        {
            get { return _lastGotFocusTickCount; }
        }

        #endregion //LastGotFocusTickCount	
    
		#region SyntaxEditor

		/// <summary>
		/// Taken from documentView.SyntaxEditor in the constructor, which throws if it is null.
		/// </summary>
		internal XamSyntaxEditor SyntaxEditor
		{
            get;
            private set;
		}

		#endregion //SyntaxEditor

		#region TextArea

		internal EditorDocumentViewTextArea TextArea
		{
			get
			{
				return _textArea;
			}
		}

		#endregion //TextArea

		#region VerticalScrollBarArea

		internal EditorDocumentViewScrollBarArea VerticalScrollBarArea
		{
			get
			{
				return _verticalScrollBarArea;
			}
		}

		#endregion //VerticalScrollBarArea

		#endregion //Properties

		#region Constructor

		/// <summary>
		/// Validates the view and its editor, then subscribes to zoom and custom-margin changes. It
		/// creates the IME helper if IME is enabled and the document is writable, and binds the IME
		/// attached properties. The template is not applied yet, so margins and zoom are only set
		/// up later in OnApplyTemplate.
		/// </summary>
		internal EditorDocumentViewPresenter(DocumentViewBase documentView)
		{
			CoreUtilities.ValidateNotNull(documentView, "documentView");
			CoreUtilities.ValidateNotNull(documentView.SyntaxEditor, "documentView.SyntaxEditor");

			this.DocumentView = documentView;
			this.SyntaxEditor = documentView.SyntaxEditor;

			_customMarginVersionTracker = new PropertyValueTracker(this.SyntaxEditor, DependencyPropertyUtilities.GetName(XamSyntaxEditor.CustomMarginVersionProperty), this.OnCustomMarginVersionChanged);
			_zoomLevelTracker = new PropertyValueTracker(this.SyntaxEditor, DependencyPropertyUtilities.GetName(XamSyntaxEditor.ZoomLevelProperty), this.OnZoomLevelChanged);

            this.UpdateImeEditorHelperStatus();            
            this.BindImeAttachedPropertiesToSyntaxEditor();
		}

		#endregion //Constructor

		#region Base Overrides

        #region ArrangeOverride
        protected override Size ArrangeOverride(Size finalSize)
        {
            // Copies the editor's background on every arrange pass, so the presenter follows the
            // SyntaxEditor's Background without a binding.
            this.Background = this.SyntaxEditor.Background;

            return base.ArrangeOverride(finalSize);
        }
        #endregion

        #region OnApplyTemplate

        /// <summary>
        /// Resolves the template parts in a fixed order and throws InvalidOperationException for
        /// any required part that is missing. The message is built from the
        /// "LE_MissingTemplatePart" resource with the part name, its expected type name and this
        /// control's type name. After all parts are found, it syncs zoom, adds built-in margins,
        /// then adds custom margins. Built-in margins must come first because VerifyCustomMargins
        /// removes only non-built-in presenters before re-adding custom ones.
        /// </summary>
        public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

            if(this.DocumentView != null)
                this.DocumentView.CreateAdornmentGeneratorsIfNecessary();

			// text area.
			_textArea = this.GetTemplateChild(TextAreaName) as EditorDocumentViewTextArea;
			if (_textArea == null)
            {
                throw new InvalidOperationException(SyntaxEditorUtilities.GetString("LE_MissingTemplatePart",
                    TextAreaName,
                    typeof(EditorDocumentViewTextArea).Name,
                    typeof(EditorDocumentViewPresenter).Name));
            }
			// The text area is initialized as soon as it is found, before the remaining parts are
			// checked. If a later part is missing, the exception is thrown after this
			// initialization has already run.
			_textArea.Initialize(this.DocumentView);

			
			// text area host grid
			_textAreaHostGrid = this.GetTemplateChild(TextAreaHostGridName) as Grid;
			// The host grid is optional: when it is absent no exception is thrown and only the
			// clipping is skipped. With ClipToBounds, content of the text area that is larger than
			// the grid is not drawn outside it.
			if (_textAreaHostGrid != null)
				_textAreaHostGrid.ClipToBounds = true;


			// vertical scrollbarstackpanel
			_verticalScrollBarArea = this.GetTemplateChild(VerticalScrollBarAreaName) as EditorDocumentViewScrollBarArea;
			if (_verticalScrollBarArea == null)
			{
				throw new InvalidOperationException(SyntaxEditorUtilities.GetString("LE_MissingTemplatePart",
					VerticalScrollBarAreaName,
					typeof(EditorDocumentViewScrollBarArea).Name,
					typeof(EditorDocumentViewPresenter).Name));
			}

			// horizontal scrollbarstackpanel
			_horizontalScrollBarArea = this.GetTemplateChild(HorizontalScrollBarAreaName) as EditorDocumentViewScrollBarArea;
			if (_horizontalScrollBarArea == null)
			{
				throw new InvalidOperationException(SyntaxEditorUtilities.GetString("LE_MissingTemplatePart",
					HorizontalScrollBarAreaName,
					typeof(EditorDocumentViewScrollBarArea).Name,
					typeof(EditorDocumentViewPresenter).Name));
			}

			// left margin area.
			_leftMarginArea = this.GetTemplateChild(LeftMarginAreaName) as EditorDocumentViewMarginPanel;
			if (_leftMarginArea == null)
			{
				throw new InvalidOperationException(SyntaxEditorUtilities.GetString("LE_MissingTemplatePart",
					LeftMarginAreaName,
					typeof(EditorDocumentViewMarginPanel).Name,
					typeof(EditorDocumentViewPresenter).Name));
			}

			// top margin area.
			_topMarginArea = this.GetTemplateChild(TopMarginAreaName) as EditorDocumentViewMarginPanel;
			if (_topMarginArea == null)
			{
				throw new InvalidOperationException(SyntaxEditorUtilities.GetString("LE_MissingTemplatePart",
					TopMarginAreaName,
					typeof(EditorDocumentViewMarginPanel).Name,
					typeof(EditorDocumentViewPresenter).Name));
			}

			// right margin area.
			_rightMarginArea = this.GetTemplateChild(RightMarginAreaName) as EditorDocumentViewMarginPanel;
			if (_rightMarginArea == null)
			{
				throw new InvalidOperationException(SyntaxEditorUtilities.GetString("LE_MissingTemplatePart",
					RightMarginAreaName,
					typeof(EditorDocumentViewMarginPanel).Name,
					typeof(EditorDocumentViewPresenter).Name));
			}

			// bottom margin area.
			_bottomMarginArea = this.GetTemplateChild(BottomMarginAreaName) as EditorDocumentViewMarginPanel;
			if (_bottomMarginArea == null)
			{
				throw new InvalidOperationException(SyntaxEditorUtilities.GetString("LE_MissingTemplatePart",
					BottomMarginAreaName,
					typeof(EditorDocumentViewMarginPanel).Name,
					typeof(EditorDocumentViewPresenter).Name));
			}

			// text area layout transformer and scale transform.
			_textAreaLayoutTransformer = this.GetTemplateChild(TextAreaLayoutTransformerName) as LayoutTransformer;
			if (_textAreaLayoutTransformer == null)
			{
				throw new InvalidOperationException(SyntaxEditorUtilities.GetString("LE_MissingTemplatePart",
					TextAreaLayoutTransformerName,
					typeof(LayoutTransformer).Name,
					typeof(EditorDocumentViewPresenter).Name));
			}
			// SyncZoomLevel writes the zoom factor into this named ScaleTransform and then has the
			// LayoutTransformer apply it, so both parts are required.
			_textAreaScaleTransform = this.GetTemplateChild(TextAreaScaleTransformName) as ScaleTransform;
			if (_textAreaScaleTransform == null)
			{
				throw new InvalidOperationException(SyntaxEditorUtilities.GetString("LE_MissingTemplatePart",
					TextAreaScaleTransformName,
					typeof(ScaleTransform).Name,
					typeof(EditorDocumentViewPresenter).Name));
			}

			// Zoom is applied before the margins are created, and the margins need all four panels
			// resolved above.
			this.SyncZoomLevel();
			this.CreateBuiltInMargins();
			this.VerifyCustomMargins();

			this.EnsureVisualStates();
		}

		#endregion // OnApplyTemplate
        
		#region OnGotFocus

		/// <summary>
		/// Called when the control gets focus.
		/// </summary>
		/// <param name="e">Event Arguments</param>
		protected override void OnGotFocus(RoutedEventArgs e)
		{
			// Records the focus time and sets the focus flag. It then refreshes caret visibility
			// and invalidates every adornment layer so they redraw with the new focus state. Base
			// handling runs first.
			base.OnGotFocus(e);
            _lastGotFocusTickCount = System.Environment.TickCount;

			_hasFocus = true;

			var editorDocumentView = this.DocumentView as EditorDocumentView;
			if (editorDocumentView != null)
				editorDocumentView.Caret.UpdateVisibility();

			if (this.TextArea != null)
				this.TextArea.AdornmentLayersManager.InvalidateAllLayers();
		}

		#endregion //OnGotFocus

		#region OnKeyDown

		/// <summary>
		/// Occurs when a key is pressed while the control has focus.
		/// </summary>
		/// <param name="e">Event Arguments</param>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			// The keyboard handler gets the event by reference before base.OnKeyDown, so it sees
			// the key first and may replace the arguments that the base then receives.
			if (this.DocumentView is EditorDocumentView)
				(this.DocumentView as EditorDocumentView).KeyboardHandler.OnKeyDown(ref e);

			base.OnKeyDown(e);
		}

		#endregion //OnKeyDown

		#region OnLostFocus

		/// <summary>
		/// Called when the control loses focus.
		/// </summary>
		/// <param name="e">Event Arguments</param>
		protected override void OnLostFocus(RoutedEventArgs e)
		{
			base.OnLostFocus(e);

			// Clears the flag after base handling. Caret visibility and adornment layers are
			// refreshed the same way as on got focus.
			_hasFocus = false;

			var editorDocumentView = this.DocumentView as EditorDocumentView;
			if(editorDocumentView != null)
				editorDocumentView.Caret.UpdateVisibility();

			if (this.TextArea != null)
				this.TextArea.AdornmentLayersManager.InvalidateAllLayers();
		}

		#endregion //OnLostFocus

		#region OnMouseEnter

		/// <summary>
		/// Called when the mouse enters this control.
		/// </summary>
		/// <param name="e">Event Arguments</param>
		protected override void OnMouseEnter(MouseEventArgs e)
		{
			if (this.DocumentView is EditorDocumentView)
				(this.DocumentView as EditorDocumentView).MouseHandler.OnMouseEnter(e);

			base.OnMouseEnter(e);
		}

		#endregion //OnMouseEnter

		#region OnMouseLeave

		/// <summary>
		/// Called when the mouse leaves this control.
		/// </summary>
		/// <param name="e">Event Arguments</param>
		protected override void OnMouseLeave(MouseEventArgs e)
		{
			if (this.DocumentView is EditorDocumentView)
				(this.DocumentView as EditorDocumentView).MouseHandler.OnMouseLeave(e);

			base.OnMouseLeave(e);
		}

		#endregion //OnMouseLeave

		#region OnMouseLeftButtonDown

		/// <summary>
		/// Called when the left mouse button is pressed while the mouse is over this control.
		/// </summary>
		/// <param name="e">Event Arguments</param>
		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			// A press with ClickCount 2 goes only to the double-click handler, without activating
			// the view or moving focus. Any other count, including 3 for a triple click, takes the
			// single-press path: activate the view, set logical and keyboard focus, then call the
			// handler with false. For an EditorDocumentView the event is always marked handled,
			// yet base.OnMouseLeftButtonDown still runs.
			var editorDocumentView = this.DocumentView as EditorDocumentView;

			if (editorDocumentView != null)
			{
				if (e.ClickCount == 2)
				{
					editorDocumentView.MouseHandler.OnMouseDoubleClick(e);
				}
				else
				{
					editorDocumentView.Activate();
					// Focus is taken before the handler sees the press, so the press is handled
					// with this presenter already focused.
					this.Focus();
					Keyboard.Focus(this);
					editorDocumentView.MouseHandler.OnMouseLeftButtonDown(e, false);
				}

				e.Handled = true;
			}

			base.OnMouseLeftButtonDown(e);
		}

		#endregion //OnMouseLeftButtonDown

		#region OnMouseLeftButtonUp

		/// <summary>
		/// Called when the left mouse button is released while the mouse is over this control.
		/// </summary>
		/// <param name="e">Event Arguments</param>
		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			if (this.DocumentView is EditorDocumentView)
				(this.DocumentView as EditorDocumentView).MouseHandler.OnMouseLeftButtonUp(e);

			base.OnMouseLeftButtonUp(e);
		}


		#endregion //OnMouseLeftButtonUp

		#region OnMouseMove

		/// <summary>
		/// Called when the mouse is moved while over this control.
		/// </summary>
		/// <param name="e">Event Arguments</param>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (this.DocumentView is EditorDocumentView)
				(this.DocumentView as EditorDocumentView).MouseHandler.OnMouseMove(e);

			base.OnMouseMove(e);
		}

		#endregion //OnMouseMove

		#region OnMouseWheel

		/// <summary>
		/// Called when the mouse wheel is scrolled while over this control.
		/// </summary>
		/// <param name="e">Event Arguments</param>
		protected override void OnMouseWheel(MouseWheelEventArgs e)
		{
            // The wheel is forwarded for scrolling only when SyntaxEditor.ShouldZoom() returns
            // false. When it returns true the presenter does not scroll, and base handling still
            // runs.
            if(this.DocumentView is EditorDocumentView && !this.SyntaxEditor.ShouldZoom())
				(this.DocumentView as EditorDocumentView).MouseHandler.OnMouseWheel(e);

			base.OnMouseWheel(e);
        }

		#endregion //OnMouseWheel

		#region OnTextInput

		/// <summary>
		/// Occurs when a text input event is recieved while the control has focus.
		/// </summary>
		/// <param name="e">Event Arguments</param>
		protected override void OnTextInput(TextCompositionEventArgs e)
		{
            // Typed text reaches the keyboard handler by reference before base handling, the same
            // way key-down does.
            if (this.DocumentView as EditorDocumentView != null)
                (this.DocumentView as EditorDocumentView).KeyboardHandler.OnTextInput(ref e);
            

			base.OnTextInput(e);
		}

		#endregion //OnTextInput

		#endregion //Base Overrides	

		#region Methods

		#region Public (IImeEditor Implementation)



		#region DebugId

		/// <summary>
		/// A constant tag that is passed with every ImeDebugHelpers message written by this class.
		/// </summary>
		string IImeEditor.DebugId
		{
			get { return "XamSyntaxEditor"; }
		}

		#endregion //DebugId

		#region EditorElement

		FrameworkElement IImeEditor.EditorElement
		{
			get { return this; }
		}

		#endregion //EditorElement

		#region ImeMessageHookMode

		ImeMessageHookMode IImeEditor.ImeMessageHookMode
		{
			// Tells the IME layer to hook input-method messages automatically whenever this
			// element has keyboard focus.
			get { return ImeMessageHookMode.ImeMessageHookModeAutomaticOnKeyboardFocus; }
		}

		#endregion //ImeMessageHookMode

		#region ImeEditorHelperState

		/// <summary>
		/// This and the other IImeEditor members below cast DocumentView to EditorDocumentView
		/// without a type check; they require the view to be an EditorDocumentView.
		/// </summary>
		ImeEditorHelperState IImeEditor.ImeEditorHelperState
		{
			get { return (this.DocumentView as EditorDocumentView).ImeEditorHelperState; }
		}

		#endregion //ImeEditorHelperState

		#region PreferredCompositionWindowRect

		Rect IImeEditor.PreferredCompositionWindowRect
		{
			get
			{
				return this.GetPreferredCompositionWindowRect();
			}
		}

		#endregion //PreferredCompositionWindowRect

		#region SelectionLength

		int IImeEditor.SelectionLength
		{
			get { return (this.DocumentView as EditorDocumentView).SelectionManager.SelectionLength; }
		}

		#endregion //SelectionLength

		#region SelectionStart

		int IImeEditor.SelectionStart
		{
			// SelectionStart and SelectionEnd are snapshot points; the cast turns each into a
			// character offset in the document.
			get { return (int)(this.DocumentView as EditorDocumentView).SelectionManager.SelectionStart; }
		}

		#endregion //SelectionStart

        #region SelectionEnd

        int IImeEditor.SelectionEnd
        {
            get { return (int)(this.DocumentView as EditorDocumentView).SelectionManager.SelectionEnd; }
        }

        #endregion //SelectionEnd

        #region DeleteRange

        /// <summary>
        /// Replaces the range [start, start + length) with an empty string, using the caret's
        /// snapshot point as the reference. For example, start 5 and length 3 removes characters 5,
        /// 6 and 7.
        /// </summary>
        void IImeEditor.DeleteRange(int start, int length)
        {
            EditorDocumentView docView = this.DocumentView as EditorDocumentView;
            TextDocument document = docView.Document;

            var caret = this.SyntaxEditor.Caret;

            SyntaxEditorUtilities.ReplaceTextHelper(docView, document, 
				caret.SnapshotPoint, "", start, length);

            ImeDebugHelpers.WriteImeDebugMessage("@@@@   IImeEditor.DeleteRange Start= '" + start.ToString() + "', Length='" + length.ToString() + "'", ((IImeEditor)this).DebugId);
        }

        #endregion

        #region EnsureCaretIsVisible

        void IImeEditor.EnsureCaretIsVisible()
        {
            (this.DocumentView as EditorDocumentView).VerifyLineWithCaretIsFullyInViewAfterNextLayout();

            ImeDebugHelpers.WriteImeDebugMessage("@@@@   IImeEditor.EnsureCaretIsVisible", ((IImeEditor)this).DebugId);
        }

        #endregion //EnsureCaretIsVisible

        #region GetCandidateWindowExclusionRect

		/// <summary>
		/// Returns where the IME candidate window must not cover the composition, in device pixels.
		/// Both offsets are clamped to valid snapshot points and mapped to line and character. If
		/// either line has no view line, the default rect at the origin is returned, 100 wide and
		/// 30 tall. Otherwise the top-left comes from the start character and the bottom-right from
		/// the end character plus the end line's height. Both X values are shifted by the
		/// horizontal scroll offset and clamped at 0: an X of 250 with an offset of 40 gives 210,
		/// while an offset of 300 gives 0.
		/// </summary>
		Rect IImeEditor.GetCandidateWindowExclusionRect(int compositionStartOffset, int compositionEndOffset)
        {
			var view = this.DocumentView as EditorDocumentView;
			var snapshot = view.CurrentSnapshot;
			var exclusionRect = new Rect(new Size(100d, 30d));
			var compStart = SyntaxEditorUtilities.EnsureSnapshotPointIsValid(new SnapshotPoint(snapshot, compositionStartOffset));
			var compEnd = SyntaxEditorUtilities.EnsureSnapshotPointIsValid(new SnapshotPoint(snapshot, compositionEndOffset));
			var startLocation = compStart.GetTextLocation();
			var endLocation = compEnd.GetTextLocation();
			var startLine = view.ViewLineFromLineIndex(startLocation.Line);
			var endLine = view.ViewLineFromLineIndex(endLocation.Line);

			if (startLine == null || endLine == null )
				return exclusionRect;

			var topLeft = view.ViewPointFromTextAreaPoint(startLine.PointFromCharacterIndex(startLocation.Character));
			var bottomRight = view.ViewPointFromTextAreaPoint(endLine.PointFromCharacterIndex(endLocation.Character));
			bottomRight.Y += endLine.Bounds.Height;

			topLeft.X = Math.Max(0, topLeft.X - view.HorizontalLineOffset);
			bottomRight.X = Math.Max(0, bottomRight.X - view.HorizontalLineOffset);

			return this.GetTransformedRectFromTextAreaPoints(topLeft, bottomRight, exclusionRect);
        }
		#endregion //GetCandidateWindowExclusionRect

		#region InsertText

		/// <summary>
		/// When the offset equals the selection start, the text is sent through the keyboard
		/// handler as if typed. Any other offset inserts directly at that offset in the current
		/// snapshot. advanceCaret and adornmentStyle are only written to the debug log.
		/// </summary>
		void IImeEditor.InsertText(int offset, string text, bool advanceCaret, ImeClauseAdornmentStyle adornmentStyle)
        {
			EditorDocumentView docView = this.DocumentView as EditorDocumentView;
            TextDocument document = docView.Document;

            // Since we handle DeleteRange separately, we should not try and replace selected text here - we should insert at the offset.
            if(offset == (int)docView.SelectionManager.SelectionStart)
                docView.KeyboardHandler.OnTextInput(text);
            else
               SyntaxEditorUtilities.InsertTextHelper(docView, document,
				   new SnapshotPoint(document.CurrentSnapshot, offset), text, offset);

            ImeDebugHelpers.WriteImeDebugMessage("@@@@   IImeEditor.InsertText Offset= '" + offset.ToString() + "', Text='" + text + ", Style: '" + System.Enum.GetName(typeof(ImeClauseAdornmentStyle), adornmentStyle) + "', AdvanceCaret='" + advanceCaret.ToString() + "'", ((IImeEditor)this).DebugId);
        }

        #endregion //InsertText

        #region OnCompositionStarting

        /// <summary>
        /// Starts an undo transaction on the document's UndoManager and keeps it in
        /// _currentCompositionTransaction. The edits made during the composition are then committed
        /// or rolled back together in OnCompositionEnding.
        /// </summary>
        void IImeEditor.OnCompositionStarting()
        {
			EditorDocumentView docView = this.DocumentView as EditorDocumentView;
            TextDocument document = docView.Document;
			_currentCompositionTransaction = new EditorUndoTransaction(document, docView); 
            ImeDebugHelpers.WriteImeDebugMessage("@@@@   IImeEditor.OnCompositionStarting - Starting Transaction'", ((IImeEditor)this).DebugId);

            document.UndoManager.StartTransaction(_currentCompositionTransaction);
        }

        #endregion        

        #region OnCompositionEnding
        /// <summary>
        /// A discarded composition rolls back its transaction; any other ending commits it. Neither
        /// happens if the transaction is already closed. The field is cleared whenever it was set,
        /// so a second call, or a call without a started composition, does nothing.
        /// </summary>
        void IImeEditor.OnCompositionEnding(bool compositionDiscarded)
        {
        	if (_currentCompositionTransaction != null)
        	{
        		if (_currentCompositionTransaction.IsClosed == false)
        		{
        			if (compositionDiscarded)
        			{
        				ImeDebugHelpers.WriteImeDebugMessage("@@@@   IImeEditor.OnCompositionEnding - Rolling Back Transaction'",
        				                                     ((IImeEditor) this).DebugId);
        			
        				_currentCompositionTransaction.Rollback();
        			}
        			else
        			{
        				ImeDebugHelpers.WriteImeDebugMessage("@@@@   IImeEditor.OnCompositionEnding - Committing Transaction'",
        				                                     ((IImeEditor) this).DebugId);
        				_currentCompositionTransaction.Commit();
        			}
        		}

                _currentCompositionTransaction = null;
        	}
        }
		#endregion //OnCompositionEnding
		#region SetSelection
		/// <summary>
		/// Both ends are built on the current snapshot: start 10 and length 4 sets the start to
		/// offset 10 and the end to 14. The returned pair is read back from the selection manager
		/// after the assignment, not copied from the arguments.
		/// </summary>
		Tuple<int, int> IImeEditor.SetSelection(int start, int length)
        {
			var view = this.DocumentView as EditorDocumentView;
			ViewSelectionManager selectionManager = view.SelectionManager;
			var document = view.Document;

            selectionManager.SelectionStart = new SnapshotPoint(document.CurrentSnapshot, start);
            selectionManager.SelectionEnd = new SnapshotPoint(document.CurrentSnapshot, start + length);

            ImeDebugHelpers.WriteImeDebugMessage("@@@@   IImeEditor.SetSelection Start= '" + start.ToString() + "', Length='" + length.ToString() + "'", ((IImeEditor)this).DebugId);

            return new Tuple<int, int>((int)selectionManager.SelectionStart, selectionManager.SelectionLength);
        }

		// Gets the rect in device coordinates given the input points in this presenters coordinate
		// system.
		/// <summary>
		/// Returns the rect in device coordinates given the input points in this presenters coordinate
		/// system.
		/// </summary>
		/// <param name="topLeft"></param>
		/// <param name="bottomRight"></param>
		/// <param name="defaultRect"></param>
		/// <returns></returns>
		[SecuritySafeCritical]
		private Rect GetTransformedRectFromTextAreaPoints(Point topLeft, Point bottomRight, Rect defaultRect)
		{
			var rect = defaultRect;
			var source = PresentationSource.FromVisual(this);

			if(source != null)
			{
				var rootVisual = source.RootVisual;
				if (rootVisual != null)
				{
					var transformPresenterToRootSource = this.TransformToAncestor(rootVisual);

					transformPresenterToRootSource.TryTransform(topLeft, out topLeft);
					transformPresenterToRootSource.TryTransform(bottomRight, out bottomRight);

					var rootHwndSource = PresentationSource.FromVisual(this) as HwndSource;

					topLeft = rootHwndSource.CompositionTarget.TransformToDevice.Transform(topLeft);
					bottomRight = rootHwndSource.CompositionTarget.TransformToDevice.Transform(bottomRight);

					rect.X = topLeft.X;
					rect.Y = topLeft.Y;
					rect.Width = Math.Max(100d, bottomRight.X - topLeft.X);
					rect.Height = Math.Max(30d, bottomRight.Y - topLeft.Y);
				}
			}
			return rect;
		}
		#endregion //SetSelection

		#endregion //Public (IImeEditor Implementation)

		#region Internal

		#region ForceImeCompositionEnd

		/// <summary>
		/// Does nothing without an IME helper. Otherwise it asks the helper to complete the
		/// composition, passing false, and only while the view's IME state reports an active
		/// composition.
		/// </summary>
		internal void ForceImeCompositionEnd()
        {
            if (this._imeEditorHelper == null)
                return;

            if ((this.DocumentView as EditorDocumentView).ImeEditorHelperState.IsInComposition)
                this._imeEditorHelper.CompleteComposition(false);
        }

        #endregion

        #region GetMarginAreaHeight

        /// <summary>
        /// Returns the rendered height of the panel for the given location, so the template must
        /// already be applied. An unrecognized location asserts in debug builds and returns 0.
        /// </summary>
        internal double GetMarginAreaHeight(EditorDocumentViewMarginLocation marginLocation)
		{
			switch (marginLocation)
			{
				case EditorDocumentViewMarginLocation.Left:
					return _leftMarginArea.ActualHeight;

				case EditorDocumentViewMarginLocation.Top:
					return _topMarginArea.ActualHeight;

				case EditorDocumentViewMarginLocation.Right:
					return _rightMarginArea.ActualHeight;

				case EditorDocumentViewMarginLocation.Bottom:
					return _bottomMarginArea.ActualHeight; 
			}

			Debug.Assert(false, "Unrecognized margin location");
			return 0.0;
		}

		#endregion // GetMarginAreaHeight

		#region GetMarginAreaWidth

		/// <summary>
		/// The width counterpart of GetMarginAreaHeight, with the same precondition and the same 0
		/// result for an unrecognized location.
		/// </summary>
		internal double GetMarginAreaWidth(EditorDocumentViewMarginLocation marginLocation)
		{
			switch (marginLocation)
			{
				case EditorDocumentViewMarginLocation.Left:
					return _leftMarginArea.ActualWidth;

				case EditorDocumentViewMarginLocation.Top:
					return _topMarginArea.ActualWidth;

				case EditorDocumentViewMarginLocation.Right:
					return _rightMarginArea.ActualWidth;

				case EditorDocumentViewMarginLocation.Bottom:
					return _bottomMarginArea.ActualWidth;  
			}

			Debug.Assert(false, "Unrecognized margin location");
			return 0.0;
		}

		#endregion // GetMarginAreaWidth

        #region OnDocumentReadOnlyStatusChange

        /// <summary>
        /// A read-only document must not receive IME input, so read-only changes re-run the helper
        /// creation and disposal logic.
        /// </summary>
        internal void OnDocumentReadOnlyStatusChange()
        {
            this.UpdateImeEditorHelperStatus();            
        }

        #endregion

        #region OnImeStateChanged

        /// <summary>
        /// Re-evaluates whether the IME helper should exist after the editor's IME settings change.
        /// </summary>
        internal void OnImeStateChanged()
        {
            this.UpdateImeEditorHelperStatus();
        }

        #endregion        

        #region OnUnloaded

        /// <summary>
        /// Disposes the IME helper and clears the field. A later UpdateImeEditorHelperStatus call
        /// can create a new one.
        /// </summary>
        internal void OnUnloaded()
        {
            // We want to dispose of our Ime Helper since we can't use it anymore.
            if (this._imeEditorHelper != null)
            {
                this._imeEditorHelper.Dispose();
                this._imeEditorHelper = null;
            }
        } 
        #endregion        

        #region RemoveAllMarginPresenters

        /// <summary>
        /// Unlike VerifyCustomMargins, this passes true, so built-in presenters are removed as
        /// well. Each margin's OnPresenterDiscarded is called for every presenter removed.
        /// </summary>
        internal void RemoveAllMarginPresenters()
        {
            RemoveMarginPresentersFromMarginPanel(_leftMarginArea, true);
			RemoveMarginPresentersFromMarginPanel(_topMarginArea, true);
			RemoveMarginPresentersFromMarginPanel(_rightMarginArea, true);
			RemoveMarginPresentersFromMarginPanel(_bottomMarginArea, true);
        }

        #endregion //RemoveAllMarginPresenters

		#endregion // Internal

		#region Private

		#region AddMarginToPanel

		/// <summary>
		/// The attached MarginDefinition is set before the presenter joins a panel. A Location
		/// outside the four cases adds the presenter to no panel, though the property is still set.
		/// </summary>
		private void AddMarginToPanel(MarginBase margin, FrameworkElement marginPresenter)
		{
			// Set the attached DP on the margin presenter.
			marginPresenter.SetValue(MarginDefinitionPropertyKey, margin);

			switch (margin.Location)
			{
				case EditorDocumentViewMarginLocation.Left:
					_leftMarginArea.Children.Add(marginPresenter);
					break;

				case EditorDocumentViewMarginLocation.Top:
					_topMarginArea.Children.Add(marginPresenter);
					break;

				case EditorDocumentViewMarginLocation.Right:
					_rightMarginArea.Children.Add(marginPresenter);
					break;

				case EditorDocumentViewMarginLocation.Bottom:
					_bottomMarginArea.Children.Add(marginPresenter);
					break;
			}
		}

		#endregion //AddMarginToPanel

		#region BindBuiltInMarginVisibility

		private void BindBuiltInMarginVisibility(FrameworkElement marginPresenter, DependencyProperty property)
		{
			// Binds the presenter's Visibility one way to the editor property named by the given
			// dependency property, so changing that editor property shows or hides the margin.
			Binding binding = new Binding(DependencyPropertyUtilities.GetName(property));
			binding.Source = this.SyntaxEditor;
			binding.Mode = BindingMode.OneWay;

			marginPresenter.SetBinding(UIElement.VisibilityProperty, binding);
		}

		#endregion //BindBuiltInMarginVisibility

        #region BindImeAttachedPropertiesToSyntaxEditor

        /// <summary>
        /// Makes the editor's InputLanguage and PreferredImeState attached values flow one way to
        /// this presenter. WPF then applies the editor's input language and IME state while the
        /// presenter has focus.
        /// </summary>
        private void BindImeAttachedPropertiesToSyntaxEditor()
        {
            Binding binding = new Binding();
            binding.Path = new PropertyPath(InputLanguageManager.InputLanguageProperty);
            binding.Source = this.DocumentView.SyntaxEditor;
            binding.Mode = BindingMode.OneWay;

            this.SetBinding(InputLanguageManager.InputLanguageProperty, binding);

            binding = new Binding();
            binding.Path = new PropertyPath(InputMethod.PreferredImeStateProperty);
            binding.Source = this.DocumentView.SyntaxEditor;
            binding.Mode = BindingMode.OneWay;

            this.SetBinding(InputMethod.PreferredImeStateProperty, binding);
        }

        #endregion

		#region CreateBuiltInMargins

		/// <summary>
		/// Creates a presenter for each built-in margin of an EditorDocumentView. Line-number and
		/// ruler presenters get their Visibility bound to the matching editor property. Other view
		/// types add no margins, but the panels are still sorted.
		/// </summary>
		private void CreateBuiltInMargins()
		{
			EditorDocumentView docView = this.DocumentView as EditorDocumentView;

			if (docView != null)
			{
				foreach (MarginBase margin in docView.BuiltInMargins)
				{
					FrameworkElement marginPresenter = margin.CreatePresenter(this.DocumentView);

					if (margin is LineNumberMargin)
					{
						BindBuiltInMarginVisibility(marginPresenter, XamSyntaxEditor.LineNumberMarginVisibilityProperty);
					}

					if (margin is RulerMargin)
					{
						BindBuiltInMarginVisibility(marginPresenter, XamSyntaxEditor.RulerMarginVisibilityProperty);
					}

					AddMarginToPanel(margin, marginPresenter);
				}
			}

			this.SortAllMarginPositions();
		}

		#endregion //CreateBuiltInMargins

		#region EnsureVisualStates

		private void EnsureVisualStates()
		{
		}

		#endregion //EnsureVisualStates

        #region GetIsImeEnabledOnControl

        private bool GetIsImeEnabledOnControl()
        {
            // Checks the SyntaxEditor, not this presenter: IME counts as enabled only if input
            // methods are enabled on the editor and not suspended.
            return !InputMethod.GetIsInputMethodSuspended(this.SyntaxEditor) && InputMethod.GetIsInputMethodEnabled(this.SyntaxEditor);
        }

        #endregion

		#region GetPreferredCompositionWindowRect

		/// <summary>
		/// Builds a 100 by 100 rect whose top-left is at the caret's pixel location. It is moved
		/// into the root visual's coordinates and then transformed to device pixels; Rect.Transform
		/// with the device matrix scales the size as well as the position.
		/// </summary>
		[SecuritySafeCritical]
		private Rect GetPreferredCompositionWindowRect()
		{
			Point point = this.SyntaxEditor.Caret.PixelLocation;

			Point topLeft = new Point(point.X, point.Y);
			Rect textAreaRect = new Rect(topLeft.X, topLeft.Y, 100, 100);

			PresentationSource source = PresentationSource.FromVisual(this);
			Visual visual = source.RootVisual;

			if (visual != null)
			{
				Point origin = this.TransformToAncestor(visual).Transform(new Point(textAreaRect.Left, textAreaRect.Top));
				textAreaRect = new Rect(origin.X, origin.Y, textAreaRect.Width, textAreaRect.Height);

				Matrix m = source.CompositionTarget.TransformToDevice;
				textAreaRect.Transform(m);

				return textAreaRect;
			}
			return textAreaRect;
		}

		#endregion //GetPreferredCompositionWindowRect

		#region OnCustomMarginVersionChanged

		/// <summary>
		/// Before the template is applied the margin panels are null. OnApplyTemplate calls
		/// VerifyCustomMargins itself, so skipping the call here loses no changes.
		/// </summary>
		private void OnCustomMarginVersionChanged()
		{
			if (_leftMarginArea != null)
				this.VerifyCustomMargins();
		}

		#endregion //OnCustomMarginVersionChanged        

		#region OnZoomLevelChanged

		/// <summary>
		/// The scale transform exists only after OnApplyTemplate, which also calls SyncZoomLevel,
		/// so an earlier zoom change is picked up there.
		/// </summary>
		private void OnZoomLevelChanged()
		{
			if (_textAreaScaleTransform != null)
				this.SyncZoomLevel();
		}

		#endregion //OnZoomLevelChanged

		#region RemoveMarginPresentersFromMarginPanel

		/// <summary>
		/// Walks the children from last to first so that RemoveAt does not shift indexes not yet
		/// visited: with 3 children it visits 2, 1, then 0. Built-in presenters are kept unless
		/// includeBuiltInMarginPresenters is true. Each margin is told its presenter is discarded
		/// before the presenter is removed.
		/// </summary>
		private void RemoveMarginPresentersFromMarginPanel(EditorDocumentViewMarginPanel marginPanel, bool includeBuiltInMarginPresenters)
		{
			UIElementCollection marginPresenters = marginPanel.Children;
			for (int i = marginPresenters.Count - 1; i > -1; i--)
			{
				UIElement marginPresenter = marginPresenters[i];
				MarginBase margin = GetMarginDefinition(marginPresenter);

				if (margin.IsBuiltInMargin == false || includeBuiltInMarginPresenters)
				{
					margin.OnPresenterDiscarded(marginPresenter as FrameworkElement);

					marginPresenters.RemoveAt(i);
				}
			}
		}

		#endregion //RemoveMarginPresentersFromMarginPanel

		#region SortAllMarginPositions

		private void SortAllMarginPositions()
		{
			// Each panel is sorted on its own, so MarginPosition indexes start at 0 within each
			// location.
			this.SortMarginPositionsInLocation(_leftMarginArea);
			this.SortMarginPositionsInLocation(_topMarginArea);
			this.SortMarginPositionsInLocation(_rightMarginArea);
			this.SortMarginPositionsInLocation(_bottomMarginArea);
		}

		#endregion //SortAllMarginPositions

		#region SortMarginPositionsInLocation

		/// <summary>
		/// Collects the margin definitions in child order, sorts that list with PositionSorter,
		/// then writes each presenter's index in the sorted list to MarginPosition. If children A,
		/// B and C sort to C, A, B, then A gets 1, B gets 2 and C gets 0. When the position info is
		/// invalid, an error is logged and the order is undefined. A presenter without a definition
		/// gets -1 from IndexOf.
		/// </summary>
		private void SortMarginPositionsInLocation(EditorDocumentViewMarginPanel marginPanel)
		{
			UIElementCollection marginPresenters = marginPanel.Children;
			int presenterCount = marginPresenters.Count;
			List<ISupportPositioning> margins = new List<ISupportPositioning>(presenterCount);

			for (int i = 0; i < presenterCount; i++)
			{
				MarginBase margin = GetMarginDefinition(marginPresenters[i]);

				if (margin != null)
					margins.Add(margin);
			}

			bool positionInfoValid;
			PositionSorter.Sort(margins, out positionInfoValid, null);

			if (!positionInfoValid)
			{
				SyntaxEditorUtilities.LogDebuggerError(1,
					"Layout", "Invalid ISupportPositioning info specified for one or more Margins.  Margin order will be undefined.");
			}

			for (int i = 0; i < presenterCount; i++)
			{
				MarginBase marginDefinition = GetMarginDefinition(marginPresenters[i]);
				int index = margins.IndexOf(marginDefinition);
                (marginPresenters[i] as FrameworkElement).SetValue(MarginPositionPropertyKey, index);
			}
		}

		#endregion //SortMarginPositionsInLocation

		#region SyncZoomLevel

		private void SyncZoomLevel()
		{
			// The same resolved zoom factor is written to both axes so text scales uniformly; the
			// layout transformer is then told to apply the change.
			_textAreaScaleTransform.ScaleX = this.SyntaxEditor.ZoomLevelResolved;
			_textAreaScaleTransform.ScaleY = this.SyntaxEditor.ZoomLevelResolved;
			_textAreaLayoutTransformer.ApplyLayoutTransform();
		}

		#endregion //SyncZoomLevel

        #region UpdateImeEditorHelperStatus

        /// <summary>
        /// IME enabled on the editor and a writable document creates a helper if none exists. Any
        /// other combination disposes an existing helper and clears the field. Calling it again
        /// with unchanged state leaves the helper as it is.
        /// </summary>
        private void UpdateImeEditorHelperStatus()
        {
            bool isImeEnabled = this.GetIsImeEnabledOnControl();
            bool isReadOnly = this.DocumentView.Document.IsReadOnly;
            if (isImeEnabled && !isReadOnly)
            {
                if (this._imeEditorHelper == null)
                    this._imeEditorHelper = new ImeEditorHelper(this);
            }
            else if (this._imeEditorHelper != null)
            {
                this._imeEditorHelper.Dispose();
                this._imeEditorHelper = null;
            }
        }

        #endregion //UpdateImeEditorHelperStatus

		#region VerifyCustomMargins

		/// <summary>
		/// Rebuilds every custom margin: it removes all non-built-in presenters from the four
		/// panels, creates a fresh presenter for each non-built-in entry in the editor's
		/// CustomMargins, and re-sorts. Presenters are recreated on each call rather than reused.
		/// </summary>
		private void VerifyCustomMargins()
		{
			// We need to refresh our customs so remove them all.
			this.RemoveMarginPresentersFromMarginPanel(_leftMarginArea, false);
			this.RemoveMarginPresentersFromMarginPanel(_topMarginArea, false);
			this.RemoveMarginPresentersFromMarginPanel(_rightMarginArea, false);
			this.RemoveMarginPresentersFromMarginPanel(_bottomMarginArea, false);

			// Add all our Custom Margins
			foreach (MarginBase margin in this.SyntaxEditor.CustomMargins)
			{
				if (margin.IsBuiltInMargin==false)
				{
					FrameworkElement marginPresenter = margin.CreatePresenter(this.DocumentView);
					this.AddMarginToPanel(margin, marginPresenter);
				}
			}

			this.SortAllMarginPositions();
		}

		#endregion //VerifyCustomMargins

		#endregion //Private

		#endregion //Methods

		#region Private Members

        #region _currentCompositionTransaction

        /// <summary>
        /// Set in OnCompositionStarting and cleared in OnCompositionEnding; null whenever no
        /// composition transaction is open.
        /// </summary>
        private EditorUndoTransaction _currentCompositionTransaction;

        #endregion //_currentCompositionTransaction
    
		#region _imeEditorHelper

		/// <summary>
		/// Non-null only while IME is enabled on the editor and the document is writable;
		/// UpdateImeEditorHelperStatus and OnUnloaded create and dispose it.
		/// </summary>
		private ImeEditorHelper _imeEditorHelper;

		#endregion //_imeEditorHelper		

		#endregion //Private Members
	}
}
