using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Infragistics.Controls.Editors.Primitives;
using Infragistics.Documents;
using System.Windows.Threading;

namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// Draws a dot for each space and an arrow for each tab on visible lines onto one canvas
	/// adornment. Path elements are reused between passes through ElementCache.
	/// </summary>
	internal class WhitespaceAdornmentGenerator : SyntaxEditorAdornmentGeneratorBase
	{
		#region Member Variables

		DocumentViewBase _documentView;
		AdornmentInfo _adornmentInfo;
		Canvas _adornmentCanvas;
		List< UIElement > _elementCache;
		DispatcherTimer _layoutIdleTimer;
		DocumentViewLayoutChangedEventArgs _lastLayoutChangedEventArgs;
		bool _adornmentsInitialized;

		#endregion // Member Variables

		#region Constructor

		public WhitespaceAdornmentGenerator( DocumentViewBase documentView )
			: base( documentView, new AdornmentLayerInfo( "WhitespaceLayer", new string[] { "Caret", }, new string[] { "TextForeground" } ) )
		{
			_documentView = documentView;
			_documentView.LayoutChanged += new EventHandler<DocumentViewLayoutChangedEventArgs>( this.documentView_LayoutChanged );
			// Does nothing while no AdornmentLayer exists; OnTextAreaInitialized tries again.
			InitializeAdornments();
		}

		#endregion // Constructor

		#region Base Class Overrides

		#region OnRefreshAdornments

		protected internal override void OnRefreshAdornments()
		{
			// Null args skip the immediate path in documentView_LayoutChanged, so a refresh is
			// always deferred through the idle timer.
			this.documentView_LayoutChanged( null, null );
		}

		#endregion // OnRefreshAdornments



		#region OnTextAreaInitialized

		/// <summary>
		///     Invoked by the DocumentView when the TextArea gets initialized.
		/// </summary>
		protected internal override void OnTextAreaInitialized()
		{
			base.OnTextAreaInitialized();

			this.InitializeAdornments();
		}

		#endregion //OnTextAreaInitialized	

		#region OnUnloaded

		protected internal override void OnUnloaded()
		{
			// A new delegate with the same target and method unsubscribes the handler added in the
			// constructor.
			_documentView.LayoutChanged -= new EventHandler<DocumentViewLayoutChangedEventArgs>( this.documentView_LayoutChanged );
			_documentView = null;

			if ( _adornmentsInitialized )
			{
				this.AdornmentLayer.RemoveAdornment( _adornmentInfo );
				_adornmentsInitialized = false;
			}
		}

		#endregion // OnUnloaded

		#endregion // Base Class Overrides

		#region Properties

		#region ElementCache

		/// <summary>
		/// Returns the collection of whitespace char markers.
		/// </summary>
		List< UIElement > ElementCache
		{
			get
			{
				if ( null == _elementCache )
				{
					_elementCache = new List< UIElement >( 30 );
				}

				return _elementCache;
			}
		}

		#endregion // ElementCache	

		#region LayoutIdleTimer

		/// <summary>
		/// Returns the DispatcherTimer used to track when a layout changed gestures is interrupted.
		/// </summary>
		DispatcherTimer LayoutIdleTimer
		{
			get
			{
				if ( null == _layoutIdleTimer )
				{
					_layoutIdleTimer = new DispatcherTimer( );

					// Used for the first change of a burst. Later changes within the burst restart
					// the timer at 100 ms, and the timer is discarded after each tick, so every
					// new burst starts at 600 ms again.
					_layoutIdleTimer.Interval = TimeSpan.FromMilliseconds( 600 );
					_layoutIdleTimer.Tick += this.OnLayoutIdleTimerTick;
				}

				return _layoutIdleTimer;
			}
		}

		#endregion // LayoutIdleTimer

		#endregion // Properties

		#region Methods

		#region Private Methods

		#region InitializeAdornments

		void InitializeAdornments( )
		{
			if ( true == _adornmentsInitialized )
				return;

			// Leaves _adornmentsInitialized false so a later call can succeed once the layer
			// exists.
			if ( null == this.AdornmentLayer )
				return;

			_adornmentCanvas = new Canvas( );

			EditorDocumentViewTextArea textArea = _documentView.Presenter.TextArea;

			// The canvas is sized only here, to the text area's size at that moment, or 0 when
			// there is no text area.
			_adornmentCanvas.Width = null == textArea ? 0 : textArea.ActualWidth;
			_adornmentCanvas.Height = null == textArea ? 0 : textArea.ActualHeight;

			_adornmentInfo = this.AdornmentLayer.AddAdornment( _adornmentCanvas, new Point( 0, 0 ), null );

			_adornmentsInitialized = true;
		}

		#endregion // InitializeAdornments

		#region InitializeSpaceMarkerPath

		Path InitializeSpaceMarkerPath( Path path, Rect bounds )
		{
			EllipseGeometry myEllipseGeometry = new EllipseGeometry( );
			myEllipseGeometry.Center = new Point( bounds.Left + ( bounds.Width / 2 ), bounds.Top + ( bounds.Height / 2 ) );
			// A radius of 0.75 gives a dot 1.5 DIPs wide centred in the character cell.
			myEllipseGeometry.RadiusX = 0.75d;
			myEllipseGeometry.RadiusY = 0.75d;

			path.Data = myEllipseGeometry;

			return path;
		}

		#endregion // InitializeSpaceMarkerPath

		#region InitializeTabMarkerPath

		Path InitializeTabMarkerPath( Path path, Rect bounds )
		{
			GeometryGroup geometryGroup = new GeometryGroup( );

			LineGeometry horizontalLine = new LineGeometry( );

			// The shaft starts 3 DIPs in from the left edge, and the two barbs reach 4 DIPs back
			// and 3 up or down. For bounds at x 10, y 0, 20 wide and 16 high, the shaft runs from
			// (13,8) to (30,8) and the barbs end at (26,5) and (26,11).
			horizontalLine.StartPoint = new Point( bounds.Left + 3, bounds.Top + ( bounds.Height / 2 ) );
			horizontalLine.EndPoint = new Point( bounds.Right, bounds.Top + ( bounds.Height / 2 ) );

			geometryGroup.Children.Add( horizontalLine );

			LineGeometry upAngleLine = new LineGeometry( );

			upAngleLine.StartPoint = new Point( bounds.Right, bounds.Top + ( bounds.Height / 2 ) );
			upAngleLine.EndPoint = new Point( bounds.Right - 4, bounds.Top + ( bounds.Height / 2 ) - 3 );

			geometryGroup.Children.Add( upAngleLine );

			LineGeometry downAngleLine = new LineGeometry( );

			downAngleLine.StartPoint = new Point( bounds.Right, bounds.Top + ( bounds.Height / 2 ) );
			downAngleLine.EndPoint = new Point( bounds.Right - 4, bounds.Top + ( bounds.Height / 2 ) + 3 );

			geometryGroup.Children.Add( downAngleLine );

			path.Data = geometryGroup;

			return path;
		}

		#endregion // InitializeTabMarkerPath

		#region documentView_LayoutChanged

		void documentView_LayoutChanged( object sender, DocumentViewLayoutChangedEventArgs e )
		{
			if ( false == _adornmentsInitialized )
				return;

			if ( this._documentView.SyntaxEditor.WhitespaceIndicatorVisibility != Visibility.Visible )
			{
				// If we're currently in the middle of dealing with a buffered layout changed then
				// stop the timer and reset the reference to null.
				if ( true == this.LayoutIdleTimer.IsEnabled )
				{
					this.LayoutIdleTimer.Stop();
					// Nulling makes the next access create a fresh timer at 600 ms.
					_layoutIdleTimer = null;
				}

				this.RemoveAdornmentsAndClearCache( );

				return;
			}

			// If the LayoutChangedEventArgs is provided AND the change is relatively small (less than 5 lines)
			// then process the layout changed right away.
			if ( null != e && e.DeletedLines.Count( ) < 5 )
			{
				// Only deleted lines decide this; any number of added lines still takes the
				// immediate path.
				this.ProcessLayoutChanged( e );
				return;
			}

			// If the layout idle timer is still enabled then we just want to restart it so
			// it doesn't expire until the indicated idle timeout has elapsed.
			if ( true == this.LayoutIdleTimer.IsEnabled )
			{
				this.LayoutIdleTimer.Stop( );
				// Only the latest args are kept, so a burst is handled once when it goes quiet.
				this.LayoutIdleTimer.Interval = TimeSpan.FromMilliseconds( 100 );
				this.LayoutIdleTimer.Start( );
				_lastLayoutChangedEventArgs = e;
			}
			else
			{
				// Collapsing the markers keeps stale ones from showing at old positions while the
				// timer runs.
				_lastLayoutChangedEventArgs = e;
				this.LayoutIdleTimer.Start( );

				// When a layout change has occurred that would require us to update
				// the adornments as a result, lets go an collapse any of the adornments
				// we have which is much faster   
				foreach ( UIElement currentElement in _adornmentCanvas.Children )
				{
					if ( currentElement.Visibility != Visibility.Collapsed )
						currentElement.Visibility = Visibility.Collapsed;
				}
			}
		}

		#endregion // documentView_LayoutChanged

		#region GetPathElement

		/// <summary>
		/// Takes reusable elements from the front of the cache. Every cached element is a Path
		/// because only Paths are added to the canvas.
		/// </summary>
		Path GetPathElement( List< UIElement > elementCache, Brush fill, Brush stroke )
		{
			Path retVal = null;

			if ( elementCache.Count > 0 )
			{
				retVal = elementCache[ 0 ] as Path;
				elementCache.RemoveAt( 0 );
			}
			else
			{
				retVal = new Path( );
			}

			retVal.Stroke = stroke;
			retVal.Fill = fill;

			return retVal;
		}

		#endregion // GetPathElement

		#region GetCharBounds

		/// <summary>
		/// Returns a cell 1 DIP narrower than the gap to the next character. For example, a
		/// character at x 20 followed by one at x 28 gives width 8, and the height runs down to the
		/// line's bottom edge plus 1.
		/// </summary>
		Rect GetCharBounds( int charIndex, DocumentViewLine viewLine, SnapshotLineInfo snapshotLineInfo )
		{
			Rect charBounds = new Rect( );

			// try to get the distance from the start of the document line, in DIPs,
			// to the character at the specified index.
			Point topLeft = viewLine.PointFromCharacterIndex( charIndex );

			charBounds.X = topLeft.X;
			charBounds.Y = topLeft.Y;

			Point bottomRight;

			// If this charIndex represents the last character in our document line then
			// lets use the bounds info for the ViewLine to get the bottom right corner info for
			// our whitespace character adornment. Otherwise use PointFromCharacterIndex but decrement
			// the X value by 1 pixel so the adornment will not tuck up against any of our text data
			// but still be visible somewhat in the TextArea. Change the Y value so that it uses the 
			// Bottom of the ViewLine instead so the adornment is always aligned with the bottom of
			// the text.
			if ( charIndex == snapshotLineInfo.Length - 1 )
				bottomRight = new Point( viewLine.Bounds.Right, viewLine.Bounds.Bottom );
			else
			{
				bottomRight = viewLine.PointFromCharacterIndex( charIndex + 1 );
				bottomRight.X -= 1;
				bottomRight.Y = viewLine.Bounds.Bottom;
			}

			// Calc the width of our character marker using the corner coordinates we found above.
			charBounds.Width = ( bottomRight.X - topLeft.X ) + 1;
			charBounds.Height = ( bottomRight.Y - topLeft.Y ) + 1;

			return charBounds;
		}

		#endregion // GetCharBounds	

		#region OnLayoutIdleTimerTick

		void OnLayoutIdleTimerTick( object sender, EventArgs e )
		{
			this.LayoutIdleTimer.Stop( );
			// Discarded so the next burst starts with a new 600 ms timer.
			_layoutIdleTimer = null;

			if ( null != DocumentView && null != DocumentView.Document )
			{
				if ( _documentView.SyntaxEditor.WhitespaceIndicatorVisibility != Visibility.Visible )
				{
					this.RemoveAdornmentsAndClearCache( );
					return;
				}

				// ProcessLayoutChanged does not read its argument; it rebuilds markers for every
				// visible line, so null args are fine.
				this.ProcessLayoutChanged( _lastLayoutChangedEventArgs );
			}
		}

		#endregion // OnLayoutIdleTimerTick

		#region ProcessLayoutChanged

		/// <summary>
		/// Full rebuild: the canvas is emptied, each marker is taken from the previous pass's
		/// elements or newly created, and the cache is then refilled with exactly this pass's
		/// markers.
		/// </summary>
		void ProcessLayoutChanged( DocumentViewLayoutChangedEventArgs e )
		{
			// Cache this off so we don't have to call a property getter twice.
			XamSyntaxEditor syntaxEditor = _documentView.SyntaxEditor;

			// Cache this off so we don't have to call a property getter twice.
			DocumentViewLineCollection visibleLines = _documentView.VisibleLines;

			// Cache off the brush we'll use for the editor whitespace adornments.
			Brush indicatorBrush = syntaxEditor.WhitespaceIndicatorBrushResolved;

			// This is the same collection as _adornmentCanvas.Children.
			UIElementCollection childrenColl = _adornmentCanvas.Children;

			List< UIElement > elementCache = this.ElementCache;

			// Clear out the Adornment Canvas
			_adornmentCanvas.Children.Clear( );

			// Iterate the document view lines...
			foreach ( DocumentViewLine viewLine in visibleLines )
			{
				SnapshotLineInfo lineInfo = viewLine.SnapshotLineInfo;

				int lineLength = lineInfo.Length;

				// Scans every character of every visible line, so the cost grows with visible
				// text, not with the number of whitespace characters.
				for ( int charIndex = 0; charIndex < lineLength; charIndex++ )
				{
					char currentChar = lineInfo.GetCharacter( charIndex );

					Rect charBounds;
					Path childPath = null;

					if ( currentChar.Equals( '\t' ) )
					{
						charBounds = this.GetCharBounds( charIndex, viewLine, lineInfo );

						childPath = this.InitializeTabMarkerPath( this.GetPathElement( elementCache, indicatorBrush, indicatorBrush ), charBounds );
						// A UIElement can have only one parent, so the same element must not be
						// added twice.
						if( !childrenColl.Contains(childPath) )
						{
							childrenColl.Add( childPath );
						}
					}
					else if ( currentChar.Equals( ' ' ) )
					{
						charBounds = this.GetCharBounds( charIndex, viewLine, lineInfo );

						childPath = this.InitializeSpaceMarkerPath( this.GetPathElement( elementCache, indicatorBrush, indicatorBrush), charBounds );
						if ( false == childrenColl.Contains( childPath ) )
						{
							_adornmentCanvas.Children.Add( childPath );
						}
					}

					if ( null != childPath )
					{
						// Reused markers may still be collapsed from the buffering path.
						if ( childPath.Visibility != Visibility.Visible )
							childPath.Visibility = Visibility.Visible;
					}
				}
			}

			// Iterate the collection of elements we have cached and remove them as children because they
			// no longer represent any of our whitespace indicators.
			foreach ( UIElement uiElement in elementCache )
			{
				// Whatever is left in the cache was not used this pass.
				if ( true == childrenColl.Contains( uiElement ) )
					childrenColl.Remove( uiElement );
			}

			// Clear out the ElementCache
			elementCache.Clear( );

			// Iterate and re-populate the ElementCache
			foreach ( UIElement child in childrenColl )
			{
				elementCache.Add( child );
			}
		}

		#endregion // ProcessLayoutChanged

		#region RemoveAdornmentsAndClearCache

		void RemoveAdornmentsAndClearCache( )
		{
			if ( _adornmentCanvas.Children.Count > 0 )
				_adornmentCanvas.Children.Clear( );

			// The ElementCache getter creates the list if it does not exist yet.
			ElementCache.Clear( );
		}

		#endregion // RemoveAdornmentsAndClearCache	
	
		#endregion // Private Methods

		#endregion // Methods
	}

    internal class WhitespaceAdornmentGeneratorProvider : AdornmentGeneratorProvider
    {
        public override SyntaxEditorAdornmentGeneratorBase CreateAdornmentGenerator(DocumentViewBase documentView)
        {
            // Each document view gets its own generator instance.
            return new WhitespaceAdornmentGenerator(documentView);
        }
    }
}
