using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Automation.Peers;
using System.Windows.Data;
using System.Windows.Media.Animation;
using Infragistics.Controls.Editors;

#region Infragistics Namespace

namespace Infragistics.Controls.Editors.Primitives
{
    /// <summary>
    /// A panel that serves as a layout container for presenting editor views, along with any dependent UI 
    /// elements such as splitters.
    /// </summary>
    public class EditorViewLayoutPanel : Panel
    {
        #region Private/Internal Members

        private const string VerticalSplitterName = "VerticalSplitter";
		private const string HorizontalSplitterName = "HorizontalSplitter";
		private EditorDocumentViewSplitter _verticalSplitter;
		private EditorDocumentViewSplitter _horizontalSplitter;
		private XamSyntaxEditor _syntaxEditor;
		private double _verticalSplitterPosition;
		private double _horizontalSplitterPosition;
		private Orientation _dragOperationOrientation;
		private EditorDocumentViewSplitter _dragOperationSplitter;
		private double _dragOperationOverallExtent;
		private double _dragOperationStartingSplitPosition;
		private double _dragOperationCumulativeDelta;

		/// <summary>
		/// The % of the overall editor pixels that each view splitter position must be above or below
		/// for snapping to the 0 or 1 positions (respectively).
		/// </summary>
		private const double MIN_SPLITTER_PERCENTAGE = .003;

        /// <summary>
        /// Initializes a new instance of the <see cref="EditorViewLayoutPanel"/>.
        /// </summary>
        public EditorViewLayoutPanel()
		{
			// A first split shows two equal halves until a drag changes the position.
			this.VerticalSplitterPosition = .5;
			this.HorizontalSplitterPosition = .5;
		}

        #endregion //Initialization

        #region Base class overrides

        /// <summary>
        /// Layout logic for the <see cref="EditorViewLayoutPanel"/>.
        /// </summary>
        /// <param name="finalSize">The overall extent that is available to this panel for splitting and displaying child views.</param>
        /// <returns>Whatever size was requested.</returns>
        protected override Size ArrangeOverride(Size finalSize)
		{
			// Until pending document changes are processed, no child is measured or arranged. Only
			// a size free of NaN is returned.
			if ( this.SyntaxEditor.IsDocumentChangeProcessingPending )
			{
				// In the WPF case, simply returning a 0,0 size would lead to the dreaded NaN error.  As such, our approach to
				// early returns from here should watch against NaN values and replace with 0.
				return SyntaxEditorUtilities.GetNonNanSize( finalSize, new Size( 0, 0 ) );

			}

			XamSyntaxEditor editor = this.SyntaxEditor;

			ObservableCollection<DocumentViewBase> views = editor.Views;

			// With no views, base panel layout is used. With one view, any splitter is ignored.
			// With two, only views[0] and views[1] are placed. IsSplitVertically selects the axis.
			if ( views.Count < 1 )
				return base.ArrangeOverride( finalSize );
			else if ( views.Count == 1 )
			{

				// If there's only one view, it should occupy all the space available, since out splitters will be collapsed.
				views[0].Presenter.Arrange( new Rect( 0, 0, finalSize.Width, finalSize.Height ) );
			}
			else if ( editor.IsSplitVertically )
			{
				// Compute left and right pane widths by the position of the splitter (as a percentage value)
				double splitterWidth = _verticalSplitter.DesiredSize.Width;
				double leftX = 0;
				// The split position marks the far edge of the splitter, not its start. With a
				// width of 600, a position of .5 and a 6-pixel splitter, the left pane is 294
				// wide, the splitter spans 294–300 and the right pane is 300 wide.
				double leftWidth = finalSize.Width * this.VerticalSplitterPosition - splitterWidth;
				// A position near 0 would give a negative width. Clamping pins the left pane to 0,
				// and the splitter then sits at the left edge.
				leftWidth = Math.Max( 0, leftWidth );

				// Arrange left document view presenter
				views[0].Presenter.Arrange( new Rect( leftX, 0, leftWidth, finalSize.Height ) );

				// Arrange the splitter
				leftX += leftWidth;
				_verticalSplitter.Arrange( new Rect( leftX, 0, splitterWidth, finalSize.Height ) );

				// Arrange right document view presenter
				leftX += splitterWidth;
				views[1].Presenter.Arrange( new Rect( leftX, 0, finalSize.Width - leftWidth - splitterWidth, finalSize.Height ) );				
			}
			else 
			{
				// Compute upper and lower pane heights by the position of the splitter (as a percentage value)
				double splitterHeight = _horizontalSplitter.DesiredSize.Height;
				double topY = 0;
				// The same rule holds on the vertical axis. The position fraction of the height is
				// where the splitter's bottom edge falls.
				double topHeight = finalSize.Height * this.HorizontalSplitterPosition - splitterHeight;
				topHeight = Math.Max( 0, topHeight );

				// Arrange upper document view presenter
				views[0].Presenter.Arrange( new Rect( 0, topY, finalSize.Width, topHeight ) );

				// Arrange the splitter
				topY += topHeight;
				_horizontalSplitter.Arrange( new Rect( 0, topY, finalSize.Width, splitterHeight ) );

				// Arrange lower document view presenter
				topY += splitterHeight;
				views[1].Presenter.Arrange( new Rect( 0, topY, finalSize.Width, finalSize.Height - topHeight - splitterHeight ) );				
			}

			return finalSize;
		}

