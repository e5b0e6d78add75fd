/*
 * Draws a horizontal column ruler over the text area. UpdateRuler redraws it whenever the view's
 * layout or the editor's selection changes; both handlers are attached in the constructor and
 * detached in OnUnloaded. Each redraw places one tick per character column, using the width of
 * "B". A number label marks every tenth column and the document's first column, and a dot marks
 * the caret column while the view is active. Tick lines and labels are pooled in lists refilled
 * from the grid's children after each pass. OnApplyTemplate and OnUnloaded clear the pools and the
 * caret dot.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Infragistics.Controls.Primitives;

namespace Infragistics.Controls.Editors.Primitives
{
	[TemplatePart(Name = RulerGridName, Type = typeof(Grid))]
	public class RulerMarginPresenter : MarginPresenterBase
	{

		#region Constants
		/// <summary>
		/// UpdateRuler does nothing until OnApplyTemplate has found this Grid.
		/// </summary>
		private const string RulerGridName = "RulerGrid"; 
		#endregion //Constants

		#region readonly system-generated constant

		// These are currently hardcoded since our current size does not support this margin
		// containing text larger than 10px.
		private readonly double OVERALL_HEIGHT = 18;
		/// <summary>
		/// Tick heights are measured up from the bottom edge; a tick line runs from OVERALL_HEIGHT
		/// minus its height down to OVERALL_HEIGHT.
		/// </summary>
		private readonly double SMALL_TICKMARK_HEIGHT = 5;
		private readonly double MEDIUM_TICKMARK_HEIGHT = 10;
		private readonly double LARGE_TICKMARK_HEIGHT = 15;
		/// <summary>
		/// Diameter of the caret dot; half of it is also used to center the dot under its column.
		/// </summary>
		private readonly double CARET_INDICATOR_WIDTH = 5;
		private readonly double TEXTBLOCK_FONTSIZE = 10;

		#endregion //readonly system-generated constant

		#region Members

		private Grid _rulerGrid;
		private List<Line> _tickMarkCache;
		private List<TextBlock> _textBlockCache;
		/// <summary>
		/// Used only to measure label height for vertical placement; the labels themselves get the
		/// same size 10 in GetCachedTextBlockElement.
		/// </summary>
		private TextDocumentAppearance _textBlockAppearance;
		/// <summary>
		/// Created on first use; ReleaseCachedElements nulls it, so a fresh ellipse is made after
		/// the template is reapplied.
		/// </summary>
		private Shape _caretIndicatorElement;

		#endregion //Members

		#region Constructor

		static RulerMarginPresenter()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(RulerMarginPresenter), new FrameworkPropertyMetadata(typeof(RulerMarginPresenter)));
		}
		internal RulerMarginPresenter(DocumentViewBase documentView, RulerMargin margin)
			: base(documentView, margin)
		{
			this.Height = this.OVERALL_HEIGHT;

			this.DocumentView.LayoutChanged += new EventHandler<DocumentViewLayoutChangedEventArgs>(DocumentView_LayoutChanged);
			this.DocumentView.SyntaxEditor.SelectionChanged += new EventHandler<SyntaxEditorSelectionChangedEventArgs>(SyntaxEditor_SelectionChanged);

			//Syntax editor currently defines it's own FontSize for ruler Maring textblocks.  
			//This needs to get defined in the TextDocumentAppearance seperately from XamSyntaxEditoor.FontSize
			//so we cannot re-size the entire margin 
			this._textBlockAppearance = new TextDocumentAppearance();
			this._textBlockAppearance.FontSize = this.TEXTBLOCK_FONTSIZE;

		} 
		#endregion //Constructor

		#region Base Class Overrides

		#region OnApplyTemplate
		/// <summary>
		/// Invoked when the template is applied to the element.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			this._rulerGrid = this.GetTemplateChild(RulerGridName) as Grid;

			if (this._rulerGrid == null)
			{
				throw new InvalidOperationException(SyntaxEditorUtilities.GetString("LE_MissingTemplatePart", RulerGridName, typeof(Grid).Name, typeof(RulerMarginPresenter).Name));
			}


			// Pooled elements belonged to the previous grid, so the pools are emptied rather than
			// reused in the new one.
			this.ReleaseCachedElements();
		}
		#endregion //OnApplyTemplate

		#endregion //Base Class Overrides

		#region Properties

		#region Private

		#region CaretIndicatorElement
		private Shape CaretIndicatorElement
		{
			get
			{
				if (this._caretIndicatorElement == null)
				{
					// Built once here but added to the grid only when the caret column is drawn;
					// afterwards it is only collapsed or shown.
					this._caretIndicatorElement = new Ellipse();
                    this._caretIndicatorElement.Width = CARET_INDICATOR_WIDTH;
					this._caretIndicatorElement.Height = CARET_INDICATOR_WIDTH;
					this._caretIndicatorElement.RenderTransform = new TranslateTransform();
					this._caretIndicatorElement.HorizontalAlignment = HorizontalAlignment.Left;
					this._caretIndicatorElement.VerticalAlignment = VerticalAlignment.Top;
					this._caretIndicatorElement.SetValue(AutomationProperties.AutomationIdProperty, "caretPositionIndicator");
				}

				return this._caretIndicatorElement;
			}
		}
		#endregion //CaretIndicatorElement

		#region TextBlockCache

		private List<TextBlock> TextBlockCache
		{
			get
			{
				if (this._textBlockCache == null)
					this._textBlockCache = new List<TextBlock>(10);

				return this._textBlockCache;
			}
		}
		#endregion //TextBlockCache

		#region TickMarkCache

		private List<Line> TickMarkCache
		{
			get
			{
				if (this._tickMarkCache == null)
					this._tickMarkCache = new List<Line>(70);

				return this._tickMarkCache;
			}
		}
		#endregion //TickMarkCache

		#endregion //Private

		#endregion //Properties

		#region Methods

		#region Private

		#region AreClose

        /// <summary>
        /// Uses a tolerance of the double machine epsilon times the sum of the magnitudes plus 10.
        /// Example: for 7 and 7, the tolerance is (7+7+10)*2.2e-16, about 5.3e-15, so leftovers
        /// from repeated subtraction still count as equal.
        /// </summary>
        private bool AreClose(double value1, double value2)
        {
            if (value1 == value2)
                return true;

            double epsilon = (Math.Abs(value1) + Math.Abs(value2) + 10.0) * 2.2204460492503131E-16;
            double delta = value1 - value2;
            return ((-epsilon < delta) && (epsilon > delta));
        }
        #endregion //AreClose

        #region DocumentView_LayoutChanged
        private void DocumentView_LayoutChanged(object sender, DocumentViewLayoutChangedEventArgs e)
		{
			this.UpdateRuler();
		} 
		#endregion //DocumentView_LayoutChanged

		#region GetCachedTextBlockElement
		/// <summary>
		/// Takes the head of the label pool, or else creates a top-aligned label with font size 10
		/// and a translate transform; the caller sets the text and position.
		/// </summary>
		private TextBlock GetCachedTextBlockElement()
		{
			TextBlock textBlock = null;
			var cache = this.TextBlockCache;

			if (cache.Count > 0)
			{
				textBlock = cache[0];
				cache.RemoveAt(0);
			}
			else
			{
				textBlock = new TextBlock();
				textBlock.FontSize = this.TEXTBLOCK_FONTSIZE;
				textBlock.RenderTransform = new TranslateTransform();
				textBlock.VerticalAlignment = VerticalAlignment.Top;
				textBlock.Margin = new Thickness(0, 1, 3, 2);
			}

			return textBlock;
		}
		#endregion //GetCachedTextBlockElement

		#region GetCachedTickMarkElement

		/// <summary>
		/// Same pooling as for labels; new lines are bottom-aligned and get the translate transform
		/// the caller sets X on.
		/// </summary>
		private Line GetCachedTickMarkElement()
		{
			Line line = null;
			var cache = this.TickMarkCache;

			if (cache.Count > 0)
			{
				line = cache[0];
				cache.RemoveAt(0);
			}
			else
			{
				line = new Line();
				line.VerticalAlignment = VerticalAlignment.Bottom;
				line.RenderTransform = new TranslateTransform();
			}

			return line;
		}
		#endregion //GetCachedTickMarkElement

		#region OnUnloaded

		protected internal override void OnUnloaded()
		{
			this.DocumentView.LayoutChanged -= new EventHandler<DocumentViewLayoutChangedEventArgs>(DocumentView_LayoutChanged);
			this.DocumentView.SyntaxEditor.SelectionChanged -= new EventHandler<SyntaxEditorSelectionChangedEventArgs>(SyntaxEditor_SelectionChanged);

			// We'll want to clear the current state - e.g. these cached elements.
			this.ReleaseCachedElements();
		}
		#endregion //OnUnloaded	

		#region ReleaseCachedElements
		/// <summary>
		/// Only drops the references; it does not remove anything from the grid.
		/// </summary>
		private void ReleaseCachedElements()
		{
			this._caretIndicatorElement = null;
			this.TickMarkCache.Clear();
			this.TextBlockCache.Clear();
		}
		#endregion //ReleaseCachedElements	
    
		#region SyntaxEditor_SelectionChanged
		private void SyntaxEditor_SelectionChanged(object sender, SyntaxEditorSelectionChangedEventArgs e)
		{
			this.UpdateRuler();
		} 
		#endregion //SyntaxEditor_SelectionChanged

		#region UpdateRuler

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Cohesive")]
		private void UpdateRuler()
		{
			if (this._rulerGrid == null)
				return;

			DocumentViewBase documentView = this.DocumentView;
			Rect textAreaBounds = documentView.TextAreaBounds;
			double maxWidth = textAreaBounds.Width;

			// Ticks start after the left margins, so the first tick lines up with the text area's
			// left edge.
			double leftWidth = documentView.GetMarginAreaWidth(EditorDocumentViewMarginLocation.Left);

			XamSyntaxEditor editor = this.DocumentView.SyntaxEditor;
			this.Background = editor.RulerMarginBackground;
			this.BorderBrush = editor.RulerMarginBorderBrush;

			Size caretSize = editor.ControlAppearance.GetStringSize("B", true);
			double caretWidth = caretSize.Width;
			// Example: 700 wide with columns 7 wide gives (int)(100 + 2) = 102 ticks; the two
			// extra cover partly visible columns.
			int numberOfTickMarks = (int)(maxWidth / caretWidth + 2);
			int currentUnit = 0;

            // Walks the horizontal scroll offset down in column widths to find the first visible
            // column and the gap before its tick. Example, width 7, offset 17.5: 17.5 to 10.5 to
            // 3.5 gives unit 3 and gap 3.5. Offset 14: 14 to 7 is close to 7, giving unit 2 and
            // gap 0. Offset 0 gives unit 0 and gap 0.
            double checkForRounding = documentView.HorizontalLineOffset;            
            currentUnit = 0;
            double roundingWidth = 0;
            while (checkForRounding > 0)
            {
                if (AreClose(checkForRounding, caretWidth))
                {
                    roundingWidth = 0;
                    currentUnit++;
                    break;
                }
                else if (checkForRounding < caretWidth)
                {
                    roundingWidth = caretWidth - checkForRounding;
                    if (roundingWidth <= 0)
                        break;
                    
                    currentUnit++;
                    break;
                }
                else
                {
                    checkForRounding -= caretWidth;
                    currentUnit++;
                }
            }


			double currentTickMarksWidth = leftWidth +  roundingWidth;
			UIElementCollection atc = this._rulerGrid.Children;

			// Labels sit just above the small-tick band: Y = 18 - 5 - label height.
			Size textSize = this._textBlockAppearance.GetStringSize("3", true);
			double testTextHeight = textSize.Height;
			Shape caretIndicatorElement = this.CaretIndicatorElement;
			// Collapsed up front so the dot disappears unless this pass draws the caret column.
			caretIndicatorElement.Visibility = Visibility.Collapsed;

			for (int i = 0; i < numberOfTickMarks; i++)
			{
				double tickMarkHeight = 0;

				// currentUnit is zero-based and labels show currentUnit + 1. Unit 0 shows "1" and
				// unit 9 shows "10"; units 4 and 14 get medium ticks for columns 5 and 15.
				if (currentUnit == 0 || (currentUnit + 1) % 10 == 0)
				{
					tickMarkHeight = this.LARGE_TICKMARK_HEIGHT;
					TextBlock textBlock = GetCachedTextBlockElement();
					textBlock.Text = (currentUnit + 1).ToString();
					textBlock.Foreground = editor.RulerMarginTextBrush;
					((TranslateTransform)textBlock.RenderTransform).X = currentTickMarksWidth + 2;
					((TranslateTransform)textBlock.RenderTransform).Y = this.OVERALL_HEIGHT - this.SMALL_TICKMARK_HEIGHT - testTextHeight;

					if (!atc.Contains(textBlock))
						atc.Add(textBlock);
				}
				else if ((currentUnit + 1) % 5 == 0)
				{
					tickMarkHeight = this.MEDIUM_TICKMARK_HEIGHT;
				}
				else
				{
					tickMarkHeight = this.SMALL_TICKMARK_HEIGHT;
				}

				bool shouldShowCaretIndicator = false;
				EditorDocumentView editorDocumentView = this.DocumentView as EditorDocumentView;

				if (editorDocumentView != null)
				{
					// The caret column is compared after subtracting one, to match the zero-based
					// currentUnit.
					shouldShowCaretIndicator = editorDocumentView.Caret.CharacterDisplayColumn - 1 == currentUnit;
				}

				Line line = GetCachedTickMarkElement();
				line.Stroke = editor.RulerMarginTickMarkBrush;
				// Example: a large tick runs from 3 to 18, a small one from 13 to 18.
				line.Y1 = this.OVERALL_HEIGHT - tickMarkHeight;
				line.Y2 = this.OVERALL_HEIGHT;
				

				((TranslateTransform)line.RenderTransform).X = currentTickMarksWidth;

				if (!atc.Contains(line))
					atc.Add(line);

                // We only want to show the indicator if we are active.
                if (shouldShowCaretIndicator && this.DocumentView is EditorDocumentView && ((EditorDocumentView)this.DocumentView).IsActive)
                {
					// Centers the dot in its column and rests it on the bottom edge. Example: tick
					// at 50, column width 7 gives X = 50 + 3.5 - 2.5 = 51 and Y = 13.
					caretIndicatorElement.Visibility = Visibility.Visible;
					caretIndicatorElement.Fill = editor.RulerMarginCaretPositionHighlightBrush;
					((TranslateTransform)caretIndicatorElement.RenderTransform).X = currentTickMarksWidth + caretWidth / 2 - this.CARET_INDICATOR_WIDTH / 2;
					((TranslateTransform)caretIndicatorElement.RenderTransform).Y = this.OVERALL_HEIGHT - this.CARET_INDICATOR_WIDTH;

					if (!atc.Contains(caretIndicatorElement))
						atc.Add(caretIndicatorElement);
				}

				// Every column advances by the same width, so the ticks stay evenly spaced from
				// the first one.
				currentTickMarksWidth += caretWidth;

				currentUnit++;
			}

			// Perform cleanup - remove unused text and tick mark elements
			#region Perform Cleanup

			foreach (TextBlock textBlockToRemove in this.TextBlockCache)
			{
				// Labels this pass did not take from the pool are left over from the previous pass
				// and are removed from the grid.
				if (atc.Contains(textBlockToRemove))
					atc.Remove(textBlockToRemove);
			}

			this.TextBlockCache.Clear();

			// Only TextBlocks enter this pool; the cast skips tick lines and the caret ellipse.
			foreach (UIElement element in atc)
			{
				TextBlock textBlock = element as TextBlock;

				if (textBlock != null)
					this.TextBlockCache.Add(textBlock);				
			}

			foreach (Line lineToRemove in this.TickMarkCache)
			{
				// Lines not reused this pass are removed, just as the leftover labels were.
				if (atc.Contains(lineToRemove))
					atc.Remove(lineToRemove);
			}

			this.TickMarkCache.Clear();

			// Rebuilding both pools from the grid lets the next pass reuse exactly the elements
			// now displayed.
			foreach (UIElement element in atc)
			{
				Line line = element as Line;

				if (line != null)
					this.TickMarkCache.Add(line);
			}

			#endregion //Perform Cleanup
		} 
		#endregion //UpdateRuler

		#endregion //Private

		#endregion //Methods

	}
}
