/*
 * Paints the text selection as a filled Path made of one rectangle per visible selected line, on a
 * Canvas in the selection adornment layer. Layout changes recolor the path and rebuild its
 * geometry, while activation changes only recolor it. A SelectionEnd change hides the path for an
 * empty selection, or rebuilds and shows it otherwise. The fill switches between the editor's
 * active and inactive selection brushes by view activation and focus. The provider builds a
 * generator for a given view.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Shapes;
using Infragistics.Controls.Primitives;
using Infragistics.Documents;
using Infragistics.Documents.Parsing;

namespace Infragistics.Controls.Editors
{
    /// <summary>
    /// Class that provides the adorning layer used to adorn a selection with its own appearance to support color themes
    /// that alter the editor foreground brush.
    /// </summary>
    internal class SelectionAdornmentGenerator : SyntaxEditorAdornmentGeneratorBase
    {
        #region Private Members

        private Canvas _selectionPathCanvas;
        private Path _selectionPath;
        private AdornmentInfo _selectionAdornmentInfo;

        private EditorDocumentView _documentView;
        private ViewSelectionManager _selectionManager;

        private bool _adornmentsInitialized;

        /// <summary>
        /// Width added to an otherwise zero-width segment on an empty or line-break-only line, so
        /// such lines still show as selected.
        /// </summary>
        private const double MIN_LINE_SELECTION_WIDTH = 6d;
        #endregion //Private Members

        internal SelectionAdornmentGenerator(EditorDocumentView documentView)
            : base(documentView, AdornmentLayerInfo.Selection)
        {
            // The view and its selection manager are checked with ValidateNotNull before any event
            // is hooked, since every handler dereferences them.
            CoreUtilities.ValidateNotNull( documentView, "documentView" );
            CoreUtilities.ValidateNotNull( documentView.SelectionManager, "documentView.SelectionManager" );
            _documentView = documentView;
            _selectionManager = documentView.SelectionManager;
            documentView.LayoutChanged += _documentView_LayoutChanged;
            _documentView.Activated += _documentView_ActivationChanged;
            _documentView.Deactivated += _documentView_ActivationChanged;
            _selectionManager.PropertyChanged += _selectionManager_PropertyChanged;

            InitializeAdornments();
        }

        #region Base class overrides

        protected internal override void OnRefreshAdornments()
        {
            // A refresh rebuilds the geometry only for a non-empty selection; for an empty one the
            // path keeps its current visibility and data.
            if ( _selectionManager.SelectionStart != _selectionManager.SelectionEnd)
            {
                UpdateSelectionPathGeometry();
            }
        }

        protected internal override void OnTextAreaInitialized()
        {
            base.OnTextAreaInitialized();
            this.InitializeAdornments();
        }

        protected internal override void OnUnloaded()
        {
            // Every handler hooked in the constructor is unhooked here, including the selection
            // manager's, which is held in its own field.
            _documentView.LayoutChanged -= _documentView_LayoutChanged;
            _documentView.Activated -= _documentView_ActivationChanged;
            _documentView.Deactivated -= _documentView_ActivationChanged;
            _documentView = null;
            _selectionManager.PropertyChanged -= _selectionManager_PropertyChanged;

            if (_adornmentsInitialized)
            {
                AdornmentLayer.RemoveAdornment( _selectionAdornmentInfo );
                _selectionAdornmentInfo = null;
                _selectionPathCanvas = null;
                _adornmentsInitialized = false;
            }
        }

        #endregion //Base class overrides

        void _documentView_ActivationChanged( object sender, EventArgs e )
        {
            if (!_adornmentsInitialized)
            {
                return;
            }

            UpdateSelectionPathColors();
        }

        void _documentView_LayoutChanged( object sender, DocumentViewLayoutChangedEventArgs e )
        {
            if (!_adornmentsInitialized)
            {
                return;
            }

            // Layout changes move lines, so both the fill and the rectangles are recomputed;
            // visibility is left to the selection change handler.
            UpdateSelectionPathColors();
            UpdateSelectionPathGeometry();
        }

        private void InitializeAdornments()
        {
            // AdornmentLayer can be null before the text area exists, so this also runs from
            // OnTextAreaInitialized, and the flag stops a second canvas.
            if ( null == this.AdornmentLayer || _adornmentsInitialized )
            {
                return;
            }

            _selectionPathCanvas = new Canvas();
            _selectionPath = new Path();
            _selectionPathCanvas.Children.Add( _selectionPath );
            _selectionAdornmentInfo = AdornmentLayer.AddAdornment( _selectionPathCanvas, new Point(0, 0), null );
            _adornmentsInitialized = true;
        }

        void _selectionManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!_adornmentsInitialized)
            {
                return;
            }

            // Only SelectionEnd changes are handled; an empty selection just hides the path and
            // leaves its old geometry until the next rebuild.
            switch (e.PropertyName)
            {
                case "SelectionEnd": 
                {
                    if (_selectionManager.SelectionStart == _selectionManager.SelectionEnd)
                    {
                        _selectionPath.Visibility = Visibility.Hidden;
                        return;
                    }

                    UpdateSelectionPathColors();
                    UpdateSelectionPathGeometry();
                    _selectionPath.Visibility = Visibility.Visible;
                    break;
                }
            }
        }
        /// <summary>
        /// Caches all the rect geometry objects representing all the lines in the
        /// current selection.
        /// </summary>
        private void UpdateSelectionPathGeometry()
        {
            EditorDocumentView doc = _documentView;
            DocumentViewLineCollection vlines = doc.VisibleLines;
            // With no visible lines the previous geometry is left unchanged.
            if (vlines.Count < 1)
            {
                return;
            }

            ViewSelectionManager sm = _selectionManager;
            TextLocation selectionStart = sm.SelectionStartNormalized.GetTextLocation();
            TextLocation selectionEnd = sm.SelectionEndNormalized.GetTextLocation();

            // A selection wholly above the first visible line or below the last one clears the
            // geometry instead of drawing off-screen rectangles.
            if ( selectionEnd.Line < vlines[0].SnapshotLineInfo.LineIndex ||
                 selectionStart.Line > vlines[vlines.Count - 1].SnapshotLineInfo.LineIndex )
            {
                this._selectionPath.Data = null;
                return;
            }

            int startLineIndex = Math.Max( selectionStart.Line, vlines[0].SnapshotLineInfo.LineIndex );
            int selectionStartChar = (startLineIndex == selectionStart.Line) ? selectionStart.Character : 0;

            int endLineIndex = Math.Min( selectionEnd.Line, vlines[vlines.Count - 1].SnapshotLineInfo.LineIndex );
            int selectionEndChar = (endLineIndex == selectionEnd.Line) ? selectionEnd.Character : Int32.MaxValue;

            GeometryGroup selectionPathGeometry = new GeometryGroup( );
            for ( int i = startLineIndex; i <= endLineIndex; i++ )
            {
                DocumentViewLine viewLine = doc.ViewLineFromLineIndex( i );

                // A line index in range may still have no view line; such lines are skipped.
                if ( viewLine == null )
                {
                    continue;
                }

                Point selectionStartPoint;
                // Only the first and last drawn lines use selection characters; the lines between
                // run from the first character's point to the line end point.
                if ( i == startLineIndex )
                {
                    selectionStartPoint = viewLine.PointFromCharacterIndex( selectionStartChar );
                }
                else
                {
                    selectionStartPoint = viewLine.LineFirstCharacterPoint;
                }

                Point selectionEndPoint;
                if ( i == endLineIndex )
                {
                    selectionEndPoint = viewLine.PointFromCharacterIndex( selectionEndChar );
                }
                else
                {
                    selectionEndPoint = viewLine.LineEndPoint;
                }


                SnapshotLineInfo lineInfo = viewLine.SnapshotLineInfo;

                // A line holding a single token whose selected segment has zero width gets
                // MIN_LINE_SELECTION_WIDTH extra, when that token is the end of the stream or
                // contains line-break characters. Example: an empty line at y 40 with height 20
                // yields the rectangle (0,40)-(6,60) instead of a zero-width one.
                if (lineInfo.TokenCount == 1 && selectionStartPoint == selectionEndPoint && sm.SelectionStart != sm.SelectionEnd)
                {
                	Token lineToken = lineInfo.GetTokenAtIndex(0, true);
                	if (lineToken.IsEndOfStream || lineToken.LexerToken.NewLineCharCount != 0)
                	{
                        // Add a width to the current end point when partially of full new lines are selected to
                        // make it easier for users to see what is selected while other lines in the selection already
                        // have a width to their end point
                        selectionEndPoint = new Point(selectionEndPoint.X + MIN_LINE_SELECTION_WIDTH, selectionEndPoint.Y);
                    }
                }

                Double cachedHorizontalLineOffset = doc.HorizontalLineOffset;

                RectangleGeometry rect = new RectangleGeometry();
                // Each rectangle runs from the start point to the end point's x, and down one line
                // height from the end point's y.
                rect.Rect = new Rect(new Point(selectionStartPoint.X , selectionStartPoint.Y)
                    , new Point(selectionEndPoint.X , selectionEndPoint.Y + viewLine.Bounds.Height));

                selectionPathGeometry.Children.Add( rect );
            }

            // Assigning a new GeometryGroup replaces all rectangles at once.
            _selectionPath.Data = selectionPathGeometry;
        }

        /// <summary>
        /// Update the color of the selection path brush depending on the active state of 
        /// the document view and whether it has focus.
        /// </summary>
        private void UpdateSelectionPathColors()
        {
            EditorDocumentView doc = _documentView;
            // The active brush needs both an active view and resolved focus on its presenter;
            // otherwise the inactive brush is used.
            if (doc.IsActive && doc.Presenter.HasFocusResolved)
            {
                _selectionPath.Fill = SyntaxEditor.SelectionHighlightActiveBrush;
            }
            else
            {
                _selectionPath.Fill = SyntaxEditor.SelectionHighlightInactiveBrush;
            }
        }
    }

    /// <summary>
    /// Class that provides agenerator of <see cref="SelectionAdornmentGenerator"/>.
    /// </summary>
    internal class SelectionAdornmentGeneratorProvider : AdornmentGeneratorProvider
    {
        internal SelectionAdornmentGeneratorProvider()
            : base()
        {
        }

        public override SyntaxEditorAdornmentGeneratorBase CreateAdornmentGenerator(DocumentViewBase documentView)
        {
            // The view is cast with as, so a view that is not an EditorDocumentView reaches the
            // constructor's ValidateNotNull check as null.
            return new SelectionAdornmentGenerator(documentView as EditorDocumentView);
        }
    }
}