		/// <summary>
		/// Measurement logic for the <see cref="EditorViewLayoutPanel"/>.
		/// </summary>
		/// <param name="availableSize">The overall extent that is available to this panel for splitting and displaying child views.</param>
		/// <returns>During measurement, simply returns availableSize.</returns>
		protected override Size MeasureOverride( Size availableSize )
		{
			if ( this.SyntaxEditor.IsDocumentChangeProcessingPending )
			{
				// In the WPF case, simply returning a 0,0 size would lead to the dreaded NaN error.  As such, our approach to
				// early returns from here should watch against NaN values and replace with 0.
				return SyntaxEditorUtilities.GetNonNanSize( availableSize, new Size( 0, 0 ) );
			}

			XamSyntaxEditor editor = this.SyntaxEditor;
			ObservableCollection<DocumentViewBase> views = editor.Views;

			if ( views.Count < 1 )
				return base.MeasureOverride( SyntaxEditorUtilities.GetNonNanSize( availableSize, new Size( 0, 0 ) ) );

			double totalDesiredWidth = 0, totalDesiredHeight = 0;

			if ( views.Count == 1 )
			{
				// If there's only one view to be displayed, since the splitters will collapse to zero,
				// we allow the view full access to the extents.
				views[0].Presenter.Measure( availableSize );

				totalDesiredWidth = views[0].Presenter.DesiredSize.Width;
				totalDesiredHeight = views[0].Presenter.DesiredSize.Height;
			}
			else if ( editor.IsSplitVertically )
			{
				// Reserve the width of the splitter
				_verticalSplitter.Measure( new Size( availableSize.Width, 1 ) );
				double splitterWidth = _verticalSplitter.DesiredSize.Width;

				// Reserve width available for the left and right panes by the position of the split point
				double leftWidth = availableSize.Width * this.VerticalSplitterPosition - splitterWidth;
				leftWidth = Math.Max( 0, leftWidth );
				// The splitter's thickness is reserved first. Both panes are then clamped so
				// neither is measured with a negative width.
				double rightWidth = availableSize.Width - leftWidth - splitterWidth;
				rightWidth = Math.Max( 0, rightWidth );

				// Measure document view presenters
				views[0].Presenter.Measure( new Size( leftWidth, availableSize.Height ) );
				views[1].Presenter.Measure( new Size( rightWidth, availableSize.Height ) );

				// The panes sit side by side, so their widths add and the taller one sets the
				// height.
				totalDesiredWidth = views[0].Presenter.DesiredSize.Width + views[1].Presenter.DesiredSize.Width;
				totalDesiredHeight = Math.Max( views[0].Presenter.DesiredSize.Height, views[1].Presenter.DesiredSize.Height );
			}
			else
			{
				// Reserve the height of the splitter
				_horizontalSplitter.Measure( new Size( 1, availableSize.Height ) );
				double splitterHeight = _horizontalSplitter.DesiredSize.Height;

				// Reserve height available for the top and bottom panes by the position of the split point
				double topHeight = availableSize.Height * this.HorizontalSplitterPosition - splitterHeight;
				topHeight = Math.Max( 0, topHeight );
				double bottomHeight = availableSize.Height - topHeight - splitterHeight;
				bottomHeight = Math.Max( 0, bottomHeight );

				// Measure document view presenters
				views[0].Presenter.Measure( new Size( availableSize.Width, topHeight ) );
				views[1].Presenter.Measure( new Size( availableSize.Width, bottomHeight ) );

				// The panes are stacked, so their heights add and the wider one sets the width.
				totalDesiredWidth = Math.Max( views[0].Presenter.DesiredSize.Width, views[1].Presenter.DesiredSize.Width );
				totalDesiredHeight = views[0].Presenter.DesiredSize.Height + views[1].Presenter.DesiredSize.Height;
			}

			return SyntaxEditorUtilities.GetNonNanSize( availableSize, new Size( totalDesiredWidth, totalDesiredHeight ) );
		}
		#endregion //Base class overrides

