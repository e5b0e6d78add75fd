using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Infragistics.Controls.Editors.Primitives
{
	/// <summary>
	/// Splitter object used with a <see cref="EditorDocumentView"/> to split the view horizontally or vertically and show
	/// multiple editable regions of the text document.
	/// </summary>
	[TemplatePart(Name = ThumbName, Type = typeof(Thumb))]
	public class EditorDocumentViewSplitter : Control
	{
		#region Member Variables

		private const string ThumbName = "Thumb";

		private Thumb				_thumb;
		private EditorViewLayoutPanel	_layoutPanel;

		#endregion //Member Variables

		#region Constructor

		/// <summary>
		/// Initializes the <see cref="EditorDocumentViewSplitter"/> type.
		/// </summary>
		static EditorDocumentViewSplitter()
		{
			// Points the default style key at this type, so its own style and template are
			// applied.
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
				typeof(EditorDocumentViewSplitter),
				new FrameworkPropertyMetadata(typeof(EditorDocumentViewSplitter)));
		}

		/// <summary>
		/// Only a layout panel creates this splitter. The panel must not be null because every drag
		/// start is forwarded to it.
		/// </summary>
		internal EditorDocumentViewSplitter( EditorViewLayoutPanel layoutPanel )
		{
			CoreUtilities.ValidateNotNull( layoutPanel, "layoutPanel" );

			_layoutPanel = layoutPanel;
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

			// The Thumb part is optional, and without it drags are never forwarded.
			_thumb = this.GetTemplateChild(ThumbName) as Thumb;

			if (null != _thumb)
			{
				_thumb.DragStarted += this.OnThumbDragStarted;
			}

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
			typeof(EditorDocumentViewSplitter),
				DependencyPropertyUtilities.CreateMetadata(KnownBoxes.OrientationVerticalBox,
				OnOrientationPropertyChanged));

		private static void OnOrientationPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			(obj as EditorDocumentViewSplitter).EnsureVisualStates();
		}

		/// <summary>
		/// Gets or sets the orientation of the <see cref="EditorDocumentViewSplitter"/>.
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

		internal Thumb Thumb
		{
			get { return _thumb; }
		}

		#endregion //Thumb

		#endregion //Internal Properties
    
		#endregion //Properties

		#region Methods

		#region Private Methods

		#region EnsureVisualStates

		/// <summary>
		/// Transitions are off, so the state switches immediately.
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

		private void OnThumbDragStarted(object sender, DragStartedEventArgs e)
		{
			// Passes this splitter along so the layout panel knows which one is being dragged.
			_layoutPanel.OnSplitterDragStarted(this, e);
		}

		#endregion //OnThumbDragStarted	
    
		#endregion //Private Methods

		#endregion //Methods
	}
}
