#region

using System;
using System.Collections.Generic;
using System.Linq;
using Infragistics.Controls.Primitives;
using Infragistics.Documents;
using Infragistics.Documents.Parsing;

#endregion // Using

namespace Infragistics.Controls.Editors
{
	#region ViewMouseHandler

	/// <summary>
	/// Routes mouse input for one document view. It keeps the press point and the pending-drag flag
	/// between the down, move and up events.
	/// </summary>
	internal class ViewMouseHandler
	{
		#region Private Member Variables

		private MouseWheelHelper _mouseWheelHelper;
		private System.Windows.Point _mouseDownPointInTextAreaCoordinates;
		private Boolean _mouseDownOriginatedInLineNumberMargin;
		private Boolean _selectionDragPending;
		/// <summary>
		/// This value is in the same units as positions from GetPosition on the text area.
		/// </summary>
		private const Double SELECTION_DRAG_THRESHOLD = 2;

		#endregion // Private Member Variables

		#region Constructors

		internal ViewMouseHandler( EditorDocumentView documentView )
		{
			// Both the view and its editor must be non-null. The editor is captured once here.
			CoreUtilities.ValidateNotNull( documentView, "documentView" );
			CoreUtilities.ValidateNotNull( documentView.SyntaxEditor, "documentView.SyntaxEditor" );

			this.DocumentView = documentView;
			this.SyntaxEditor = documentView.SyntaxEditor;
			this._mouseWheelHelper = new MouseWheelHelper();
		}

		#endregion // Constructors

		#region Properties

		#region Private Properties

		#region DocumentView

		/// <summary>
		/// Gets the <see cref="EditorDocumentView"/> whose input is being managed by this instance.
		/// </summary>
		private EditorDocumentView DocumentView
		{
			get;
			set;
		}

		#endregion // DocumentView

		#region SyntaxEditor

		/// <summary>
		/// Gets the <see cref="XamSyntaxEditor"/> to which the current <see cref="DocumentView"/> belongs.
		/// </summary>
		private XamSyntaxEditor SyntaxEditor
		{
			get;
			set;
		}

		#endregion // SyntaxEditor

		#endregion // Private Properties

		#endregion // Properties

		#region Methods

		#region Internal Methods

		#region OnMouseDoubleClick

		/// <summary>
		/// Invoked when the user double clicks the left mouse button.
		/// </summary>
		/// <param name="e">Provides the event data.</param>
		internal void OnMouseDoubleClick( System.Windows.Input.MouseButtonEventArgs e )
		{
			if ( this.SyntaxEditor == null ||
				this.SyntaxEditor.Document == null )
				return;

			EditorDocumentView view = this.DocumentView;
			TextDocumentSnapshot snapshot = this.SyntaxEditor.Document.CurrentSnapshot;

			Primitives.EditorDocumentViewTextArea textArea = view.Presenter.TextArea;
			System.Windows.Point textAreaPoint = e.GetPosition( textArea );

			// Double clicks outside the text area, such as in the margin, are ignored.
			if ( textArea.ContainsPoint( textAreaPoint ) == false )
				return;

			// Select the word or token at the caret location.
			TextLocation location = view.Caret.TextLocation;
			this.SelectWordOrTokenAtTextLocation( snapshot, location );
		}

		#endregion // OnMouseDoubleClick

		#region OnMouseEnter

		/// <summary>
		/// Called when the <see cref="System.Windows.UIElement.MouseEnter"/> event 
		/// is raised on the element to which the current instance is attached.
		/// </summary>
		/// <param name="e">Provides event data.</param>
		internal void OnMouseEnter( System.Windows.Input.MouseEventArgs e )
		{
		}

		#endregion // OnMouseEnter

		#region OnMouseLeave

		/// <summary>
		/// Called when the <see cref="System.Windows.UIElement.MouseLeave"/> event 
		/// is raised on the element to which the current instance is attached.
		/// </summary>
		/// <param name="e">Provides event data.</param>
		internal void OnMouseLeave( System.Windows.Input.MouseEventArgs e )
		{
		}

		#endregion // OnMouseLeave

		#region OnMouseLeftButtonDown