		#region Internal methods

		internal double HorizontalSplitterPosition
		{
			get { return _horizontalSplitterPosition; }
			set { _horizontalSplitterPosition = value; }
		}

		internal double VerticalSplitterPosition
		{
			get { return _verticalSplitterPosition; }
			set { _verticalSplitterPosition = value; }
		}

		internal void AddViewPresenter(EditorDocumentViewPresenter viewPresenter)
		{
			this.Children.Add( viewPresenter );
		}

		/// <summary>
		/// This must run before layout. Measure and arrange read SyntaxEditor and the splitter
		/// fields, which are only set here.
		/// </summary>
		internal void Initialize( XamSyntaxEditor syntaxEditor )
		{
			_syntaxEditor = syntaxEditor;

			// A splitter found by name is used as it is. Only a splitter the panel creates itself
			// is added as a child and bound.
			_verticalSplitter = this.FindName(VerticalSplitterName) as EditorDocumentViewSplitter;
			if (null == _verticalSplitter)
			{
				_verticalSplitter = new EditorDocumentViewSplitter(this)
				{
					Orientation = Orientation.Vertical,
					Visibility = Visibility.Collapsed
				};
				this.Children.Add(_verticalSplitter);
 
 				// The OneWay binding replaces the local Collapsed value. From then on, setting the
 				// editor's VerticalSplitterVisibility shows or hides this splitter.
 				this.BindSplitterVisibility(_verticalSplitter, XamSyntaxEditor.VerticalSplitterVisibilityProperty);
			}

			_horizontalSplitter = this.FindName(HorizontalSplitterName) as EditorDocumentViewSplitter;
			if (null == _horizontalSplitter)
			{
				_horizontalSplitter = new EditorDocumentViewSplitter(this)
				{
					Orientation = Orientation.Horizontal,
					Visibility = Visibility.Collapsed
				};
				this.Children.Add(_horizontalSplitter);
 
 				this.BindSplitterVisibility(_horizontalSplitter, XamSyntaxEditor.HorizontalSplitterVisibilityProperty);
			}
		}

