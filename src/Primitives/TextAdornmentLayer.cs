/*
 * Hosts the line visuals of a document view after the base layer's own children and stacks the
 * visible lines from the top during measure. When the visible-lines manager reports deleted lines,
 * it stores the change lists and waits for WPF's next LayoutUpdated before passing them to the
 * view's OnLayoutChanged.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Infragistics.Controls.Editors.Primitives
{
	/// <summary>
	/// The layer that shows the text: it loads the visible lines of the view when measured, hosts their visuals and
	/// raises the view's LayoutChanged once the layout pass is complete.
	/// </summary>
	internal class TextAdornmentLayer : AdornmentLayer
	{
		#region Member Variables

		/// <summary>
		/// Line visuals in the order they were added; in the visual-child index space they come
		/// after all of the base layer's children.
		/// </summary>
		private List<Visual> _lineVisuals = new List<Visual>();
		/// <summary>
		/// Non-null exactly while OnLayoutUpdated is subscribed to LayoutUpdated; it holds the
		/// arguments for the next layout-changed notification.
		/// </summary>
		private DocumentViewLayoutChangedEventArgs _pendingLayoutChangedArgs;

		#endregion //Member Variables

		#region Constructor

		internal TextAdornmentLayer(DocumentViewBase documentView, AdornmentLayerInfo adornmentLayerInfo)
			: base(documentView, adornmentLayerInfo)
		{
		}

		#endregion //Constructor

		#region Base Class Overrides

		protected override int VisualChildrenCount
		{
			get { return base.VisualChildrenCount + _lineVisuals.Count; }
		}

		protected override Visual GetVisualChild(int index)
		{
			int count = base.VisualChildrenCount;

			// Base children take the low indices: with 2 base children, index 3 maps to
			// _lineVisuals[1].
			return index < count ? base.GetVisualChild(index) : _lineVisuals[index - count];
		}

		protected override Size MeasureOverride(Size availableSize)
		{
			DocumentViewBase view = this.DocumentView;
			List<DocumentViewLine> deletedLines = null;
			List<DocumentViewLine> newOrReformattedLines = null;
			List<DocumentViewLine> translatedLines = null;

			// All three lists start null and are filled by reference; only a non-null deletedLines
			// queues the notification below.
			Size size = view.VisibleLinesManager.LoadLinesForDisplay(this, availableSize, ref deletedLines, ref newOrReformattedLines, ref translatedLines);

			// stack the lines from the top of the text area
			double top = 0;
			foreach (DocumentViewLine line in view.VisibleLines)
			{
				DocumentViewLineVisual visual = line.AssociatedVisual;

				// Each line starts where the previous line's height with margins ends. With
				// heights of 20 and 18 and a top margin of 2, the second line's bounds start at 20
				// and its visual moves to Y 22. The cast throws unless each line visual carries a
				// TranslateTransform.
				line.Bounds = new Rect(0, top, line.LineWidth, visual.HeightWithMargins);
				((TranslateTransform)visual.Transform).Y = top + visual.Margin.Top;
				top += visual.HeightWithMargins;
			}

			if (deletedLines != null)
			{
				// Subscribes only when nothing is pending, so a second measure before the layout
				// pass ends replaces the arguments without adding a second handler.
				if (_pendingLayoutChangedArgs == null)
					this.LayoutUpdated += this.OnLayoutUpdated;

				_pendingLayoutChangedArgs = new DocumentViewLayoutChangedEventArgs(newOrReformattedLines, deletedLines, translatedLines);
			}

			base.MeasureOverride(availableSize);

			// never ask for more than available: the text beyond is shown by scrolling, not clipped
			return new Size(System.Math.Min(size.Width, availableSize.Width), System.Math.Min(size.Height, availableSize.Height));
		}

		#endregion //Base Class Overrides

		#region Methods

		internal void AddChild(DependencyObject child)
		{
			// The cast throws for a child that is not a Visual, whereas RemoveChild ignores such a
			// child.
			Visual visual = (Visual)child;

			_lineVisuals.Add(visual);
			this.AddVisualChild(visual);
		}

		internal void ClearChildren()
		{
			foreach (Visual visual in _lineVisuals)
				this.RemoveVisualChild(visual);

			_lineVisuals.Clear();
		}

		internal void RemoveChild(DependencyObject child)
		{
			Visual visual = child as Visual;

			if (visual != null && _lineVisuals.Remove(visual))
				this.RemoveVisualChild(visual);
		}

		private void OnLayoutUpdated(object sender, System.EventArgs e)
		{
			DocumentViewLayoutChangedEventArgs args = _pendingLayoutChangedArgs;

			// Unhooking and clearing before raising lets a measure started from the event queue a
			// fresh notification.
			this.LayoutUpdated -= this.OnLayoutUpdated;
			_pendingLayoutChangedArgs = null;

			this.DocumentView.OnLayoutChanged(args);
		}

		#endregion //Methods
	}
}
