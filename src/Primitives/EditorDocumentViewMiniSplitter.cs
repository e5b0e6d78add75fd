/*
 * Provides a small templated splitter whose Thumb part, found by name when the template is
 * applied, passes drag starts on to the syntax editor's EditorViewLayoutPanel. Orientation selects
 * the Vertical or Horizontal visual state, and the state is applied both when the template loads
 * and whenever the property changes. The document view and syntax editor are looked up from the
 * element tree on first use, which is the first drag start, and then cached.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Infragistics.Controls.Editors.Primitives
{
	/// <summary>
	/// Represents a splitter for use in a <see cref="EditorDocumentViewScrollBarArea"/>.
	/// </summary>
	[TemplatePart(Name = ThumbName, Type = typeof(Thumb))]
	public class EditorDocumentViewMiniSplitter : Control
	{
		#region Member Variables

		/// <summary>
		/// Name the template must give the Thumb part. A template without it still loads, but then
		/// no drag is forwarded.
		/// </summary>
		private const string ThumbName = "Thumb";

		private Thumb				_thumb;
		private DocumentViewBase	_documentView;
		private XamSyntaxEditor		_syntaxEditor;

		#endregion //Member Variables

		#region Constructor

		/// <summary>
		/// Initializes the <see cref="EditorDocumentViewMiniSplitter"/> type.
		/// </summary>
		static EditorDocumentViewMiniSplitter()
		{
			// Points the default style key at this type, so the control uses the theme style
			// defined for this class instead of the plain Control style.
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
				typeof(EditorDocumentViewMiniSplitter),
				new FrameworkPropertyMetadata(typeof(EditorDocumentViewMiniSplitter)));
		}

		/// <summary>
		/// Initializes a new <see cref="EditorDocumentViewMiniSplitter"/>.
		/// </summary>
		public EditorDocumentViewMiniSplitter()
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

			// A missing part, or one of the wrong type, yields null, which is tolerated.
			_thumb = this.GetTemplateChild(ThumbName) as Thumb;

			if (null != _thumb)
			{
				// Only DragStarted is subscribed here; this class does not handle drag delta or
				// drag completion.
				_thumb.DragStarted += this.OnThumbDragStarted;
			}

			// Applying the state here makes an Orientation value set before the template existed
			// show up once the template's visual states are available.
			this.EnsureVisualStates();
		}

		#endregion //OnApplyTemplate

		#endregion //Base Class Overrides

		#region Properties

		#region Public Properties

		#region Orientation

		/// <summary>
		/// Identifies the <see cref="Orientation"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty OrientationProperty = DependencyPropertyUtilities.Register("Orientation",
			typeof(Orientation), 
			typeof(EditorDocumentViewMiniSplitter),
				DependencyPropertyUtilities.CreateMetadata(KnownBoxes.OrientationVerticalBox,
				OnOrientationPropertyChanged));

		/// <summary>
		/// Reselects the visual state on every Orientation change.
		/// </summary>
		private static void OnOrientationPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			(obj as EditorDocumentViewMiniSplitter).EnsureVisualStates();
		}

		/// <summary>
		/// Gets or sets the orientation of the <see cref="EditorDocumentViewMiniSplitter"/>.
		/// </summary>
		public Orientation Orientation
		{
			get { return (Orientation)this.GetValue(OrientationProperty); }
			set { this.SetValue(OrientationProperty, value); }
		}

		#endregion //Orientation

		#endregion //Public Properties

		#region Internal Properties

		#region Thumb

		/// <summary>
		/// Null until a template supplying the Thumb part has been applied.
		/// </summary>
		internal Thumb Thumb
		{
			get { return _thumb; }
		}

		#endregion //Thumb

		#endregion //Internal Properties

		#region Private Properties

		#region DocumentView

		private DocumentViewBase DocumentView
		{
			get
			{
				if (null == _documentView)
				{
					_documentView = SyntaxEditorUtilities.GetDocumentViewForElement(this);
				}

				return _documentView;
			}
		}

		#endregion //DocumentView

 		#region LayoutPanel

		/// <summary>
		/// Not cached; each read goes through SyntaxEditor and, on first use, through the document
		/// view lookup.
		/// </summary>
		private EditorViewLayoutPanel LayoutPanel
		{
			get
			{
				return this.SyntaxEditor.EditorViewLayoutPanel;
			}
		}

		#endregion //LayoutPanel	
   
		#region SyntaxEditor

		private XamSyntaxEditor SyntaxEditor
		{
			get
			{
				if (null == _syntaxEditor)
				{
					_syntaxEditor = this.DocumentView.SyntaxEditor;
				}

				return _syntaxEditor;
			}
		}

		#endregion //SyntaxEditor	
    
		#endregion //Private Properties

		#endregion //Properties

		#region Methods

		#region Private Methods

		#region EnsureVisualStates

		/// <summary>
		/// Transitions are turned off (false), so the state switches immediately.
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

		#region OnThumbDragStarted

		/// <summary>
		/// Any exception thrown while resolving the editor or inside the layout panel handler is
		/// swallowed. A drag that starts before the editor is fully set up therefore does nothing
		/// instead of failing.
		/// </summary>
		private void OnThumbDragStarted(object sender, DragStartedEventArgs e)
		{
			try
			{
				this.LayoutPanel.OnMiniSplitterDragStarted(this, e);
			}
			catch
			{ }
		}

		#endregion //OnThumbDragStarted	
    
		#endregion //Private Methods

		#endregion //Methods
	}
}