		internal void OnMiniSplitterDragStarted(EditorDocumentViewMiniSplitter miniSplitter, DragStartedEventArgs e)
		{
			_dragOperationCumulativeDelta = 0;
			_dragOperationOrientation = miniSplitter.Orientation;

			// A mini-splitter drives the full splitter of the same orientation. A horizontal
			// splitter divides the height, so its drag extent is ActualHeight.
			_dragOperationSplitter = miniSplitter.Orientation == Orientation.Horizontal 
				? _horizontalSplitter 
				: _verticalSplitter;

			// The extent is captured once at drag start. Later deltas are divided by it even if
			// the panel is resized during the drag.
			_dragOperationOverallExtent = miniSplitter.Orientation == Orientation.Horizontal
				? this.ActualHeight
				: this.ActualWidth;

			_syntaxEditor.OnSplitOperationStarted(true);

			// Force a state transition to the beginning of the split spectrum.
			_dragOperationStartingSplitPosition = 0;

			// The position is set to 0 before the splitter is shown, so a split dragged out of a
			// mini-splitter grows from the edge instead of the last stored position.
			if (miniSplitter.Orientation == Orientation.Horizontal)
			{
				this.HorizontalSplitterPosition = 0;

				_syntaxEditor.HorizontalSplitterVisibility = Visibility.Visible;
			}
			else
			{
				this.VerticalSplitterPosition = 0;

				_syntaxEditor.VerticalSplitterVisibility = Visibility.Visible;
			}

			// These handlers are removed in OnThumbDragCompleted through its sender. Each drag
			// start adds them once, and each completion removes them once.
			miniSplitter.Thumb.DragDelta += this.OnThumbDragDelta;
			miniSplitter.Thumb.DragCompleted += this.OnThumbDragCompleted;

			this.InvalidateMeasure();
		}

		internal void OnSplitterDragStarted(EditorDocumentViewSplitter splitter, DragStartedEventArgs e)
		{
			_dragOperationCumulativeDelta = 0;
			_dragOperationOrientation = splitter.Orientation;
			_dragOperationSplitter = splitter;

			_dragOperationOverallExtent = splitter.Orientation == Orientation.Horizontal
				? this.ActualHeight
				: this.ActualWidth;

			_syntaxEditor.OnSplitOperationStarted(false);

			// A full splitter drag continues from the current stored position rather than
			// resetting to 0.
			_dragOperationStartingSplitPosition = splitter.Orientation == Orientation.Horizontal
				? this.HorizontalSplitterPosition
				: this.VerticalSplitterPosition;

			splitter.Thumb.DragDelta += this.OnThumbDragDelta;
			splitter.Thumb.DragCompleted += this.OnThumbDragCompleted;

			this.InvalidateMeasure();
		}

		internal void RemoveViewPresenter(EditorDocumentViewPresenter viewPresenter)
		{
			this.Children.Remove( viewPresenter );
		}

		#endregion //Internal methods

		#region Private methods

		/// <summary>
		/// The new position is the splitter's current far edge, as a fraction of the extent, moved
		/// by the delta. It is clamped to [0, 1]. With an extent of 400, a far edge at 200 (.5) and
		/// a delta of -40, the result is .5 - .1 = .4.
		/// </summary>
		private void ApplyDeltaToSplitterPosition(double splitterThickness, ref double splitterPosition, double deltaInPixels)
		{
			deltaInPixels = this.GetCumulativeDelta(deltaInPixels);

			double percentageChange = Math.Abs(deltaInPixels) / _dragOperationOverallExtent;
			
			// Get the splitter coordinates relative to the EditorViewLayoutPanel since the _dragOperationOverallExtent 
			// was calculated using the current EditorViewLayoutPanel size so we will will use that size in the calcs
			Point ptSplitter = _dragOperationSplitter.TranslatePoint(new Point(splitterThickness, splitterThickness), this);

			// translate the point into the right orientation
			double dblSplitterPosition = _dragOperationOrientation == Orientation.Vertical ? ptSplitter.X : ptSplitter.Y;

			// Divide by the overall pixels in the editor to determine the splitter position
			double dragStartLocationWithSplitterState = Math.Max(0,dblSplitterPosition / _dragOperationOverallExtent);
			if (deltaInPixels < 0)
				splitterPosition = Math.Max(0, dragStartLocationWithSplitterState - percentageChange);
			else
				splitterPosition = Math.Min(1, dragStartLocationWithSplitterState + percentageChange);
		}