		/// <summary>
		/// Invoked when the user presses the left mouse button.
		/// </summary>
		/// <param name="e">Provides the event data.</param>
		/// <param name="mouseDownOriginatedInLineNumberMargin">Indicates whether the mouse down originated in the line number margin.</param>
		internal void OnMouseLeftButtonDown( System.Windows.Input.MouseButtonEventArgs e, Boolean mouseDownOriginatedInLineNumberMargin )
		{
			// Initialize local variables.
			EditorDocumentView view = this.DocumentView;
			Primitives.EditorDocumentViewTextArea textArea = view.Presenter.TextArea;
			XamSyntaxEditor syntaxEditor = this.SyntaxEditor;
			SelectionDragManager selectionDragManager = syntaxEditor.SelectionDragManager;

			// Initialize our private variables
			this._mouseDownPointInTextAreaCoordinates = e.GetPosition( textArea );
			this._mouseDownOriginatedInLineNumberMargin = mouseDownOriginatedInLineNumberMargin;

			// If the mouse down originated in the line number margin then
			// move the mouse down point to the X=0. Then, move the caret
			// to that point, and select the entire line.
			if ( mouseDownOriginatedInLineNumberMargin )
			{
				// A press in the line number margin is moved to X=0, so the later text-area checks
				// and hit tests treat it as the start of the line.
				this._mouseDownPointInTextAreaCoordinates =
					new System.Windows.Point( 0, this._mouseDownPointInTextAreaCoordinates.Y );

				// This is null when the offset has no view line, and then no line is selected.
				DocumentViewLine viewLine = view.ViewLineFromVerticalOffset( this._mouseDownPointInTextAreaCoordinates.Y );

				if ( viewLine != null )
				{
					view.Caret.SetSnapshotPoint(
						SnapshotPoint.FromTextLocation( viewLine.LineStartTextLocation, view.CurrentSnapshot ),
						true
					);

					view.SelectionManager.SelectLine();
				}
			}

			// If the mouse down is in the text area.
			if ( textArea.ContainsPoint( this._mouseDownPointInTextAreaCoordinates ) )
			{
				// If the press originated in the line number margin, skip this
				/* Normal Shift+Click */
				if ( ( mouseDownOriginatedInLineNumberMargin == false ) &&
					( selectionDragManager.IsDragInProgress == false ) &&
					( PresentationUtilities.IsModifierPressed( System.Windows.Input.ModifierKeys.Shift ) ) )
				{
					// Move the caret to the clicked location.
					SnapshotPoint endOfSelection = view.SnapshotPointFromScreenPoint( this._mouseDownPointInTextAreaCoordinates );
					// Only the end moves, so the existing selection start stays as the anchor.
					view.SelectionManager.SelectionEnd = endOfSelection;
					view.Caret.SetSnapshotPoint( endOfSelection, false );
					return;
				}
				/* Normal Ctrl+Click */
				else if ( ( mouseDownOriginatedInLineNumberMargin == false ) &&
					( selectionDragManager.IsDragInProgress == false ) &&
					( ( ViewSelectionManager.GetIsTextAreaPointInSelection( this._mouseDownPointInTextAreaCoordinates, view ) == false ) &&
					( PresentationUtilities.IsModifierPressed( System.Windows.Input.ModifierKeys.Control ) ) ) )
				{
					TextLocation location = view.TextLocationFromScreenPoint( this._mouseDownPointInTextAreaCoordinates );
					this.SelectWordOrTokenAtTextLocation( view.CurrentSnapshot, location );
					return;
				}
				/* Ctrl+Shift+Click */
				else if ( ( mouseDownOriginatedInLineNumberMargin == false ) && 
					( ( selectionDragManager.IsDragInProgress == false ) &&
					  ( PresentationUtilities.IsModifierPressed( System.Windows.Input.ModifierKeys.Control | System.Windows.Input.ModifierKeys.Shift ) ) ) )
				{
					TextLocation curSelectionStart = view.SelectionManager.SelectionStart.GetTextLocation();
					TextLocation newSelectionEnd = view.TextLocationFromScreenPoint( this._mouseDownPointInTextAreaCoordinates );

					TextSpan selectionStartSpan = this.GetSpanOfWordOrTokenAtLocation( view.CurrentSnapshot, curSelectionStart, false );
					TextSpan selectionEndSpan = this.GetSpanOfWordOrTokenAtLocation( view.CurrentSnapshot, newSelectionEnd, false );

					// If either location is on a newline-only token, nothing is changed, and the
					// press is not passed on to the caret or selection manager.
					if( ( selectionStartSpan != TextSpan.Empty ) &&
						( selectionEndSpan != TextSpan.Empty ) )
					{
						// The selection always runs forward and fully covers both the anchor word
						// and the clicked word, whichever of them comes first.
						if( SyntaxEditorUtilities.IsFirstTextLocationAfterSecondTextLocation( view.CurrentSnapshot, newSelectionEnd, curSelectionStart ) )
						{
							view.SelectionManager.SelectionStart = new SnapshotPoint( view.CurrentSnapshot, selectionStartSpan.Start );
							view.SelectionManager.SelectionEnd = new SnapshotPoint( view.CurrentSnapshot, selectionEndSpan.End );
						}
						else
						{
							view.SelectionManager.SelectionStart = new SnapshotPoint( view.CurrentSnapshot, selectionEndSpan.Start );
							view.SelectionManager.SelectionEnd = new SnapshotPoint( view.CurrentSnapshot, selectionStartSpan.End );
						}
						return;
					}
				}
				else
				{
					/* Assume drag if all of the following occur */
					if ( ( mouseDownOriginatedInLineNumberMargin == false ) && 
						( selectionDragManager.IsDragInProgress == false ) && 
						( view.SelectionManager.SelectionLength > 0 ) && 
						( syntaxEditor.AllowDrag ) && 
						( ViewSelectionManager.GetIsTextAreaPointInSelection( this._mouseDownPointInTextAreaCoordinates, view ) ) )
					{
						// Pressing inside a non-empty selection defers the decision. A move past
						// the threshold starts a drag, and a release without one is treated as a
						// plain click.
						this._selectionDragPending = true;
						return;
					}

					// Handle LMB first press down
					if ( mouseDownOriginatedInLineNumberMargin == false )
						view.Caret.ProcessMouseLeftButtonDownInView( view, e );

					view.SelectionManager.OnMouseLeftButtonDown( e, mouseDownOriginatedInLineNumberMargin );
				}
			}
		}

