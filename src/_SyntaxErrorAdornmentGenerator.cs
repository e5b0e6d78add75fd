/*
 * Underlines diagnostics in the visible text with Squiggle adornments colored by severity, each
 * showing the diagnostic text as a tooltip. The generator debounces the view's layout changes with
 * a one-second idle timer. While changes keep coming it hides the current squiggles, and it skips
 * ticks while the document is being parsed. When the timer fires, ProcessLayoutChanged gathers
 * diagnostic tags over the visible range and makes one squiggle per diagnostic per visible line it
 * touches. It reuses adornments from the previous pass and removes the rest. With
 * ShouldDisplaySyntaxErrors off, the next layout change removes every squiggle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Infragistics.Documents.Parsing;
using Infragistics.Documents;
using Infragistics.Documents.Tagging;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Infragistics.Controls.Editors
{
    internal class SyntaxErrorAdornmentGeneratorProvider : AdornmentGeneratorProvider
    {
        internal SyntaxErrorAdornmentGeneratorProvider()
            : base()
        {
        }

        public override SyntaxEditorAdornmentGeneratorBase CreateAdornmentGenerator(DocumentViewBase documentView)
        {
            return new SyntaxErrorAdornmentGenerator(documentView);
        }
    }

    /// <summary>
    /// Class that provides the adorning layer used to adorn syntax errors with underlines representing the syntax errors.
    /// </summary>
    internal class SyntaxErrorAdornmentGenerator : SyntaxEditorAdornmentGeneratorBase
    {
        #region Private Members

        private EditorDocumentView _documentView;
        /// <summary>
        /// Adornments placed by the last ProcessLayoutChanged; the next pass reuses them from the
        /// front and removes the leftovers.
        /// </summary>
        private List<AdornmentInfo> _adornmentCache;
        private DispatcherTimer _layoutIdleTimer;
        private DocumentViewLayoutChangedEventArgs _lastLayoutChangedEventArgs;

        private bool _adornmentsInitialized;

        #endregion //Private Members

        /// <summary>
        /// Constructor for <see cref="SyntaxErrorAdornmentGenerator"/>.
        /// </summary>
        internal SyntaxErrorAdornmentGenerator(DocumentViewBase documentView)
            : base(documentView, AdornmentLayerInfo.SyntaxError)
        {
            _documentView = documentView as EditorDocumentView;
            // The view must be an EditorDocumentView: the as-cast result is used immediately to
            // hook LayoutChanged.
            _documentView.LayoutChanged += _documentView_LayoutChanged;

            this.InitializeAdornments();
        }

        #region Base class overrides

        protected internal override void OnRefreshAdornments()
        {
        }

        protected internal override void OnTextAreaInitialized()
        {
            base.OnTextAreaInitialized();

            InitializeAdornments( );
        }

        protected internal override void OnUnloaded()
        {
            _documentView.LayoutChanged -= _documentView_LayoutChanged;
            _documentView = null;
            this.LayoutIdleTimer.Stop();

            if ( _adornmentsInitialized )
            {
                RemoveAdornmentsAndClearAdornmentCache();
                _adornmentsInitialized = false;
            }
        }

        #endregion //Base class overrides

        #region Properties

        private List<AdornmentInfo> AdornmentCache
        {
            get
            {
                if ( _adornmentCache == null )
                {
                    _adornmentCache = new List<AdornmentInfo>(10);
                }
                return _adornmentCache;
            }
        }

        /// <summary>
        /// Created once with a 1000 ms interval and then kept; each redraw stops it and later
        /// layout changes start it again.
        /// </summary>
        private DispatcherTimer LayoutIdleTimer
        {
            get
            {
                if ( _layoutIdleTimer == null )
                {
                    _layoutIdleTimer = new DispatcherTimer();
                    _layoutIdleTimer.Interval = TimeSpan.FromMilliseconds( 1000 );
                    _layoutIdleTimer.Tick += OnLayoutIdleTimerTick;
                }
                return _layoutIdleTimer;
            }
        }
        #endregion //Properties
        private void RemoveAdornmentsAndClearAdornmentCache()
        {
            // Reads the field rather than AdornmentCache so a generator that never drew does not
            // allocate the list; each cached adornment leaves the layer before the list is
            // emptied.
            if ( _adornmentCache != null && _adornmentCache.Count > 0 )
            {
                foreach (AdornmentInfo adornment in this.AdornmentCache)
                {
                    AdornmentLayer.RemoveAdornment(adornment);
                }
                _adornmentCache.Clear();
            }
        }

        private void _documentView_LayoutChanged(object sender, DocumentViewLayoutChangedEventArgs e)
        {
            if ( !_adornmentsInitialized )
            {
                return;
            }

            // With syntax errors turned off, any pending redraw is cancelled and all squiggles are
            // removed at once.
            if (!this.SyntaxEditor.ShouldDisplaySyntaxErrors)
            {
                if (LayoutIdleTimer.IsEnabled)
                {
                    LayoutIdleTimer.Stop();
                }
                RemoveAdornmentsAndClearAdornmentCache();
                return;
            }

            // Each change while the timer runs restarts the full second, so the redraw waits for
            // one quiet second and then uses the latest args.
            if (this.LayoutIdleTimer.IsEnabled)
            {
                this.LayoutIdleTimer.Stop();
                this.LayoutIdleTimer.Start();
                _lastLayoutChangedEventArgs = e;
            }
            else
            {
                _lastLayoutChangedEventArgs = e;
                this.LayoutIdleTimer.Start();

                // On the first change of a burst, visible squiggles are hidden, with collapsed
                // ones left collapsed, so none sits at a stale position until the redraw.
                foreach (AdornmentInfo adornment in this.AdornmentCache)
                {
                    if (adornment.Element.Visibility != Visibility.Collapsed)
                    {
                        adornment.Element.Visibility = Visibility.Hidden;
                    }
                }
            }
        }

        private TextSpan GetNormalizedTextSpan(TextSpan textspan)
        {
            if (textspan.Length > 0 )
            {
                return textspan;
            }

            /*
             * END OF FILE symbol will always have a zero data size/length
             * resulting in a invalid bounds point so if its occures we return a 
             * default size convering the length of the character
             */

            return new TextSpan(textspan.Offset, 1);
        }

        private UIElement GetSquiggle(double length, double height = 5, double size = 2, Brush brush = null)
        {
            return new Squiggle(length,height,size,brush);
        }

        private void InitializeAdornments()
        {
            // Only records that the layer exists; squiggle adornments are added lazily by
            // ProcessLayoutChanged.
            if ( null == this.AdornmentLayer || _adornmentsInitialized )
            {
                return;
            }

            _adornmentsInitialized = true;
        }

        private void OnLayoutIdleTimerTick(object sender, EventArgs e)
        {
            // During a parse the tick returns without stopping the timer, so the DispatcherTimer
            // fires again a second later and retries until parsing ends.
            if (this.DocumentView.Document.ParseInProgress)
            {
                return;
            }

            this.LayoutIdleTimer.Stop();

            if ( !_adornmentsInitialized )
            {
                return;
            }

            if (this.DocumentView != null && this.DocumentView.Document != null)
            {
                ProcessLayoutChanged(_lastLayoutChangedEventArgs);
            }
        }

        private void ProcessLayoutChanged(DocumentViewLayoutChangedEventArgs e)
        {
            DocumentViewBase view = this.DocumentView;
            TextDocument doc = view.Document;
            var diagnosticTagsAggregator = doc.CreateTagAggregator<IDiagnosticTag>();
            DocumentViewLineCollection visibleLines = view.VisibleLines;

            if (visibleLines.Count < 1) { return; }
            var firstLineInfo = visibleLines[0].SnapshotLineInfo;
            var lastLineInfo = visibleLines[visibleLines.Count-1].SnapshotLineInfo;
            // The query span starts at the first visible line's document offset and runs for
            // visibleLines.TotalLength, so tags in off-screen text are not collected.
            SnapshotSpan span = new SnapshotSpan(doc.CurrentSnapshot, new TextSpan(firstLineInfo.OverallOffset, visibleLines.TotalLength));

            NormalizedSnapshotSpanCollection snapshotSpans = new NormalizedSnapshotSpanCollection(new List<SnapshotSpan>(1) { span });

            List<ITagSpan<IDiagnosticTag>> tagSpans = new List<ITagSpan<IDiagnosticTag>>(100);
            foreach (ITagSpan<IDiagnosticTag> tagSpan in diagnosticTagsAggregator.GetTags(snapshotSpans))// Find diagnosticTags with a TextSpan inside each line
            {
                tagSpans.Add(tagSpan);
            }

            List<AdornmentInfo> usedAdornments = new List<AdornmentInfo>(10);
            int docLength =doc.CurrentSnapshot.Length;
            foreach (DocumentViewLine viewLine in visibleLines)
            {
                // Each visible line scans the tag list from its start, so a diagnostic spanning
                // several lines gets a separate squiggle on each line it intersects.
                int diagIndex = 0;
                SnapshotSpan vlSpan = new SnapshotSpan(viewLine.SnapshotLineInfo.Snapshot, viewLine.SnapshotLineInfo.OverallOffset, viewLine.SnapshotLineInfo.Length);
                double height = viewLine.DefaultAppearance.GetStringSize("W").Height;

                while (diagIndex < tagSpans.Count)
                {
                    ITagSpan<IDiagnosticTag> tagSpan = tagSpans[diagIndex];

                    SnapshotSpan snapshotSpan = tagSpan.Span.TranslateTo(vlSpan.Snapshot, SpanTrackingMode.EdgeExclusive);

                    // Scanning for this line ends at the first tag starting beyond the line end. A
                    // tag starting exactly at the line end is still examined, but only when that
                    // position is the end of the document.
                    if (snapshotSpan.Start > vlSpan.End || (snapshotSpan.Start == vlSpan.End 
                        && docLength != snapshotSpan.Start))
                        break;

                    // Get the diagnostics Span relative to the Line, and the intersection between the diag span and the line
                    if (snapshotSpan.End >= vlSpan.Start)
                    {
                        TextSpan normTS = GetNormalizedTextSpan(snapshotSpan.TextSpan);

                        TextSpan intersection = viewLine.GetIntersectionWithTextSpan(normTS);
                        if (intersection != TextSpan.Empty)
                        {
                            double length = viewLine.GetPixelLengthOfTextSpan(intersection);

                            ClassificationType classification = ClassificationType.Default;
                                
                            // Error and Information map to their own classifications; every other
                            // severity is drawn in the warning color.
                            switch(tagSpan.Tag.Diagnostic.Severity)
                            {
                                case (DiagnosticSeverity.Error):
                                {
                                    classification = ClassificationType.DiagnosticError;
                                    break;
                                }
                                case (DiagnosticSeverity.Information):
                                {
                                    classification = ClassificationType.DiagnosticInformation;
                                    break;
                                }
                                default:
                                {
                                    classification = ClassificationType.DiagnosticWarning;
                                    break;
                                }
                            }

                            AdornmentInfo adornmentInfo;
                            // The oldest cached adornment is reused with its squiggle rebuilt for
                            // the new width and brush; otherwise a new squiggle adornment is added
                            // at (0,0) and moved below. Both use height 5 and step 2.5.
                            if (this.AdornmentCache.Count > 0)
                            {
                                adornmentInfo = this.AdornmentCache[0];
                                this.AdornmentCache.RemoveAt(0);

                                usedAdornments.Add(adornmentInfo);

                                (adornmentInfo.Element as Squiggle).UpdateSquiggle(length, 5, 2.5, SyntaxEditor.ClassificationAppearanceMapResolved.GetAppearance(classification).Foreground);
                            }
                            else
                            {
                                adornmentInfo = AdornmentLayer.AddAdornment(GetSquiggle(length, 5, 2.5, SyntaxEditor.ClassificationAppearanceMapResolved.GetAppearance(classification).Foreground), new Point(0, 0), null);
                                usedAdornments.Add(adornmentInfo);
                            }

                            // The left edge is the x of the intersection's first character, taken
                            // as an index within the line, and the top sits 2 pixels above the
                            // line bottom. Example: a line starting at offset 500 with an
                            // intersection starting at 507 uses character index 7.
                            adornmentInfo.PixelLocation = new Point(viewLine.PointFromCharacterIndex(intersection.Start - (int)vlSpan.Start).X, viewLine.Bounds.Bottom - 2);

                            if (adornmentInfo.Element.Visibility != Visibility.Visible)
                            {
                                adornmentInfo.Element.Visibility = Visibility.Visible;
                            }

                            // Set the element's tooltip after setting its visbility to Visible so the LayoutTransform will have been applied and positioning calcs will work correctly
                            System.Windows.Controls.ToolTipService.SetToolTip(adornmentInfo.Element, tagSpan.Tag.Diagnostic.ToString());

                            diagIndex++;
                        }
                        else
                        {
                            diagIndex++;
                        }
                    }
                    else
                    {
                        diagIndex++;
                    }
                }

            }

            // Adornments still in the cache were not reused this pass and are removed from the
            // layer; those placed this pass become the cache for the next one.
            RemoveAdornmentsAndClearAdornmentCache();

            _adornmentCache = usedAdornments;
        }
    }
}