		private void BindSplitterVisibility(EditorDocumentViewSplitter splitter, DependencyProperty sourceVisibilityProperty)
		{
			Binding binding = new Binding(DependencyPropertyUtilities.GetName(sourceVisibilityProperty));
			binding.Source = _syntaxEditor;
			binding.Mode = BindingMode.OneWay;
			splitter.SetBinding(EditorDocumentViewSplitter.VisibilityProperty, binding);
		}

		private double GetCumulativeDelta(double changeValue)
		{
			// The latest change is stored and returned unchanged.
			_dragOperationCumulativeDelta = changeValue;
			return _dragOperationCumulativeDelta;
		}

		private void OnThumbDragCompleted(object sender, DragCompletedEventArgs e)
		{
			// A position within .3% of the edge snaps to 0 and ends the split. On a 1000-pixel
			// editor, that is 3 pixels or less.
			if (_dragOperationOrientation == Orientation.Vertical && this.VerticalSplitterPosition <= MIN_SPLITTER_PERCENTAGE)
			{
				this.VerticalSplitterPosition = 0;
				_syntaxEditor.SplitStatusInternal = EditorDocumentViewSplitStatus.NotSplit;
			}

			if (_dragOperationOrientation == Orientation.Horizontal && this.HorizontalSplitterPosition <= MIN_SPLITTER_PERCENTAGE)
			{
				this.HorizontalSplitterPosition = 0;
				_syntaxEditor.SplitStatusInternal = EditorDocumentViewSplitStatus.NotSplit;
			}

			// The splitter should only be collapsed when its drag operation ends
			if(_dragOperationOrientation == Orientation.Vertical && this.VerticalSplitterPosition == 0)
				_syntaxEditor.VerticalSplitterVisibility = Visibility.Collapsed;

			if (_dragOperationOrientation == Orientation.Horizontal && this.HorizontalSplitterPosition == 0)
				_syntaxEditor.HorizontalSplitterVisibility = Visibility.Collapsed;

			((Thumb)sender).DragDelta -= this.OnThumbDragDelta;
			((Thumb)sender).DragCompleted -= this.OnThumbDragCompleted;

			_syntaxEditor.OnSplitOperationEnded();
		}

		private void OnThumbDragDelta(object sender, DragDeltaEventArgs e)
		{
			if (_dragOperationOrientation == Orientation.Vertical)
			{
				// The split status follows the position on every delta. It is split only while the
				// position is above 0.
				ApplyDeltaToSplitterPosition(_verticalSplitter.DesiredSize.Width, ref _verticalSplitterPosition, e.HorizontalChange);

				_syntaxEditor.SplitStatusInternal = 
					this._verticalSplitterPosition > 0 ? EditorDocumentViewSplitStatus.SplitVertically : EditorDocumentViewSplitStatus.NotSplit;
			}
			else
			{
                ApplyDeltaToSplitterPosition(_horizontalSplitter.DesiredSize.Height, ref _horizontalSplitterPosition, e.VerticalChange);
				_syntaxEditor.SplitStatusInternal = 
					this._horizontalSplitterPosition > 0 ? EditorDocumentViewSplitStatus.SplitHorizontally : EditorDocumentViewSplitStatus.NotSplit;
			}

			// Measure is invalidated, not just arrange, because the pane sizes passed to Measure
			// depend on the position.
			this.InvalidateMeasure();
		}

		/// <summary>
		/// Gets the <see cref="XamSyntaxEditor"/> whose views are laid out by this panel.
		/// </summary>
		private XamSyntaxEditor SyntaxEditor
		{
			get { return _syntaxEditor; }
		}
		#endregion //Private methods
	}
}
#endregion //Infragistics Namespace