		#endregion // OnMouseLeftButtonDown

		#region OnMouseLeftButtonUp

		/// <summary>
		/// Invoked when the user releases the left mouse button.
		/// </summary>
		/// <param name="e">Provides the event data.</param>
		internal void OnMouseLeftButtonUp( System.Windows.Input.MouseButtonEventArgs e )
		{
			// Get the document view.
			EditorDocumentView view = this.DocumentView;

			// If a selection drag is pending, handle the release of the button by cancelling the drag
			// and setting the selection to the current location.
			if ( this._selectionDragPending )
			{
				// A release while still pending means the mouse never left the threshold box, so
				// the press is replayed as an ordinary click. The caret takes the release event,
				// and the selection takes the stored press point.
				this._selectionDragPending = false;

				view.Caret.ProcessMouseLeftButtonDownInView( view, e );
				view.SelectionManager.ProcessMouseDownPoint( this._mouseDownPointInTextAreaCoordinates );
				return;
			}
			view.SelectionManager.OnMouseLeftButtonUp( e );
		}

		#endregion // OnMouseLeftButtonUp

		#region OnMouseMove

		/// <summary>
		/// Invoked when the user moves the mouse over the view.
		/// </summary>
		/// <param name="e">Provides the event data.</param>
		internal void OnMouseMove( System.Windows.Input.MouseEventArgs e )
		{
			// Get a reference to the drag manager.
			SelectionDragManager dragManager = this.SyntaxEditor.SelectionDragManager;

			// Initialize local variables.
			EditorDocumentView view = this.DocumentView;
			Primitives.EditorDocumentViewTextArea textArea = view.Presenter.TextArea;
			System.Windows.Point p = e.GetPosition( textArea );
			XamSyntaxEditor editor = this.SyntaxEditor;

			// Handle when a drag is pending.
			if ( this._selectionDragPending )
			{
				// This is a 4x4 box centred on the press point. Moves of up to 2 units on each
				// axis keep the drag pending. For example, a press at (10,10) stays pending for
				// any point from (8,8) to (12,12).
				System.Windows.Rect dragThresholdRect = new System.Windows.Rect(
					this._mouseDownPointInTextAreaCoordinates.X - SELECTION_DRAG_THRESHOLD,
					this._mouseDownPointInTextAreaCoordinates.Y - SELECTION_DRAG_THRESHOLD,
					SELECTION_DRAG_THRESHOLD * 2, SELECTION_DRAG_THRESHOLD * 2
					);

				if ( dragThresholdRect.Contains( p ) )
					return;

				// The flag is cleared before the event is raised, so a cancelled drag is not
				// offered again. The move then falls through to normal cursor and selection
				// handling.
				this._selectionDragPending = false;

				Primitives.SyntaxEditorDataObject data = new Primitives.SyntaxEditorDataObject( this.DocumentView.SelectionManager.SelectedText, SyntaxEditorDataFormats.Text );
				SelectionDraggingEventArgs args = new SelectionDraggingEventArgs( view, data );

				editor.RaiseSelectionDragging( args );

				if ( args.Cancel == false )
				{
					dragManager.StartDrag( data );
					return;
				}
			}

			// If we are in the middle of a drag.
			if( dragManager.IsDragInProgress )
				dragManager.CancelDrag();

			// Set the cursor.
			if ( ( this.SyntaxEditor.AllowDrag ) && ( dragManager.IsDragInProgress == false ) )
			{
				// Set the cursor to arrow when the mouse is over a selection. Otherwise set it to IBeam.
				if( ( view.SelectionManager.SelectionLength > 0 ) && 
					( ViewSelectionManager.GetIsTextAreaPointInSelection( p, view ) ) )
				{
					// The cursor is assigned only when it changes, rather than on every move.
					if ( textArea.Cursor != System.Windows.Input.Cursors.Arrow )
						textArea.Cursor = System.Windows.Input.Cursors.Arrow;
				}
				else
				{
					if( textArea.Cursor != System.Windows.Input.Cursors.IBeam )
						textArea.Cursor = System.Windows.Input.Cursors.IBeam;
				}
			}

			// Delegate the parameters to the selection manager for processing.
			view.SelectionManager.OnMouseMove( e );
		}

