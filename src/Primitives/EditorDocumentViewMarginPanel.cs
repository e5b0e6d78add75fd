/*
 * Lays out the margin elements along one edge of the document view. Left and right margins place
 * children side by side, and top and bottom margins stack them top to bottom. Location sets both
 * the stacking axis, through the private Orientation property, and the sort direction used in
 * arrange. There, MarginComparer orders children by the margin position that
 * EditorDocumentViewPresenter.GetMarginPosition reports. Measure adds up child sizes along the
 * stacking axis and takes the largest across it, and arrange places children at running offsets in
 * sorted order. Neither pass measures or arranges anything until the panel can reach a syntax
 * editor through its document view.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Infragistics.Controls.Editors.Primitives
{
	/// <summary>
	/// A panel with one or more <see cref="AdornmentLayer"/> objects, shown on the boundary of the <see cref="EditorDocumentViewPresenter"/>.
	/// </summary>
	public class EditorDocumentViewMarginPanel : Panel
	{
		#region Private Members

		/// <summary>
		/// Cached on first read of DocumentView; a null lookup result is tried again on the next
		/// read.
		/// </summary>
		private DocumentViewBase	_documentView;
		/// <summary>
		/// Cached on first read of SyntaxEditor, taken from the document view.
		/// </summary>
		private XamSyntaxEditor		_syntaxEditor;

		#endregion //Private Members

		#region Constructor

		/// <summary>
		/// Creates a new instance of the <see cref="EditorDocumentViewMarginPanel"/> type.
		/// </summary>
		public EditorDocumentViewMarginPanel()
		{
		} 

		#endregion //Constructor

		#region Base Class Overrides

		#region ArrangeOverride

		/// <summary>
		/// Arranges the children of the panel.
		/// </summary>
		/// <param name="finalSize">The size of the panel.</param>
		/// <returns>The actual size used.</returns>
		protected override Size ArrangeOverride(Size finalSize)
		{
			// With no syntax editor, children are left unarranged and the whole final size is
			// returned.
			if (null == this.SyntaxEditor)
				return finalSize;

			UIElementCollection children = this.Children;
			if (children.Count < 1)
				return finalSize;

			// Children are copied into a separate list, so sorting changes only the arrange order
			// and not the panel's child collection.
			List<UIElement> sortedList = new List<UIElement>();
			foreach (UIElement element in children)
			{
				sortedList.Add(element);
			}

			if (this.Orientation == System.Windows.Controls.Orientation.Vertical)
			{
				// A left margin sorts by descending margin position and a right margin by
				// ascending. With positions 1 and 2, a left margin places 2 at x = 0 and a right
				// margin places 1 at x = 0.
				if (EditorDocumentViewMarginLocation.Left == this.Location)
				{
					sortedList.Sort(new MarginComparer(false));
				}
				else
				{
					sortedList.Sort(new MarginComparer(true));
				}

				// Each child gets its own desired width and the full panel height, and the widths
				// accumulate. For example, desired widths 20 and 15 give rectangles at x = 0 and x
				// = 20.
				double offset = 0;
				foreach (UIElement child in sortedList)
				{
					child.Arrange(new Rect(offset, 0, child.DesiredSize.Width, finalSize.Height));
					offset += child.DesiredSize.Width;
				}
			}
			else
			{
				// Top sorts by descending position and bottom by ascending, matching left and
				// right.
				if (EditorDocumentViewMarginLocation.Top == this.Location)
				{
					sortedList.Sort(new MarginComparer(false));
				}
				else
				{
					sortedList.Sort(new MarginComparer(true));
				}

				double offset = 0;
				foreach (UIElement child in sortedList)
				{
					// Mirrors the vertical case: full panel width, the child's own desired height,
					// and heights accumulating as y offsets.
					child.Arrange(new Rect(0, offset, finalSize.Width, child.DesiredSize.Height));
					offset += child.DesiredSize.Height;
				}
			}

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
			// Without a syntax editor the panel asks for all available space and leaves children
			// unmeasured.
			if (null == this.SyntaxEditor)
				return availableSize;

			UIElementCollection children = this.Children;
			// An empty margin asks for no space.
			if (children.Count < 1)
				return new Size();

			double totalWidth = 0;
			double totalHeight = 0;

			// In a vertical margin the widths add up and the tallest child sets the height, so
			// children of 20x100 and 15x80 give 35x100. A horizontal margin does the reverse.
			// Measure uses the unsorted child order, which does not affect the totals.
			if (this.Orientation == System.Windows.Controls.Orientation.Vertical)
			{
				foreach (UIElement child in children)
				{
					child.Measure(availableSize);
					totalWidth += child.DesiredSize.Width;
					totalHeight = Math.Max(totalHeight, child.DesiredSize.Height);
				}
			}
			else
			{
				foreach (UIElement child in children)
				{
					child.Measure(availableSize);
					totalWidth = Math.Max(totalWidth,child.DesiredSize.Width);
					totalHeight += child.DesiredSize.Height;
				}
			}

			return new Size(totalWidth, totalHeight);
		}

		#endregion //MeasureOverride

		#endregion //Base Class Overrides

		#region Properties

		#region Public

		#region Location

		/// <summary>
		/// Identifies the <see cref="Location"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty LocationProperty = DependencyPropertyUtilities.Register(
			"Location",
			typeof(EditorDocumentViewMarginLocation),
			typeof(EditorDocumentViewMarginPanel),
			DependencyPropertyUtilities.CreateMetadata(EditorDocumentViewMarginLocation.Left)
		);

		/// <summary>
		/// Gets or sets the location of the margin panel.
		/// </summary>
		public EditorDocumentViewMarginLocation Location
		{
			get { return (EditorDocumentViewMarginLocation)this.GetValue(LocationProperty); }
			set { this.SetValue(LocationProperty, value); }
		}

		#endregion //Location

		#endregion //Public

		#region Private/Internal

		#region DocumentView

		/// <summary>
		/// Found by walking from this element; the result is cached once it is not null.
		/// </summary>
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

 		#region Orientation

		/// <summary>
		/// Vertical means a vertical strip whose children sit side by side; Horizontal means a
		/// horizontal strip whose children stack top to bottom. Any value other than the four known
		/// locations falls back to Horizontal.
		/// </summary>
		private Orientation Orientation
		{
			get
			{
				switch (this.Location)
				{
					case EditorDocumentViewMarginLocation.Left:
					case EditorDocumentViewMarginLocation.Right:
						return System.Windows.Controls.Orientation.Vertical;
					case EditorDocumentViewMarginLocation.Top:
					case EditorDocumentViewMarginLocation.Bottom:
						return System.Windows.Controls.Orientation.Horizontal;
					default:
						return System.Windows.Controls.Orientation.Horizontal;
				}
			}
		}

		#endregion //Orientation

		#region SyntaxEditor

		/// <summary>
		/// Read through DocumentView, so it needs the document view lookup to succeed first.
		/// </summary>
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
    
		#endregion //Private/Internal
    
		#endregion //Properties

		#region Classes

		/// <summary>
		/// Orders margin elements by the integer margin position read for each from
		/// EditorDocumentViewPresenter.
		/// </summary>
		private class MarginComparer : IComparer<UIElement>
		{
			private bool _ascending;

			internal MarginComparer(bool ascending)
			{
				_ascending = ascending;
			}

			int IComparer<UIElement>.Compare(UIElement x, UIElement y)
			{
				int xPosition = EditorDocumentViewPresenter.GetMarginPosition(x);
				int yPosition = EditorDocumentViewPresenter.GetMarginPosition(y);
				if (_ascending)
				{
					// The sign of the difference is what List.Sort uses: a positive result places
					// x after y.
					return xPosition - yPosition;
				}
				else
				{
					return yPosition - xPosition;
				}
			}
		}

		#endregion //Classes
	}
}
