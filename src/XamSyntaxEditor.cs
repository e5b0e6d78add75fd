using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Infragistics.AutomationPeers;
using Infragistics.Controls.Editors.Primitives;
using Infragistics.Documents;

namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// A control that displays and edits a <see cref="TextDocument"/> in one or two (split) document views.
	/// </summary>
	[TemplatePart(Name = EditorViewLayoutPanelName, Type = typeof(EditorViewLayoutPanel))]
	public partial class XamSyntaxEditor : Control
	{
		#region Member Variables

		private const string EditorViewLayoutPanelName = "EditorViewLayoutPanel";

		private ObservableCollection<DocumentViewBase> _views;
		private ObservableCollection<MarginBase> _customMargins;
		private EditorViewLayoutPanel _layoutPanel;
		private AmbientPropertyManager _ambientPropertyManager;
		private ClipboardManager _clipboardManager;
		private SelectionDragManager _selectionDragManager;
		private ClassificationAppearanceMap _defaultClassificationAppearanceMap;
		private TextDocumentAppearance _controlAppearance;
		private TextDocumentAppearance _lineNumberMarginAppearance;
		private EditorDocumentViewSplitStatus _splitStatus;
		private bool _isSplitOperationInProgress;
		private bool _isParsePending;
		private TextDocumentSnapshot _lastParsedSnapshot;

		#endregion //Member Variables

		#region Constructor

		static XamSyntaxEditor()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(XamSyntaxEditor), new FrameworkPropertyMetadata(typeof(XamSyntaxEditor)));

			// the presenter of the active view takes the keyboard focus (see OnGotFocus)
			IsTabStopProperty.OverrideMetadata(typeof(XamSyntaxEditor), new FrameworkPropertyMetadata(false));
		}

		/// <summary>
		/// Initializes a new <see cref="XamSyntaxEditor"/> with an empty <see cref="TextDocument"/>; its first document view is created with its template.
		/// </summary>
		public XamSyntaxEditor()
		{
			_views = new ObservableCollection<DocumentViewBase>();
			_customMargins = new ObservableCollection<MarginBase>();
			_customMargins.CollectionChanged += this.OnCustomMarginsChanged;
			_clipboardManager = new ClipboardManager();
			_selectionDragManager = new SelectionDragManager(this);
			_defaultClassificationAppearanceMap = CreateDefaultClassificationAppearanceMap();
			_ambientPropertyManager = new AmbientPropertyManager(this);
			_ambientPropertyManager.AmbientPropertyChanged += this.OnAmbientPropertyChanged;
			this.ApplyAmbientProperties();

			this.AllowDrop = true;
			this.Document = new TextDocument();
			this.UpdateMiniSplitterVisibility();
		}

		#endregion //Constructor

		#region Base Class Overrides

		#region MeasureOverride

		/// <summary>
		/// Measures the control, noting whether it was given infinite room in either direction.
		/// </summary>
		protected override Size MeasureOverride(Size constraint)
		{
			bool infiniteWidth = double.IsPositiveInfinity(constraint.Width);
			bool infiniteHeight = double.IsPositiveInfinity(constraint.Height);

			if (infiniteWidth != this.MeasuredWithInfiniteWidth || infiniteHeight != this.MeasuredWithInfiniteHeight)
			{
				this.MeasuredWithInfiniteWidth = infiniteWidth;
				this.MeasuredWithInfiniteHeight = infiniteHeight;
				this.UpdateMiniSplitterVisibility();
			}

			return base.MeasureOverride(constraint);
		}

		#endregion //MeasureOverride

		#region OnApplyTemplate

		/// <summary>
		/// Finds the <see cref="EditorViewLayoutPanel"/> of the template and places the views' presenters in it.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			if (_layoutPanel != null)
			{
				foreach (DocumentViewBase view in _views)
					_layoutPanel.RemoveViewPresenter(view.Presenter);
			}

			_layoutPanel = this.GetTemplateChild(EditorViewLayoutPanelName) as EditorViewLayoutPanel;
			if (_layoutPanel == null)
			{
				throw new InvalidOperationException(SyntaxEditorUtilities.GetString("LE_MissingTemplatePart",
					EditorViewLayoutPanelName,
					typeof(EditorViewLayoutPanel).Name,
					typeof(XamSyntaxEditor).Name));
			}

			_layoutPanel.Initialize(this);

			// the first view is created with the template, after the properties set on the control before it
			if (_views.Count == 0)
			{
				EditorDocumentView view = new EditorDocumentView(this);
				_views.Add(view);
				this.ActiveDocumentView = view;

				if (_splitStatus != EditorDocumentViewSplitStatus.NotSplit)
					_views.Add(new EditorDocumentView(this));
			}

			foreach (DocumentViewBase view in _views)
				_layoutPanel.AddViewPresenter(view.Presenter);
		}

		#endregion //OnApplyTemplate

		#region OnCreateAutomationPeer

		/// <summary>
		/// Returns a <see cref="XamSyntaxEditorAutomationPeer"/> for this control.
		/// </summary>
		protected override AutomationPeer OnCreateAutomationPeer()
		{
			return new XamSyntaxEditorAutomationPeer(this);
		}

		#endregion //OnCreateAutomationPeer

		#region OnGotFocus

		/// <summary>
		/// Moves the focus on to the presenter of the active view when the control itself receives it.
		/// </summary>
		protected override void OnGotFocus(RoutedEventArgs e)
		{
			base.OnGotFocus(e);

			if (e.OriginalSource == this && this.ActiveDocumentView != null)
				this.ActiveDocumentView.Presenter.Focus();
		}

		#endregion //OnGotFocus

		#region OnMouseWheel

		/// <summary>
		/// Changes the <see cref="ZoomLevel"/> when the wheel turns with the Ctrl key pressed.
		/// </summary>
		protected override void OnMouseWheel(MouseWheelEventArgs e)
		{
			base.OnMouseWheel(e);

			if (!e.Handled && this.ShouldZoom())
			{
				this.ZoomLevel = CoerceZoomLevel(this.ZoomLevelResolved + (e.Delta > 0 ? ZoomStep : -ZoomStep));
				e.Handled = true;
			}
		}

		#endregion //OnMouseWheel

		#region OnPropertyChanged

		/// <summary>
		/// Lets the views' presenters know when the input method is enabled or suspended, or no longer.
		/// </summary>
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);

			if (e.Property == InputMethod.IsInputMethodEnabledProperty || e.Property == InputMethod.IsInputMethodSuspendedProperty)
			{
				foreach (DocumentViewBase view in _views)
					view.Presenter.OnImeStateChanged();
			}
		}

		#endregion //OnPropertyChanged

		#region Drag and drop

		/// <summary>
		/// Passes a drag entering the control to the selection drag logic.
		/// </summary>
		protected override void OnDragEnter(DragEventArgs e)
		{
			base.OnDragEnter(e);

			SyntaxEditorDataObject data = GetDragData(e);
			if (data != null)
				_selectionDragManager.OnDragEnter(e.GetPosition(this), SelectionDragManager.ConvertFromDragDropEffects(e.AllowedEffects), data);
		}

		/// <summary>
		/// Passes a drag leaving the control to the selection drag logic.
		/// </summary>
		protected override void OnDragLeave(DragEventArgs e)
		{
			base.OnDragLeave(e);

			SyntaxEditorDataObject data = GetDragData(e);
			if (data != null)
				_selectionDragManager.OnDragLeave(e.GetPosition(this), SelectionDragManager.ConvertFromDragDropEffects(e.AllowedEffects), data);
		}

		/// <summary>
		/// Lets the selection drag logic decide the effect of a drag over the control.
		/// </summary>
		protected override void OnDragOver(DragEventArgs e)
		{
			base.OnDragOver(e);

			SyntaxEditorDataObject data = GetDragData(e);
			e.Effects = data == null ? DragDropEffects.None : SelectionDragManager.ConvertToDragDropEffects(
				_selectionDragManager.OnDragOver(e.GetPosition(this), SelectionDragManager.ConvertFromDragDropEffects(e.AllowedEffects), data));
		}

		/// <summary>
		/// Lets the selection drag logic drop the dragged text.
		/// </summary>
		protected override void OnDrop(DragEventArgs e)
		{
			base.OnDrop(e);

			SyntaxEditorDataObject data = GetDragData(e);
			e.Effects = data == null ? DragDropEffects.None : SelectionDragManager.ConvertToDragDropEffects(
				_selectionDragManager.OnDrop(e.GetPosition(this), SelectionDragManager.ConvertFromDragDropEffects(e.AllowedEffects), data));
		}

		private static SyntaxEditorDataObject GetDragData(DragEventArgs e)
		{
			e.Handled = true;

			string text = e.Data.GetData(DataFormats.UnicodeText, true) as string;
			return text == null ? null : new SyntaxEditorDataObject(text, SyntaxEditorDataFormats.Text);
		}

		#endregion //Drag and drop

		#endregion //Base Class Overrides

		#region Properties

		#region Public Properties

		#region ActiveDocumentView

		private static readonly DependencyPropertyKey ActiveDocumentViewPropertyKey = DependencyProperty.RegisterReadOnly("ActiveDocumentView",
			typeof(EditorDocumentView), typeof(XamSyntaxEditor), new PropertyMetadata(null, OnActiveDocumentViewChanged));

		/// <summary>
		/// Identifies the read-only <see cref="ActiveDocumentView"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ActiveDocumentViewProperty = ActiveDocumentViewPropertyKey.DependencyProperty;

		private static void OnActiveDocumentViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			XamSyntaxEditor editor = (XamSyntaxEditor)d;
			EditorDocumentView oldView = e.OldValue as EditorDocumentView;
			EditorDocumentView newView = e.NewValue as EditorDocumentView;

			if (oldView != null)
				oldView.OnIsActiveChanged();

			if (newView != null)
				newView.OnIsActiveChanged();

			if (editor.ActiveDocumentViewChanged != null)
				editor.ActiveDocumentViewChanged(editor, new ActiveDocumentViewChangedEventArgs(oldView, newView));
		}

		/// <summary>
		/// Returns the view that has (or last had) the input focus.
		/// </summary>
		public EditorDocumentView ActiveDocumentView
		{
			get { return (EditorDocumentView)this.GetValue(ActiveDocumentViewProperty); }
			internal set { this.SetValue(ActiveDocumentViewPropertyKey, value); }
		}

		#endregion //ActiveDocumentView

		#region Caret

		/// <summary>
		/// Returns the caret of the <see cref="ActiveDocumentView"/>.
		/// </summary>
		public Caret Caret
		{
			get { return this.ActiveDocumentView == null ? null : this.ActiveDocumentView.Caret; }
		}

		#endregion //Caret

		#region CustomMargins

		/// <summary>
		/// Returns the collection of margins displayed by every view besides the built-in ones.
		/// </summary>
		public ObservableCollection<MarginBase> CustomMargins
		{
			get { return _customMargins; }
		}

		private static readonly DependencyPropertyKey CustomMarginVersionPropertyKey = DependencyProperty.RegisterReadOnly("CustomMarginVersion",
			typeof(int), typeof(XamSyntaxEditor), new PropertyMetadata(0));

		/// <summary>
		/// Identifies the read-only <see cref="CustomMarginVersion"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty CustomMarginVersionProperty = CustomMarginVersionPropertyKey.DependencyProperty;

		/// <summary>
		/// Returns a number that changes each time <see cref="CustomMargins"/> changes.
		/// </summary>
		public int CustomMarginVersion
		{
			get { return (int)this.GetValue(CustomMarginVersionProperty); }
		}

		private void OnCustomMarginsChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			this.SetValue(CustomMarginVersionPropertyKey, this.CustomMarginVersion + 1);
		}

		#endregion //CustomMargins

		#region Document

		/// <summary>
		/// Identifies the <see cref="Document"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty DocumentProperty = Register("Document", typeof(TextDocument), null, OnDocumentChanged);

		private static void OnDocumentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((XamSyntaxEditor)d).OnDocumentChanged((TextDocument)e.OldValue, (TextDocument)e.NewValue);
		}

		/// <summary>
		/// Returns or sets the document displayed and edited by the control.
		/// </summary>
		public TextDocument Document
		{
			get { return (TextDocument)this.GetValue(DocumentProperty); }
			set { this.SetValue(DocumentProperty, value); }
		}

		#endregion //Document

		#region SplitOptions

		/// <summary>
		/// Identifies the <see cref="SplitOptions"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty SplitOptionsProperty = Register("SplitOptions", typeof(EditorDocumentViewSplitOptions),
			EditorDocumentViewSplitOptions.AllowVerticalAndHorizontalSplits, OnSplitOptionsChanged);

		private static void OnSplitOptionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((XamSyntaxEditor)d).UpdateMiniSplitterVisibility();
		}

		/// <summary>
		/// Returns or sets the directions in which the user may split the edit area with the mini splitters.
		/// </summary>
		public EditorDocumentViewSplitOptions SplitOptions
		{
			get { return (EditorDocumentViewSplitOptions)this.GetValue(SplitOptionsProperty); }
			set { this.SetValue(SplitOptionsProperty, value); }
		}

		#endregion //SplitOptions

		#region SplitStatus

		/// <summary>
		/// Returns or sets how the edit area is split; setting it splits the edit area in half or removes the split.
		/// </summary>
		public EditorDocumentViewSplitStatus SplitStatus
		{
			get { return _splitStatus; }
			set
			{
				if (value == _splitStatus)
					return;

				bool vertical = value == EditorDocumentViewSplitStatus.SplitVertically;
				bool horizontal = value == EditorDocumentViewSplitStatus.SplitHorizontally;

				this.OnSplitOperationStarted(false);

				this.VerticalSplitterVisibility = vertical ? Visibility.Visible : Visibility.Collapsed;
				this.HorizontalSplitterVisibility = horizontal ? Visibility.Visible : Visibility.Collapsed;

				if (_layoutPanel != null)
				{
					_layoutPanel.VerticalSplitterPosition = vertical ? .5 : 0;
					_layoutPanel.HorizontalSplitterPosition = horizontal ? .5 : 0;
					_layoutPanel.InvalidateMeasure();
				}

				this.SplitStatusInternal = value;
				this.OnSplitOperationEnded();
			}
		}

		#endregion //SplitStatus

		#region Views

		/// <summary>
		/// Returns the views of the document: one, or two while the edit area is split.
		/// </summary>
		public ObservableCollection<DocumentViewBase> Views
		{
			get { return _views; }
		}

		#endregion //Views

		#endregion //Public Properties

		#region Internal Properties

		internal ClipboardManager ClipboardManager
		{
			get { return _clipboardManager; }
		}

		internal EditorViewLayoutPanel EditorViewLayoutPanel
		{
			get { return _layoutPanel; }
		}

		internal bool IsDocumentChangeProcessingPending { get; private set; }

		internal bool IsSplitVertically
		{
			get
			{
				return _splitStatus == EditorDocumentViewSplitStatus.SplitVertically ||
					(_splitStatus == EditorDocumentViewSplitStatus.NotSplit && this.VerticalSplitterVisibility == Visibility.Visible);
			}
		}

		internal bool MeasuredWithInfiniteHeight { get; private set; }

		internal bool MeasuredWithInfiniteWidth { get; private set; }

		internal SelectionDragManager SelectionDragManager
		{
			get { return _selectionDragManager; }
		}

		internal EditorDocumentViewSplitStatus SplitStatusInternal
		{
			set
			{
				EditorDocumentViewSplitStatus oldStatus = _splitStatus;
				if (oldStatus == value)
					return;

				_splitStatus = value;
				this.UpdateMiniSplitterVisibility();

				if (this.SplitStatusChanged != null)
					this.SplitStatusChanged(this, new SplitStatusChangedEventArgs(oldStatus, value));
			}
		}

		#endregion //Internal Properties

		#endregion //Properties

		#region Methods

		#region Internal Methods

		#region CanSplit

		// true if the edit area is not split and SplitOptions allows splitting it in the given direction
		internal bool CanSplit(bool vertically)
		{
			EditorDocumentViewSplitOptions options = this.SplitOptions;

			return _splitStatus == EditorDocumentViewSplitStatus.NotSplit && (options == EditorDocumentViewSplitOptions.AllowVerticalAndHorizontalSplits ||
				options == (vertically ? EditorDocumentViewSplitOptions.AllowVerticalSplitsOnly : EditorDocumentViewSplitOptions.AllowHorizontalSplitsOnly));
		}

		#endregion //CanSplit

		#region OnSplitOperationEnded

		internal void OnSplitOperationEnded()
		{
			_isSplitOperationInProgress = false;

			if (_splitStatus == EditorDocumentViewSplitStatus.NotSplit && _views.Count > 1)
			{
				EditorDocumentView view = (EditorDocumentView)_views[0];

				if (this.ActiveDocumentView == view)
					this.ActiveDocumentView = (EditorDocumentView)_views[1];

				view.OnRemoved();

				if (_layoutPanel != null)
					_layoutPanel.RemoveViewPresenter(view.Presenter);

				_views.Remove(view);

				if (this.FlatViewRemoved != null)
					this.FlatViewRemoved(this, new ViewEventArgs(view));
			}

			this.UpdateMiniSplitterVisibility();
		}

		#endregion //OnSplitOperationEnded

		#region OnSplitOperationStarted

		internal void OnSplitOperationStarted(bool isMiniSplitterOperation)
		{
			_isSplitOperationInProgress = true;

			if (_views.Count == 1)
			{
				// the new view goes above (left of) the splitter: a mini splitter's thumb must move with the splitter
				EditorDocumentView view = new EditorDocumentView(this);
				_views.Insert(0, view);

				if (_layoutPanel != null)
					_layoutPanel.AddViewPresenter(view.Presenter);

				if (this.FlatViewAdded != null)
					this.FlatViewAdded(this, new ViewEventArgs(view));
			}
		}

		#endregion //OnSplitOperationStarted

		#region ParseDocumentAsync

		/// <summary>
		/// Starts parsing the document in the background (once the current layout is done) if it changed since the last parse.
		/// </summary>
		internal void ParseDocumentAsync()
		{
			if (_isParsePending || this.Document == null || this.Document.CurrentSnapshot == _lastParsedSnapshot)
				return;

			_isParsePending = true;
			this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(this.StartParse));
		}

		private void StartParse()
		{
			TextDocument document = this.Document;

			if (document == null || document.CurrentSnapshot == _lastParsedSnapshot)
			{
				_isParsePending = false;
				return;
			}

			_lastParsedSnapshot = document.CurrentSnapshot;
			document.ParseAsync().ContinueWith(task => this.Dispatcher.BeginInvoke(new Action(this.OnParseCompleted)));
		}

		private void OnParseCompleted()
		{
			_isParsePending = false;
			this.RefreshViewAdornments();

			// the document may have changed while it was being parsed
			this.ParseDocumentAsync();
		}

		#endregion //ParseDocumentAsync

		#region Raise Methods

		internal void RaiseClipboardOperationExecuted(ClipboardOperationExecutedEventArgs args)
		{
			if (this.ClipboardOperationExecuted != null)
				this.ClipboardOperationExecuted(this, args);
		}

		internal void RaiseClipboardOperationExecuting(ClipboardOperationExecutingEventArgs args)
		{
			if (this.ClipboardOperationExecuting != null)
				this.ClipboardOperationExecuting(this, args);
		}

		internal void RaiseSelectionChanged(SyntaxEditorSelectionChangedEventArgs args)
		{
			if (this.SelectionChanged != null)
				this.SelectionChanged(this, args);
		}

		internal void RaiseSelectionDragging(SelectionDraggingEventArgs args)
		{
			if (this.SelectionDragging != null)
				this.SelectionDragging(this, args);
		}

		internal void RaiseSelectionDropping(SelectionDroppingEventArgs args)
		{
			if (this.SelectionDropping != null)
				this.SelectionDropping(this, args);
		}

		#endregion //Raise Methods

		#region ShouldZoom

		/// <summary>
		/// Returns true when a mouse wheel turn should zoom rather than scroll (the Ctrl key is pressed).
		/// </summary>
		internal bool ShouldZoom()
		{
			return (Keyboard.Modifiers & ModifierKeys.Control) != 0;
		}

		#endregion //ShouldZoom

		#endregion //Internal Methods

		#region Private Methods

		#region InvalidateViewLines

		private void InvalidateViewLines()
		{
			_lineNumberMarginAppearance = null;

			foreach (EditorDocumentView view in _views)
				view.InvalidateLines();
		}

		#endregion //InvalidateViewLines

		#region OnDocumentChanged

		private void OnDocumentChanged(TextDocument oldDocument, TextDocument newDocument)
		{
			if (oldDocument != null)
				oldDocument.PropertyChanged -= this.OnDocumentPropertyChanged;

			if (newDocument != null)
				newDocument.PropertyChanged += this.OnDocumentPropertyChanged;

			this.IsDocumentChangeProcessingPending = true;
			try
			{
				foreach (EditorDocumentView view in _views)
					view.OnDocumentChanged(oldDocument, newDocument);
			}
			finally
			{
				this.IsDocumentChangeProcessingPending = false;
			}

			if (this.DocumentChanged != null)
				this.DocumentChanged(this, new DocumentChangedEventArgs(oldDocument, newDocument));

			this.ParseDocumentAsync();
		}

		private void OnDocumentPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// EditableDocumentsOnly shows or hides the syntax errors
			if (e.PropertyName == "IsReadOnly")
				this.RefreshViewAdornments();
		}

		#endregion //OnDocumentChanged

		#region RefreshViewAdornments

		private void RefreshViewAdornments()
		{
			foreach (EditorDocumentView view in _views)
			{
				view.RefreshAdornments();

				// the squiggles are redrawn from the LayoutChanged that follows
				view.InvalidateTextLayer();
			}
		}

		#endregion //RefreshViewAdornments

		#region UpdateMiniSplitterVisibility

		private void UpdateMiniSplitterVisibility()
		{
			// a mini splitter being dragged must stay visible until its drag ends
			if (_isSplitOperationInProgress)
				return;

			bool vertical = !this.MeasuredWithInfiniteWidth && this.CanSplit(true);
			bool horizontal = !this.MeasuredWithInfiniteHeight && this.CanSplit(false);

			this.SetValue(VerticalMiniSplitterVisibilityPropertyKey, vertical ? Visibility.Visible : Visibility.Collapsed);
			this.SetValue(HorizontalMiniSplitterVisibilityPropertyKey, horizontal ? Visibility.Visible : Visibility.Collapsed);
		}

		#endregion //UpdateMiniSplitterVisibility

		#endregion //Private Methods

		#endregion //Methods

		#region Events

		/// <summary>
		/// Occurs when the <see cref="ActiveDocumentView"/> changes.
		/// </summary>
		public event EventHandler<ActiveDocumentViewChangedEventArgs> ActiveDocumentViewChanged;

		/// <summary>
		/// Occurs after a cut, copy or paste.
		/// </summary>
		public event EventHandler<ClipboardOperationExecutedEventArgs> ClipboardOperationExecuted;

		/// <summary>
		/// Occurs before a cut, copy or paste; it can be canceled.
		/// </summary>
		public event EventHandler<ClipboardOperationExecutingEventArgs> ClipboardOperationExecuting;

		/// <summary>
		/// Occurs when the <see cref="Document"/> is replaced.
		/// </summary>
		public event EventHandler<DocumentChangedEventArgs> DocumentChanged;

		/// <summary>
		/// Occurs when a view is added (the edit area is split).
		/// </summary>
		public event EventHandler<ViewEventArgs> FlatViewAdded;

		/// <summary>
		/// Occurs when a view is removed (the split is removed).
		/// </summary>
		public event EventHandler<ViewEventArgs> FlatViewRemoved;

		/// <summary>
		/// Occurs when the selection of any view changes.
		/// </summary>
		public event EventHandler<SyntaxEditorSelectionChangedEventArgs> SelectionChanged;

		/// <summary>
		/// Occurs when the user starts dragging the selection; it can be canceled.
		/// </summary>
		public event EventHandler<SelectionDraggingEventArgs> SelectionDragging;

		/// <summary>
		/// Occurs before dragged text is dropped; it can be canceled.
		/// </summary>
		public event EventHandler<SelectionDroppingEventArgs> SelectionDropping;

		/// <summary>
		/// Occurs when <see cref="SplitStatus"/> changes.
		/// </summary>
		public event EventHandler<SplitStatusChangedEventArgs> SplitStatusChanged;

		#endregion //Events
	}
}
