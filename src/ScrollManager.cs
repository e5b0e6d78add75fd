/*
 * Keeps the horizontal and vertical scrollbars of a document view in step with the view's
 * horizontal pixel offset and first visible line number, in both directions. The ValueChanged
 * handlers write scrollbar moves into the view and raise _ignoreFirstLineLocationChange while they
 * do so. View changes come back through OnFirstVisibleLineChanged, which refreshes the bars unless
 * that flag is set, so a bar's own move is not echoed back onto it. The Scroll methods clamp the
 * new first line between zero and the last line index. Ranges are rebuilt from the measured width,
 * the line count and the visible line count.
 */
using System;
using System.Windows.Controls.Primitives;
using Infragistics.Controls.Editors.Primitives;
using Infragistics.Documents;
using Infragistics.Documents.Parsing;
using System.Windows;
namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// Manages the values and ranges of the horizontal and vertical scrollbars.
	/// </summary>
	public class ScrollManager
	{
		ScrollBar _verticalScrollBar;
		ScrollBar _horizontalScrollBar;
		/// <summary>
		/// This is true only while a scrollbar handler is pushing its value into the view, and
		/// OnFirstVisibleLineChanged checks it to skip refreshing the bars during that push.
		/// </summary>
		bool _ignoreFirstLineLocationChange;

		internal ScrollManager(DocumentViewBase documentView)
		{
			// Both the view and its syntax editor must be present, and the editor is cached once
			// here.
			CoreUtilities.ValidateNotNull(documentView, "documentView");
			CoreUtilities.ValidateNotNull(documentView.SyntaxEditor, "documentView.SyntaxEditor");

			DocumentView = documentView;
			SyntaxEditor = documentView.SyntaxEditor;
		}

		#region Internal Properties

		internal DocumentViewBase DocumentView { get; private set; }

		internal ScrollBar HorizontalScrollBar
		{
			get { return _horizontalScrollBar; }
			set
			{
				// The previous bar is unhooked first, so only the bar currently assigned writes
				// into the view.
				if (_horizontalScrollBar != null)
					_horizontalScrollBar.ValueChanged -= OnHorizontalScrollBarValueChanged;

				_horizontalScrollBar = value;
				_horizontalScrollBar.ValueChanged += OnHorizontalScrollBarValueChanged;
			}
		}

		internal XamSyntaxEditor SyntaxEditor { get; private set; }

		internal ScrollBar VerticalScrollBar
		{
			get { return _verticalScrollBar; }
			set
			{
				// The previous bar is unhooked first, so only the bar currently assigned writes
				// into the view.
				if (_verticalScrollBar != null)
					_verticalScrollBar.ValueChanged -= OnVerticalScrollBarValueChanged;

				_verticalScrollBar = value;
				_verticalScrollBar.ValueChanged += OnVerticalScrollBarValueChanged;
			}
		}

		#endregion // Internal Properties

		#region Public Methods

		#region ScrollLineUp

		/// <summary>
		/// Scrolls the scrollbars one line up.
		/// </summary>
		public void ScrollLineUp()
		{
			this.ScrollLinesUp(1);
		}

		#endregion // ScrollLineUp

		#region ScrollLinesUp

		/// <summary>
		/// Scrolls the scrollbars up the specified number of lines.
		/// </summary>
		/// <param name="numberOfLinesToScroll">The number of lines to scroll.</param>
		public void ScrollLinesUp(int numberOfLinesToScroll)
		{
			DocumentViewBase documentView = this.DocumentView;

			// If all lines are in view, changing the FirstVisibleLineNumber would push lines off of the top
			// of the editor and leave blank space at the bottom.
			if (documentView.AreAllLinesInView)
				return;

			documentView.FirstVisibleLineNumber = Math.Max(0, documentView.FirstVisibleLineNumber - numberOfLinesToScroll);
		}

		#endregion // ScrollLinesUp

		#region ScrollLineDown

		/// <summary>
		/// Scrolls the scrollbars one line down.
		/// </summary>
		public void ScrollLineDown()
		{
			this.ScrollLinesDown(1);
		}

		#endregion // ScrollLineDown

		#region ScrollLinesDown

		/// <summary>
		/// Scrolls the scrollbars down the specified number of lines.
		/// </summary>
		/// <param name="numberOfLinesToScroll">The number of lines to scroll.</param>
		public void ScrollLinesDown(int numberOfLinesToScroll)
		{
			DocumentViewBase documentView = this.DocumentView;
			documentView.FirstVisibleLineNumber = Math.Min(documentView.CurrentSnapshot.LineCount - 1, documentView.FirstVisibleLineNumber + numberOfLinesToScroll);
		}

		#endregion // ScrollLinesDown

		#region ScrollPageUp

		/// <summary>
		/// Scrolls the scrollbars one page up.
		/// </summary>
		public void ScrollPageUp()
		{
			DocumentViewBase documentView = this.DocumentView;

			if (documentView.IsFirstLineInView)
				return;

			documentView.FirstVisibleLineNumber = Math.Max(0, documentView.FirstVisibleLineNumber - documentView.VisibleLines.ComputedMaxNumberOfVisibleLines);
		}

		#endregion // ScrollPageUp

		#region ScrollPageDown

		/// <summary>
		/// Scrolls the scrollbars one page down.
		/// </summary>
		public void ScrollPageDown()
		{
			DocumentViewBase documentView = this.DocumentView;

			if (documentView.IsLastLineInView)
				return;

			documentView.FirstVisibleLineNumber = Math.Min(documentView.CurrentSnapshot.LineCount - 1, documentView.FirstVisibleLineNumber + documentView.VisibleLines.ComputedMaxNumberOfVisibleLines);
		}

		#endregion // ScrollPageDown

		#endregion // Public Methods

		#region Internal Methods

		#region GetMaxHorizontalScroll

		internal static double GetMaxHorizontalScroll(DocumentViewBase documentView)
		{
			// Only two thirds of the text area counts as viewport, so at full scroll the longest
			// line ends at two thirds of the width. For a 600 pixel area the viewport is 396, and
			// a 1000 pixel line gives a maximum of 604.
			double viewportWidth = documentView.Presenter.TextArea.ActualWidth * .66;

			double width = documentView.VisibleLines.WidthOfLongestLine;

			if (width <= viewportWidth)
				return 0;

			return width - viewportWidth;
		}

		#endregion // GetMaxHorizontalScroll

		#region OnFirstVisibleLineChanged

		internal void OnFirstVisibleLineChanged()
		{
			// This is skipped while a scrollbar handler is updating the view, because that bar
			// already holds the value that caused the change.
			if (_ignoreFirstLineLocationChange == false)
				this.UpdateScrollBarValuesFromFirstLineLocation();
		}

		#endregion // OnFirstVisibleLineChanged

		#region ScrollLeft

		internal void ScrollLeft(double pixelsToScroll)
		{
			if (this.HorizontalScrollBar != null)
			{
				// The value is floored at zero, so scrolling left past the start stops at offset
				// 0.
				this.HorizontalScrollBar.Value = Math.Max(0, this.HorizontalScrollBar.Value - pixelsToScroll);
			}
		}

		#endregion // ScrollLeft

		#region ScrollRight

		internal void ScrollRight(double pixelsToScroll)
		{
			if (this.HorizontalScrollBar != null)
			{
				double value = this.HorizontalScrollBar.Value + pixelsToScroll;
				// The value is capped at Maximum, which UpdateScrollBarRanges sets from
				// GetMaxHorizontalScroll.
				this.HorizontalScrollBar.Value = Math.Min(value, this.HorizontalScrollBar.Maximum);
			}
		}

		#endregion // ScrollRight

		#region UpdateScrollBarRanges

		internal void UpdateScrollBarRanges()
		{
			DocumentViewBase documentView = this.DocumentView;
			EditorDocumentViewTextArea textArea = documentView.Presenter.TextArea;

			ScrollBar horizontalScrollBar = this.HorizontalScrollBar;
			ScrollBar verticalScrollBar = this.VerticalScrollBar;

			// If we don't have a syntax editor, get outta here.  We're not
			// in the right state to be doing this.
			if (this.SyntaxEditor == null)
				return;


			if (horizontalScrollBar != null)
			{
				// When the editor was measured with infinite width, the horizontal range collapses
				// to zero, while the viewport still reports the text area width.
				if (this.SyntaxEditor.MeasuredWithInfiniteWidth)
				{
                    horizontalScrollBar.SmallChange = 0.0;
					horizontalScrollBar.LargeChange = 0.0;
					horizontalScrollBar.Minimum = 0.0;
					horizontalScrollBar.Maximum = 0.0;
					horizontalScrollBar.ViewportSize = textArea.ActualWidth;
				}
				else
				{
					// One small step is the width of a "W" in the keyword appearance, and one
					// large step is 90 percent of the text area width.
					horizontalScrollBar.SmallChange = this.SyntaxEditor.ClassificationAppearanceMapResolved.GetAppearance(ClassificationType.Keyword).GetStringSize("W", true).Width;
					horizontalScrollBar.LargeChange = textArea.ActualWidth * 0.9;
					horizontalScrollBar.Minimum = 0.0;

					// The horizontal range is in pixels, matching the HorizontalLineOffset that
					// the horizontal handler writes.
					horizontalScrollBar.Maximum = GetMaxHorizontalScroll(documentView);

					horizontalScrollBar.ViewportSize = textArea.ActualWidth;
				}
			}

			if (verticalScrollBar != null)
			{
				// With infinite height, the vertical bar gets an empty range and a zero viewport.
				if (this.SyntaxEditor.MeasuredWithInfiniteHeight)
				{
					verticalScrollBar.SmallChange = 0.0;
					verticalScrollBar.LargeChange = 0.0;
					verticalScrollBar.Minimum = 0.0;
					verticalScrollBar.Maximum = 0.0;
					verticalScrollBar.ViewportSize = 0.0;
				}
				else
				{
					verticalScrollBar.SmallChange = 1.0;
					verticalScrollBar.LargeChange = documentView.VisibleLines.ComputedMaxNumberOfVisibleLines;
					verticalScrollBar.Minimum = 0.0;
					// Vertical values are line numbers, so a 100-line document showing 30 lines
					// gets the range 0 to 99 with a viewport of 30.
					verticalScrollBar.Maximum = documentView.CurrentSnapshot.LineCount - 1;
					verticalScrollBar.ViewportSize = documentView.VisibleLines.ComputedMaxNumberOfVisibleLines;
				}
			}
		}

		#endregion // UpdateScrollBarRanges

		#region UpdateScrollBarValuesFromFirstLineLocation

		internal void UpdateScrollBarValuesFromFirstLineLocation()
		{
			// Ranges are refreshed first, so the new values below are not coerced against a stale
			// Minimum and Maximum.
			this.UpdateScrollBarRanges();

			if (this.HorizontalScrollBar != null)
				this.HorizontalScrollBar.Value = this.DocumentView.HorizontalLineOffset;

			if (this.VerticalScrollBar != null)
				this.VerticalScrollBar.Value = this.DocumentView.FirstVisibleLineNumber;
		}
		#endregion // UpdateScrollBarValuesFromFirstLineLocation

		#endregion // Internal Methods

		#region Event Handlers

		#region OnHorizontalScrollBarValueChanged

		void OnHorizontalScrollBarValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
		{
			DocumentViewBase documentView = this.DocumentView;

			// The flag stays raised across the assignment so that any OnFirstVisibleLineChanged
			// call during it does not write back into the bars.
			_ignoreFirstLineLocationChange = true;
			documentView.HorizontalLineOffset = Math.Max(0, e.NewValue);
			_ignoreFirstLineLocationChange = false;
		}

		#endregion // OnHorizontalScrollBarValueChanged

		#region OnVerticalScrollBarValueChanged

		void OnVerticalScrollBarValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
		{
			DocumentViewBase documentView = this.DocumentView;

			_ignoreFirstLineLocationChange = true;
			documentView.FirstVisibleLineNumber = (int)Math.Max(0, e.NewValue);
			_ignoreFirstLineLocationChange = false;
		}

		#endregion // OnVerticalScrollBarValueChanged

		#endregion // Event Handlers
	}
}