		#endregion // OnMouseMove

		#region OnMouseWheel

		/// <summary>
		/// Invoked when either:
		/// (1) the mouse wheel is turned or
		/// (2) the mouse wheel button is pressed
		/// </summary>
		/// <param name="e">Provides the event data.</param>
		internal void OnMouseWheel( System.Windows.Input.MouseWheelEventArgs e )
		{
			// For now we need to use the precalculated value to maintain the same scroll rate.
			int lineHeightMultiplier = this._mouseWheelHelper.GetLinesToScrollForDelta( e.Delta );

			// A zero delta scrolls up. It is also recorded as a magnitude and, being the smallest,
			// raises the rank of every other magnitude by one.
			if (e.Delta < 0)
				this.DocumentView.ScrollManager.ScrollLinesDown( lineHeightMultiplier );
			else
				this.DocumentView.ScrollManager.ScrollLinesUp( lineHeightMultiplier );
		}

		#endregion // OnMouseWheel

		#endregion // Internal Methods

		#region Private Methods

		#region GetSpanOfWordOrTokenAtLocation

		/// <summary>
		/// Returns the word or token in the specified snapshot at the specified location.
		/// </summary>
		/// <param name="snapshot">The <see cref="TextDocumentSnapshot"/> that contains the document at the current state.</param>
		/// <param name="location">The <see cref="TextLocation"/> that indicates the location at which the user double clicked.</param>
		/// <param name="allowNewline">True to allow a newline midway through the span.</param>
		/// <returns>A <see cref="TextSpan"/> containing the word, or <see cref="TextSpan.Empty"/> if no result was available.</returns>
		private TextSpan GetSpanOfWordOrTokenAtLocation( TextDocumentSnapshot snapshot, TextLocation location, Boolean allowNewline )
		{
			if ( allowNewline == false )
			{
				Nullable<Token> token = SyntaxEditorUtilities.GetTokenAtLocation( snapshot, location );
				// A token made only of newline characters yields Empty, so double clicking at a
				// line end selects nothing. Every caller here passes false.
				if ( token.HasValue && SyntaxEditorUtilities.ContainsOnlyNewLineChars( token.Value ) )
					return TextSpan.Empty;
			}

			return SyntaxEditorUtilities.GetSpanOfWordOrTokenAtLocation( snapshot, location );
		}

