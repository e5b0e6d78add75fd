/*
 * Hosts the editor view's adornment layers and stacks them all over one rectangle covering the
 * panel. Every layer is sized to what the text foreground layer wants. Initialize must run before
 * layout, hit testing or auto scroll checks, because it supplies the document view and syntax
 * editor those members read. It also has the layer manager verify its layers before telling the
 * view the text area is ready. Point tests shift X by the view's horizontal line offset. Four 35
 * pixel edge bands report how deep a point lies in them as a fraction from 0 at the inner edge to
 * 1 at the outer edge, or -1 when the point is outside the band.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Infragistics;

namespace Infragistics.Controls.Editors.Primitives
{
	/// <summary>
	/// The panel that hosts the layers of the editor view.
	/// </summary>
	public class EditorDocumentViewTextArea : Panel
	{
		#region Member Variables

		private EditorDocumentViewPresenter			_documentViewPresenter;
		/// <summary>
		/// Created on first read of AdornmentLayersManager, with this panel passed to the manager's
		/// constructor.
		/// </summary>
		private AdornmentLayersManager				_layersManager;

		#endregion //Member Variables

		#region Constructor

		/// <summary>
		/// Creates a new instance of the <see cref="EditorDocumentViewTextArea"/> type.
		/// </summary>
		public EditorDocumentViewTextArea()
		{
		} 

		#endregion //Constructor

		#region BaseClass Overrides

		#region ArrangeOverride

		/// <summary>
		/// Arranges the children of the panel.
		/// </summary>
		/// <param name="finalSize">The size of the panel.</param>
		/// <returns>The actual size used.</returns>
		protected override Size ArrangeOverride(Size finalSize)
		{
			UIElementCollection children = this.Children;
			int childCount = children.Count;

			Rect contentRect = new Rect(0, 0, finalSize.Width, finalSize.Height);

			// The text foreground layer is arranged first. It and every other child receive the
			// same rectangle covering the whole panel.
			AdornmentLayer textForegroundLayer = this.AdornmentLayersManager.GetAdornmentLayer(AdornmentLayerInfo.TextForeground);
			// The type test also works as a null test: if the manager has no foreground layer,
			// only the other children are arranged.
			if (textForegroundLayer is AdornmentLayer)
			{
				textForegroundLayer.Arrange(contentRect);
			}

			for (int i = 0; i < childCount; i++)
			{
				// Skips the foreground layer, which was already arranged above.
				if (children[i] != textForegroundLayer)
				{
					children[i].Arrange(contentRect);
				}
			}

			// Every arrange queues a scroll bar range refresh on the editor's dispatcher, which
			// runs later rather than inside this call. Both SyntaxEditor and DocumentView must
			// already be set by Initialize.
			this.SyntaxEditor.Dispatcher.BeginInvoke(new Action(
				() =>
				{
					this.DocumentView.ScrollManager.UpdateScrollBarRanges();
				}
			));

			return finalSize;
		}

		#endregion //ArrangeOverride

		#region MeasureOverride

		/// <summary>
		/// Measures the children of the panel.
		/// </summary>
		/// <param name="availableSize">The available size to use.</param>
		/// <returns>The desired size.</returns>
		protected override Size MeasureOverride(Size availableSize)
		{
			UIElementCollection children = this.Children;
			int childCount = children.Count;

			// The other layers are measured at the foreground layer's desired size, not at the
			// available size. With 800x600 available and a foreground wanting 500x300, each other
			// layer is measured at 500x300.
			Size desiredSize = availableSize;
			AdornmentLayer textForegroundLayer = this.AdornmentLayersManager.GetAdornmentLayer(AdornmentLayerInfo.TextForeground);
			if (textForegroundLayer is AdornmentLayer)
			{
				textForegroundLayer.Measure(availableSize);
				desiredSize = textForegroundLayer.DesiredSize; //only try to measure our children to what the text foreground wants

				for (int i = 0; i < childCount; i++)
				{
					if (children[i] != textForegroundLayer)
					{
						children[i].Measure(desiredSize);
					}
				}
			}
			else
			{
				// Without a foreground layer no child is measured and the panel asks for 0x0.
				desiredSize = new Size(0, 0);
			}

			return SyntaxEditorUtilities.GetNonNanSize(availableSize, desiredSize);
		} 

		#endregion //MeasureOverride

		#endregion //BaseClass Overrides

		#region Properties

		#region Private Internal/Properties

		internal AdornmentLayersManager AdornmentLayersManager
		{
			get
			{
				if (null == _layersManager)
				{
					_layersManager = new AdornmentLayersManager(this);
				}
				return _layersManager;
			}
		}

		/// <summary>
		/// DocumentView and SyntaxEditor are set only by Initialize and stay null until it runs.
		/// </summary>
		internal DocumentViewBase DocumentView
		{
			get;
			private set;
		}

		internal XamSyntaxEditor SyntaxEditor
		{
			get;
			private set;
		}

		#endregion //Private Internal/Properties

		#endregion //Properties

		#region Methods

		#region Internal/Private

		/// <summary>
		/// Subtracts the view's horizontal line offset from X and leaves Y unchanged. For example,
		/// X = 120 with an offset of 20 gives 100.
		/// </summary>
		internal Point AdjustTextAreaPointForHorizontalLineOffset(Point pointIntextAreaCoordinates)
		{
			return new Point(pointIntextAreaCoordinates.X - this.DocumentView.HorizontalLineOffset, pointIntextAreaCoordinates.Y);
		}

		/// <summary>
		/// The rectangle starts at the line offset instead of 0, so with an offset of 20 and a
		/// width of 400 it spans X from 20 to 420, the same range ContainsX accepts. Points on the
		/// edges count as inside.
		/// </summary>
		internal bool ContainsPoint(Point pointInTextAreaCoordinates)
		{
			double lineOffset = this.DocumentView.HorizontalLineOffset;
			Rect r = new Rect(lineOffset, 0, this.ActualWidth, this.ActualHeight);
			return r.Contains(pointInTextAreaCoordinates);
		}

		internal bool ContainsX(Point pointRelativeToTextArea)
		{
			double lineOffset = this.DocumentView.HorizontalLineOffset;

			return pointRelativeToTextArea.X >= lineOffset && pointRelativeToTextArea.X <= lineOffset + this.ActualWidth;
		}

		/// <summary>
		/// Tests only Y, from 0 to ActualHeight inclusive; the line offset read here does not
		/// affect the result.
		/// </summary>
		internal bool ContainsY(Point pointRelativeToTextArea)
		{
			double lineOffset = this.DocumentView.HorizontalLineOffset;

			return pointRelativeToTextArea.Y >= 0 && pointRelativeToTextArea.Y <= this.ActualHeight;
		}

		/// <summary>
		/// Checks the view, its presenter and its syntax editor for null before storing anything,
		/// so a failed check leaves the panel's state unchanged. The layers are verified before the
		/// view is notified that the text area is initialized.
		/// </summary>
		internal void Initialize(DocumentViewBase documentView)
		{
			CoreUtilities.ValidateNotNull(documentView, "documentView");
			CoreUtilities.ValidateNotNull(documentView.Presenter, "documentView.Presenter");
			CoreUtilities.ValidateNotNull(documentView.SyntaxEditor, "documentView.SyntaxEditor");

			this.DocumentView = documentView;
			_documentViewPresenter = documentView.Presenter;
			this.SyntaxEditor = documentView.SyntaxEditor;

			this.AdornmentLayersManager.VerifyLayers();

			documentView.OnTextAreaInitialized();
		}

		/// <summary>
		/// Above and below test the raw Y, while left and right first apply the horizontal line
		/// offset to X.
		/// </summary>
		internal bool IsPointAbove(Point pointInTextAreaCoordinates)
		{
			return pointInTextAreaCoordinates.Y < 0;
		}

		internal bool IsPointBelow(Point pointInTextAreaCoordinates)
		{
			return pointInTextAreaCoordinates.Y > this.ActualHeight;
		}

		internal bool IsPointLeft(Point pointInTextAreaCoordinates)
		{
			return (this.AdjustTextAreaPointForHorizontalLineOffset(pointInTextAreaCoordinates)).X < 0;
		}

		internal bool IsPointRight(Point pointInTextAreaCoordinates)
		{
			return (this.AdjustTextAreaPointForHorizontalLineOffset(pointInTextAreaCoordinates)).X > this.ActualWidth;
		}

		#endregion //Internal/Private

		#region Autoscroll Methods

		// The penetration percentages grow as the point gets closer to the edge, so callers can scroll faster.
		private const double AUTOSCROLLAREA_LEFTEDGE_EXTENT = 35;
		private const double AUTOSCROLLAREA_TOPEDGE_EXTENT = 35;
		private const double AUTOSCROLLAREA_RIGHTEDGE_EXTENT = 35;
		private const double AUTOSCROLLAREA_BOTTOMEDGE_EXTENT = 35;

		#region IsPointInAnyAutoScrollArea

		/// <summary>
		/// A point is in an auto scroll area when any of the four checks returns something other
		/// than -1. Near a corner, two bands can match at once.
		/// </summary>
		internal bool IsPointInAnyAutoScrollArea(Point pointInTextAreaCoordinates)
		{
			return	this.GetBottomAutoScrollAreaPenetrationPct(pointInTextAreaCoordinates) != -1 ||
					this.GetLeftAutoScrollAreaPenetrationPct(pointInTextAreaCoordinates) != -1 ||
					this.GetRightAutoScrollAreaPenetrationPct(pointInTextAreaCoordinates) != -1 ||
					this.GetTopAutoScrollAreaPenetrationPct(pointInTextAreaCoordinates) != -1;
		}

		#endregion //IsPointInAnyAutoScrollArea

		#region GetBottomAutoScrollAreaPenetrationPct

		/// <summary>
		/// The band covers Y from ActualHeight - 35 to ActualHeight. With a height of 400, Y = 383
		/// gives (35 - 17) / 35 ≈ 0.51. The line offset shift changes only X, so it does not affect
		/// this result.
		/// </summary>
		internal double GetBottomAutoScrollAreaPenetrationPct(Point pointInTextAreaCoordinates)
		{
			pointInTextAreaCoordinates = this.AdjustTextAreaPointForHorizontalLineOffset(pointInTextAreaCoordinates);

			if (pointInTextAreaCoordinates.Y <= this.ActualHeight && pointInTextAreaCoordinates.Y >= this.ActualHeight - AUTOSCROLLAREA_BOTTOMEDGE_EXTENT)
			{
				return (AUTOSCROLLAREA_BOTTOMEDGE_EXTENT - (this.ActualHeight - pointInTextAreaCoordinates.Y)) / AUTOSCROLLAREA_BOTTOMEDGE_EXTENT;
			}
			return -1;
		}

		#endregion //GetBottomAutoScrollAreaPenetrationPct

		#region GetLeftAutoScrollAreaPenetrationPct

		/// <summary>
		/// The band covers offset-adjusted X from 0 to 35. For example, an adjusted X of 7 gives
		/// (35 - 7) / 35 = 0.8. A point past the edge (X &lt; 0) returns -1, not a value above 1.
		/// </summary>
		internal double GetLeftAutoScrollAreaPenetrationPct(Point pointInTextAreaCoordinates)
		{
			pointInTextAreaCoordinates = this.AdjustTextAreaPointForHorizontalLineOffset(pointInTextAreaCoordinates);
			if (pointInTextAreaCoordinates.X <= AUTOSCROLLAREA_LEFTEDGE_EXTENT && pointInTextAreaCoordinates.X >= 0)
			{
				return (AUTOSCROLLAREA_LEFTEDGE_EXTENT - pointInTextAreaCoordinates.X) / AUTOSCROLLAREA_LEFTEDGE_EXTENT;
			}
			return -1;
		}

		#endregion //GetLeftAutoScrollAreaPenetrationPct

		#region GetRightAutoScrollAreaPenetrationPct

		/// <summary>
		/// The band covers adjusted X from ActualWidth - 35 to ActualWidth. With a width of 500, X
		/// = 500 gives 1, X = 465 gives 0, and X = 501 gives -1.
		/// </summary>
		internal double GetRightAutoScrollAreaPenetrationPct(Point pointInTextAreaCoordinates)
		{
			pointInTextAreaCoordinates = this.AdjustTextAreaPointForHorizontalLineOffset(pointInTextAreaCoordinates);

			if (pointInTextAreaCoordinates.X <= this.ActualWidth && pointInTextAreaCoordinates.X >= this.ActualWidth - AUTOSCROLLAREA_RIGHTEDGE_EXTENT)
			{
				return (AUTOSCROLLAREA_RIGHTEDGE_EXTENT - (this.ActualWidth - pointInTextAreaCoordinates.X)) / AUTOSCROLLAREA_RIGHTEDGE_EXTENT;
			}
			return -1;
		}

		#endregion //GetRightAutoScrollAreaPenetrationPct

		#region GetTopAutoScrollAreaPenetrationPct

		/// <summary>
		/// The band covers Y from 0 to 35. Y = 0 gives 1, Y = 35 gives 0, and a negative Y gives
		/// -1.
		/// </summary>
		internal double GetTopAutoScrollAreaPenetrationPct(Point pointInTextAreaCoordinates)
		{
			pointInTextAreaCoordinates = this.AdjustTextAreaPointForHorizontalLineOffset(pointInTextAreaCoordinates);

			if (pointInTextAreaCoordinates.Y <= AUTOSCROLLAREA_TOPEDGE_EXTENT && pointInTextAreaCoordinates.Y >= 0)
			{
				return (AUTOSCROLLAREA_TOPEDGE_EXTENT - pointInTextAreaCoordinates.Y) / AUTOSCROLLAREA_TOPEDGE_EXTENT;
			}
			return -1;
		}

		#endregion //GetTopAutoScrollAreaPenetrationPct

		#endregion // Autoscroll Methods

		#endregion //Methods
	}
}
