/*
 * Pairs a scroll bar with a mini splitter and wires both to the document view when the template is
 * applied. The scroll bar becomes the view ScrollManager's vertical or horizontal bar, depending
 * on this control's Orientation. The splitter gets the opposite orientation and a one-way
 * Visibility binding to the matching mini splitter visibility property on the syntax editor.
 * Scroll bar ranges are then refreshed through the dispatcher, and Orientation also selects the
 * Vertical or Horizontal visual state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Infragistics.Controls.Editors.Primitives
{
	/// <summary>
	/// A control which contains a <see cref="ScrollBar"/> and <see cref="EditorDocumentViewMiniSplitter"/>.
	/// </summary>
	[TemplatePart(Name = MiniSplitterName, Type = typeof(EditorDocumentViewMiniSplitter))]
	[TemplatePart(Name = ScrollBarName, Type = typeof(ScrollBar))]
	public class EditorDocumentViewScrollBarArea : Control
	{
		#region Member Variables

		/// <summary>
		/// Both named parts are required; OnApplyTemplate throws InvalidOperationException when
		/// either is missing or of the wrong type.
		/// </summary>
		private const string MiniSplitterName = "MiniSplitter";
		private const string ScrollBarName = "ScrollBar";

		private EditorDocumentViewMiniSplitter	_miniSplitter;
		private ScrollBar						_scrollBar;
		/// <summary>
		/// Set only in OnApplyTemplate, so DocumentView is null, and SyntaxEditor cannot be read,
		/// before the template is applied.
		/// </summary>
		private DocumentViewBase				_documentView;

		#endregion //Member Variables	

		#region Constructor

		/// <summary>
		/// Initializes the <see cref="EditorDocumentViewScrollBarArea"/> type.
		/// </summary>
		static EditorDocumentViewScrollBarArea()
		{
			// Makes the control use the theme style defined for this type.
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
				typeof(EditorDocumentViewScrollBarArea),
				new FrameworkPropertyMetadata(typeof(EditorDocumentViewScrollBarArea)));
		}

		/// <summary>
		/// Initializes a new <see cref="EditorDocumentViewScrollBarArea"/>
		/// </summary>
		public EditorDocumentViewScrollBarArea()
		{
		} 

		#endregion //Constructor

		#region Base Class Overrides

		#region OnApplyTemplate

		/// <summary>
		/// Invoked whenever application code or internal processes (such as a rebuilding layout pass) call System.Windows.Controls.Control.ApplyTemplate(). 
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// The document view must be found first, because BindMiniSplitterVisibility reads
			// SyntaxEditor from it and the scroll manager comes from it.
			_documentView = SyntaxEditorUtilities.GetDocumentViewForElement(this);
			_miniSplitter = this.GetTemplateChild(MiniSplitterName) as EditorDocumentViewMiniSplitter;

			if (null == _miniSplitter)
			{
				throw new InvalidOperationException(
					SyntaxEditorUtilities.GetString("LE_MissingTemplatePart",
					MiniSplitterName,
					typeof(EditorDocumentViewMiniSplitter).Name,
					typeof(EditorDocumentViewScrollBarArea).Name));
			}

			// The splitter runs across the scroll bar: a vertical bar gets a horizontal splitter,
			// and a horizontal bar gets a vertical one.
			_miniSplitter.Orientation = (this.Orientation == Orientation.Vertical) ? Orientation.Horizontal : Orientation.Vertical;

			// A horizontal splitter, the one beside a vertical bar, follows
			// HorizontalMiniSplitterVisibilityProperty. A vertical splitter follows
			// VerticalMiniSplitterVisibilityProperty.
			this.BindMiniSplitterVisibility(_miniSplitter,
				(_miniSplitter.Orientation == Orientation.Vertical) ?
				XamSyntaxEditor.VerticalMiniSplitterVisibilityProperty :
				XamSyntaxEditor.HorizontalMiniSplitterVisibilityProperty);

			ScrollManager scrollManager = this.DocumentView.ScrollManager;

			_scrollBar = this.GetTemplateChild(ScrollBarName) as ScrollBar;

			if (null == _scrollBar)
			{
				throw new InvalidOperationException(
					SyntaxEditorUtilities.GetString("LE_MissingTemplatePart",
					ScrollBarName,
					typeof(ScrollBar).Name,
					typeof(EditorDocumentViewScrollBarArea).Name));
			}

			// The bar's role in the scroll manager follows this control's Orientation, not the
			// splitter's.
			if (this.Orientation == Orientation.Vertical)
			{
				scrollManager.VerticalScrollBar = _scrollBar;
			}
			else
			{
				scrollManager.HorizontalScrollBar = _scrollBar;
			}

			// The range update is queued on the editor's dispatcher, so it runs after this call
			// returns instead of inside the template application.
			this.SyntaxEditor.Dispatcher.BeginInvoke(new Action(
				() =>
				{
					scrollManager.UpdateScrollBarRanges();
				}
			));

			// Applied here so an Orientation set before the template existed is reflected.
			this.EnsureVisualStates();
		}

		#endregion //OnApplyTemplate

		#endregion //Base Class Overrides

		#region Properties

		#region Public

		#region Orientation

		/// <summary>
		/// Identifies the <see cref="Orientation"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty OrientationProperty = DependencyPropertyUtilities.Register("Orientation",
			typeof(Orientation), 
			typeof(EditorDocumentViewScrollBarArea),
				DependencyPropertyUtilities.CreateMetadata(KnownBoxes.OrientationVerticalBox,
				OnOrientationPropertyChanged));

		/// <summary>
		/// Only the visual state follows later Orientation changes. The splitter orientation, its
		/// visibility binding and the scroll bar's role are set only in OnApplyTemplate.
		/// </summary>
		private static void OnOrientationPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			(obj as EditorDocumentViewScrollBarArea).EnsureVisualStates();
		}

		/// <summary>
		/// Gets or sets the orientation of the scroll area.
		/// </summary>
		public Orientation Orientation
		{
			get { return (Orientation)this.GetValue(OrientationProperty); }
			set { this.SetValue(OrientationProperty, value); }
		}

		#endregion //Orientation

		#endregion //Public

		#region Internal Properties

		#region DocumentView

		internal DocumentViewBase DocumentView
		{
			get
			{
				return _documentView;
			}
		}

		#endregion //DocumentView	

		#region MiniSplitter

		internal EditorDocumentViewMiniSplitter MiniSplitter
		{
			get
			{
				return _miniSplitter;
			}
		}

		#endregion //MiniSplitter	
 
		#region ScrollBar

		internal ScrollBar ScrollBar
		{
			get
			{
				return _scrollBar;
			}
		}

		#endregion //ScrollBar		
    
		#region SyntaxEditor

		/// <summary>
		/// Reads through the document view cached by OnApplyTemplate, so it is usable only after
		/// the template has been applied.
		/// </summary>
		internal XamSyntaxEditor SyntaxEditor
		{
			get
			{
				return _documentView.SyntaxEditor;
			}
		}

		#endregion //SyntaxEditor	

		#endregion //Internal Properties	
    
		#endregion //Properties

		#region Methods

		#region Private Methods

		#region BindMiniSplitterVisibility

		private void BindMiniSplitterVisibility(
			EditorDocumentViewMiniSplitter	splitter,
			DependencyProperty				sourceVisibilityProperty)
		{
			// The binding path is the registered name of the editor property, with the editor as
			// the source. The splitter's Visibility therefore tracks that property one way, and
			// setting Visibility directly on the splitter would replace the binding.
			Binding binding = new Binding(DependencyPropertyUtilities.GetName(sourceVisibilityProperty));
			binding.Source = this.SyntaxEditor;
			binding.Mode = BindingMode.OneWay;
			splitter.SetBinding(UIElement.VisibilityProperty, binding);
		}

		#endregion //BindMiniSplitterVisibility

		#region EnsureVisualStates

		/// <summary>
		/// Transitions are off, so the state applies at once.
		/// </summary>
		private void EnsureVisualStates()
		{
			if (this.Orientation == System.Windows.Controls.Orientation.Vertical)
			{
				VisualStateManager.GoToState(this, "Vertical", false);
			}
			else
			{
				VisualStateManager.GoToState(this, "Horizontal", false);
			}
		}

		#endregion //EnsureVisualStates	

		#endregion //Private Methods

		#endregion //Methods
	}
}
