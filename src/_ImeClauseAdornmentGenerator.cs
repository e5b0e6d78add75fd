/*
 * Draws the underlines that mark the clauses of an in-progress IME composition beneath the text
 * being composed. The provider creates an ImeClauseAdornmentGenerator for a document view, and the
 * generator puts a single Canvas on its own adornment layer. The generator redraws on layout
 * changes of the view: at once for small changes, and after an idle timer for large ones or
 * refresh requests. Each redraw reads the composition clauses from the editor's IME state and
 * places a Line or Squiggle per clause on the line holding the first clause. It recycles the
 * previous redraw's elements through two caches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Threading;
using Infragistics.Documents.Tagging;
using Infragistics.Windows.Ime;
using Infragistics.Documents;
using Infragistics.Documents.Parsing;
using Infragistics.Controls.Editors.Primitives;

namespace Infragistics.Controls.Editors
{
    internal class ImeClauseAdornmentGeneratorProvider : AdornmentGeneratorProvider
    {
        public ImeClauseAdornmentGeneratorProvider( )
            : base( )
        {
        }

        public override SyntaxEditorAdornmentGeneratorBase CreateAdornmentGenerator( DocumentViewBase documentView )
        {
            return new ImeClauseAdornmentGenerator( documentView );
        }
    }

    internal class ImeClauseAdornmentGenerator : SyntaxEditorAdornmentGeneratorBase
    {
        #region Private Members

        private DocumentViewBase _documentView;
        private AdornmentInfo _adornmentInfo;
        private Canvas _adornmentCanvas;

        /// <summary>
        /// Both caches list the Line and Squiggle elements left on the canvas by the last redraw;
        /// the next redraw takes elements from their fronts and removes whatever it did not take.
        /// </summary>
        private List<Line> _lineElementCache;
        private List<Squiggle> _squiggleElementCache;

        private DispatcherTimer _layoutIdleTimer;
        private DocumentViewLayoutChangedEventArgs _lastLayoutChangedEventArgs;

        private bool _adornmentsInitialized;

        #endregion //Private Members

        #region Constructor

        /// <summary>
        /// InitializeAdornments returns early here while AdornmentLayer is still null, and
        /// OnTextAreaInitialized tries again.
        /// </summary>
        public ImeClauseAdornmentGenerator( DocumentViewBase documentView )
            : base( documentView, new AdornmentLayerInfo( "ImeClauseLayer", new string[] { "Caret" }, new string[] { "TextForeground" } ) )
        {
            _documentView = documentView;
            _documentView.LayoutChanged += documentView_LayoutChanged;

            InitializeAdornments();
        }

        #endregion //Constructor

        #region Base class overrides

        protected internal override void OnRefreshAdornments( )
        {
            // Passing null arguments routes the refresh through the idle-timer branch of
            // documentView_LayoutChanged rather than redrawing immediately.
            this.documentView_LayoutChanged( null, null );
        }

        protected internal override void OnTextAreaInitialized( )
        {
            base.OnTextAreaInitialized( );

            InitializeAdornments( );
        }

        protected internal override void OnUnloaded()
        {
            // Stopping the timer keeps a queued redraw from running after the view field is
            // cleared; the adornment is removed only if it was ever added.
            this.LayoutIdleTimer.Stop();

            _documentView.LayoutChanged -= documentView_LayoutChanged;
            _documentView = null;

            if ( _adornmentsInitialized )
            {
                AdornmentLayer.RemoveAdornment( _adornmentInfo );
                _adornmentsInitialized = false;
            }
        }

        #endregion //Base class overrides

        /// <summary>
        /// Created lazily with a 600 ms interval. OnLayoutIdleTimerTick discards the instance, so
        /// each new burst of large changes starts again at 600 ms, even though a restart within a
        /// burst cuts the interval to 100 ms.
        /// </summary>
        private DispatcherTimer LayoutIdleTimer
        {
            get
            {
                if ( _layoutIdleTimer == null )
                {
                    _layoutIdleTimer = new DispatcherTimer();
                    _layoutIdleTimer.Interval = TimeSpan.FromMilliseconds( 600 );
                    _layoutIdleTimer.Tick += OnLayoutIdleTimerTick;
                }
                return _layoutIdleTimer;
            }
        }

        private List<Line> LineElementCache
        {
            get
            {
                if (_lineElementCache == null)
                {
                    _lineElementCache = new List<Line>(30);
                }
                return _lineElementCache;
            }
        }
        private List<Squiggle> SquiggleElementCache
        {
            get
            {
                if (_squiggleElementCache == null)
                {
                    _squiggleElementCache = new List<Squiggle>(30);
                }
                return _squiggleElementCache;
            }
        }

        private void InitializeAdornments( )
        {
            // The flag keeps the canvas from being added twice when both the constructor and
            // OnTextAreaInitialized get here with a layer available.
            if ( _adornmentsInitialized || AdornmentLayer == null )
            {
                return;
            }

            _adornmentCanvas = new Canvas();
            Primitives.EditorDocumentViewTextArea textArea = _documentView.Presenter.TextArea;
            // The canvas takes the text area's current actual size, or 0 by 0 when there is no
            // text area yet.
            _adornmentCanvas.Width = textArea == null ? 0 : textArea.ActualWidth;
            _adornmentCanvas.Height = textArea == null ? 0 : textArea.ActualHeight;
            _adornmentInfo = AdornmentLayer.AddAdornment( _adornmentCanvas, new System.Windows.Point(0, 0), null );
            _adornmentsInitialized = true;
        }

        private void documentView_LayoutChanged( object sender, DocumentViewLayoutChangedEventArgs e )
        {
            if ( !_adornmentsInitialized )
            {
                return;
            }

            // Small edits with fewer than 5 deleted lines redraw at once. A null argument, as from
            // OnRefreshAdornments, or a larger deletion is deferred to the idle timer, so a burst
            // of big changes costs one redraw.
            if ( e != null && e.DeletedLines.Count() < 5 )
            {
                ProcessLayoutChanged(e);
            }
            else
            {
                // A pending tick is pushed back and its interval cut to 100 ms, and only the
                // latest event args are kept for the deferred redraw.
                if ( this.LayoutIdleTimer.IsEnabled )
                {
                    this.LayoutIdleTimer.Stop();
                    this.LayoutIdleTimer.Interval = TimeSpan.FromMilliseconds( 100 );
                    this.LayoutIdleTimer.Start();
                    _lastLayoutChangedEventArgs = e;
                }
                else
                {
                    _lastLayoutChangedEventArgs = e;
                    this.LayoutIdleTimer.Start();

                    // On the first deferred change, shown underlines become Hidden until the tick
                    // redraws them at their new positions; elements already Collapsed stay
                    // Collapsed.
                    foreach (UIElement element in _adornmentCanvas.Children)
                    {
                        if (element.Visibility != Visibility.Collapsed)
                        {
                            element.Visibility = Visibility.Hidden;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a character's box from its top-left point to one pixel left of the next
        /// character's start, down to the line bottom, with +1 so both edges count. Example: a
        /// character at (10,0) followed by one at x 18 on a line with bottom 15 gives X 10, width
        /// 17-10+1 = 8, height 15-0+1 = 16. The line's last character uses the line bounds' right
        /// edge instead.
        /// </summary>
        private Rect GetCharBounds( int charIndex, DocumentViewLine viewLine, SnapshotLineInfo snapshotLineInfo)
        {
            Rect result = new Rect();
            Point topLeft = viewLine.PointFromCharacterIndex(charIndex);
            result.X = topLeft.X;
            result.Y = topLeft.Y;

            Point bottomRight;
            if (charIndex == (snapshotLineInfo.Length - 1))
            {
                // If the character is the last character of the line, just use the right/bottom of the line's bounds
                // for the bottomright point
                bottomRight = new Point(viewLine.Bounds.Right, viewLine.Bounds.Bottom);
            }
            else
            {
                // If the character is not the last character of the line, just get the left position of the next
                // character for the right point, subtract 1 for the last device pixel to avoid overlapping with the
                // next character's bottom line - subtract / add 1 for "half" a device pixel's adjustment will also
                // be necessary to avoid overlapping into the next device pixel
                bottomRight = viewLine.PointFromCharacterIndex(charIndex + 1);
                bottomRight.X--;
                bottomRight.Y = viewLine.Bounds.Bottom;
            }
            result.Width = (bottomRight.X - topLeft.X + 1);
            result.Height = (bottomRight.Y - topLeft.Y + 1);

            return result;
        }

        private UIElement GetClauseAdornmentElement( double xOffset, double yOffset, double length, ImeClauseAdornmentStyle clauseAdornmentStyle, Brush stroke )
        {
            // Solid, thick and dotted styles become a Line, the wavy style a Squiggle; any other
            // style yields null.
            switch (clauseAdornmentStyle)
            {
                case ImeClauseAdornmentStyle.SolidLine:
                case ImeClauseAdornmentStyle.SolidThickLine:
                case ImeClauseAdornmentStyle.DottedLine:
                {
                    return GetClauseLineElement(xOffset, yOffset, length, clauseAdornmentStyle, stroke);
                }
                case ImeClauseAdornmentStyle.WavyLine:
                {
                    return GetClauseSquiggleElement(xOffset, yOffset, length, stroke);
                }
            }

            return null;
        }

        private UIElement GetClauseLineElement( double xOffset, double yOffset, double length, ImeClauseAdornmentStyle clauseAdornmentStyle, Brush stroke )
        {
            Line line = null;
            // The oldest cached Line is reused; it is still a canvas child, so
            // ProcessLayoutChanged does not add it again.
            if (LineElementCache.Count > 0)
            {
                line = LineElementCache[0];
                LineElementCache.RemoveAt(0);
            }
            else
            {
                line = new Line();
            }

            line.X1 = xOffset;
            line.X2 = xOffset + length;
            line.Y1 = yOffset;
            line.Y2 = yOffset;
            line.Stroke = stroke;
            // Thickness and dash array are reset before the style switch because a recycled Line
            // may still carry the previous clause's style.
            line.StrokeThickness = 1;
            line.StrokeDashArray = null;

            switch (clauseAdornmentStyle)
            {
                case ImeClauseAdornmentStyle.DottedLine:
                    {
                        // WPF measures dash and gap lengths in multiples of the stroke thickness,
                        // so at thickness 1 this gives 2-pixel dashes and gaps.
                        line.StrokeDashArray = new DoubleCollection(new Double[] { 2, 2 });
                        break;
                    }
                case ImeClauseAdornmentStyle.SolidThickLine:
                    {
                        line.StrokeThickness = 2;
                        break;
                    }
                case ImeClauseAdornmentStyle.SolidLine:
                    {
                        break;
                    } 
            }

            return line;
        }

        private UIElement GetClauseSquiggleElement( double xOffset, double yOffset, double length, Brush stroke )
        {
            Squiggle squiggle = null;
            if (SquiggleElementCache.Count > 0)
            {
                squiggle = SquiggleElementCache[0];
                SquiggleElementCache.RemoveAt(0);
                // A recycled Squiggle is rebuilt for the new length and stroke, with height 5 and
                // step 2 as for a new one. Squiggles are placed through Canvas.Left/Top, while
                // Line elements carry absolute X1/Y1 coordinates.
                squiggle.UpdateSquiggle(length, 5, 2, stroke);
            }
            else
            {
                squiggle = new Squiggle(length, 5, 2, stroke);
            }
            Canvas.SetLeft(squiggle, xOffset);
            Canvas.SetTop(squiggle, yOffset);
            
            return squiggle;
        }

        private void OnLayoutIdleTimerTick( object sender, EventArgs e )
        {
            // Dropping the timer makes the next deferred change create a fresh one at 600 ms; the
            // redraw uses the args stored by the latest deferred change.
            this.LayoutIdleTimer.Stop( );
            _layoutIdleTimer = null;

            if ( this.DocumentView != null && this.DocumentView.Document != null )
            {
                ProcessLayoutChanged( _lastLayoutChangedEventArgs );
            }
        }

        private void ProcessLayoutChanged( DocumentViewLayoutChangedEventArgs e )
        {
            EditorDocumentView documentView = _documentView as EditorDocumentView;
            if (documentView == null)
            {
                return;
            }

            // A null clause array means no composition is active, so every underline is removed
            // and both caches are emptied.
            ImeClauseInfo[] imeClauses = documentView.ImeEditorHelperState.CurrentCompositionClauses;

            if (imeClauses == null)
            {
                this.RemoveAdornmentsAndClearCache();
                return;
            }

            XamSyntaxEditor editor = documentView.SyntaxEditor;
            DocumentViewLineCollection visibleLines = documentView.VisibleLines;
            Brush brush =
                editor.ClassificationAppearanceMapResolved.GetAppearance(ClassificationType.Identifier).Foreground;

            UIElementCollection adornmentCanvasChildren = _adornmentCanvas.Children;

            //** Find the line on which the cursor is positioned
            foreach ( DocumentViewLine viewLine in visibleLines )
            {
                // Only the first visible line containing the first clause is decorated, and
                // clauses on other lines are skipped. If no visible line contains the first
                // clause, nothing is drawn and the cleanup below removes every old element.
                if ( viewLine.ContainsOffset( imeClauses[0].Offset ) )
                {
                    //** Get Snapshot line to know the text length in the view line
                    SnapshotLineInfo snapshotLineInfo = viewLine.SnapshotLineInfo;
                    // Underlines sit at 80% of the line's height from its top: a line with bottom
                    // 40 and height 20 gives y = 36.
                    double adornmentYOffset = viewLine.Bounds.Bottom - 0.20 * viewLine.Bounds.Height;

                    foreach (ImeClauseInfo imeClause in imeClauses)
                    {
                        if (viewLine.ContainsOffset(imeClause.Offset))
                        {
                            // The clause's document offset becomes a character index within the
                            // line. For a line starting at offset 100, a clause at offset 104 with
                            // length 3 spans indexes 4 to 7, and its pixel length is the x
                            // distance between them.
                            int clauseStartCharOffset = imeClause.Offset - snapshotLineInfo.OverallOffset;
                            int clauseEndCharOffSet = clauseStartCharOffset + imeClause.Length;
                            double xOffset = viewLine.GetXOffsetFromCharacterIndex(clauseStartCharOffset);
                            double adornmentLength = viewLine.GetXOffsetFromCharacterIndex(clauseEndCharOffSet) - xOffset;

                            UIElement element = GetClauseAdornmentElement(xOffset, adornmentYOffset, adornmentLength, imeClause.AdornmentStyle, brush);
                            // A recycled element is already on the canvas, so only new ones are
                            // added; recycled ones may have been hidden by the deferred path and
                            // are shown again.
                            if (adornmentCanvasChildren.Contains(element) == false )
                            {
                                adornmentCanvasChildren.Add(element);
                            }
                            if (element != null && element.Visibility != Visibility.Visible)
                            {
                                element.Visibility = Visibility.Visible;
                            }

                        }
                    }

                    break;
                }
            }

            // Elements still in the caches were not taken this pass, so they come off the canvas.
            foreach (UIElement element in LineElementCache)
            {
                if (adornmentCanvasChildren.Contains(element))
                {
                    adornmentCanvasChildren.Remove(element);
                }
            }
            foreach (UIElement element in SquiggleElementCache)
            {
                if (adornmentCanvasChildren.Contains(element))
                {
                    adornmentCanvasChildren.Remove(element);
                }
            }

            // The caches are refilled with every Line and Squiggle now on the canvas, which is the
            // set the next redraw draws from and cleans up.
            LineElementCache.Clear();
            SquiggleElementCache.Clear();
            foreach (UIElement element in adornmentCanvasChildren)
            {
                if (element is Line)
                {
                    LineElementCache.Add((element as Line));
                }
                else if (element is Squiggle)
                {
                    SquiggleElementCache.Add((element as Squiggle));
                }
            }
        }

        private void RemoveAdornmentsAndClearCache()
        {
            if (_adornmentCanvas.Children.Count > 0)
            {
                _adornmentCanvas.Children.Clear();
            }
            LineElementCache.Clear();
            SquiggleElementCache.Clear();
        }
    }
}