		#endregion // GetSpanOfWordOrTokenAtLocation

		#region SelectWordOrTokenAtTextLocation

		/// <summary>
		/// Selects the word or token in the specified snapshot at the specified location.
		/// </summary>
		/// <param name="snapshot">The <see cref="TextDocumentSnapshot"/> that contains the document at the current state.</param>
		/// <param name="location">The <see cref="TextLocation"/> that indicates the location at which the user double clicked.</param>
		private void SelectWordOrTokenAtTextLocation( TextDocumentSnapshot snapshot, TextLocation location )
		{
			TextSpan s = this.GetSpanOfWordOrTokenAtLocation( snapshot, location, false );

			if ( s != TextSpan.Empty )
			{
				this.DocumentView.SelectionManager.SelectionStart = new SnapshotPoint( snapshot, s.Start );
				this.DocumentView.SelectionManager.SelectionEnd = new SnapshotPoint( snapshot, s.End );
				// The preferred character is synced to the caret so that later vertical movement
				// starts from the caret's current column.
				this.DocumentView.Caret.PreferredCharacterPosition = this.DocumentView.Caret.TextLocation.Character;
			}
		}

		#endregion // SelectWordOrTokenAtTextLocation

		#endregion // Private Methods

		#endregion // Methods

		#region MouseWheelHelper class

		/// <summary>
		/// Maps wheel deltas to a line count by ranking each delta's magnitude among those seen
		/// during this instance's lifetime.
		/// </summary>
		private class MouseWheelHelper
		{
			#region Member Variables

			private Int32? _mouseWheelDeltaMinimum;
			private Int32? _mouseWheelDeltaMaximum;


			private List<int> _mouseWheelDeltasSeen;

			#endregion // Member Variables

			#region Constructor

			internal MouseWheelHelper()
			{
				this._mouseWheelDeltasSeen = new List<int>();
			}

			#endregion // Constructor

			#region Internal Methods

			#region GetLinesToScrollForDelta

			internal int GetLinesToScrollForDelta( int delta )
			{
				// Direction is dropped here because the caller picks up or down from the sign.
				// Math.Abs throws OverflowException for Int32.MinValue.
				delta = Math.Abs(delta);

				// Each magnitude is added only once, and the list is re-sorted ascending, so
				// IndexOf gives the rank.
				if ( !this._mouseWheelDeltasSeen.Contains( delta ) )
				{
					this._mouseWheelDeltasSeen.Add( delta );
					this._mouseWheelDeltasSeen.Sort();
				}

				if ( !this._mouseWheelDeltaMinimum.HasValue )
				{
					this._mouseWheelDeltaMinimum = this._mouseWheelDeltaMaximum = delta;
				}
				else
				{
					if ( delta < this._mouseWheelDeltaMinimum )
					{
						this._mouseWheelDeltaMinimum = delta;
					}

					if ( delta > this._mouseWheelDeltaMaximum )
					{
						this._mouseWheelDeltaMaximum = delta;
					}
				}

				// The result is the 1-based rank of this magnitude among all distinct magnitudes
				// seen so far, so the smallest delta always scrolls one line. For example, deltas
				// 120 then 240 give [120, 240] and return 1 then 2. A later 60 makes the list [60,
				// 120, 240], after which 120 returns 2. Ranks shift whenever a new smaller
				// magnitude appears.
				return this._mouseWheelDeltasSeen.IndexOf( delta ) + 1;
			}

			#endregion // GetLinesToScrollForDelta

			#endregion // Internal Methods
		}

		#endregion // MouseWheelHelper class
	}

	#endregion // ViewMouseHandler
}
