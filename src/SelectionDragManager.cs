/*
 * Runs drag-and-drop of selected text for the syntax editor. StartDrag captures the active view,
 * its selection manager and its caret position, then starts a system drag of the selected text.
 * While that drag runs, the editor forwards enter, over, leave and drop calls, with points in
 * editor coordinates, to the Process methods. During drag-over, the caret of the hovered view
 * follows the pointer, the effect is resolved from the Ctrl key, and a timer auto-scrolls the last
 * hovered view. On drop, the SelectionDropping event may cancel; otherwise moved text is removed,
 * the data is inserted and selected, and the shared drag state is cleared.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Infragistics.Controls.Editors.Primitives;
using Infragistics.Documents;
using Infragistics.Documents.Parsing;

namespace Infragistics.Controls.Editors
{
	internal class SelectionDragManager
	{
		#region Member Variables

		XamSyntaxEditor _syntaxEditor;
        ViewSelectionManager _activeViewSelectionManager;
        EditorDocumentView _activeDocumentView;
        /// <summary>
        /// Restored by CancelDrag, and by UpdateActiveViewCaretPosition when the pointer leaves the
        /// text area or returns into the selection.
        /// </summary>
        SnapshotPoint _activeViewCaretPositionAtStartOfDrag;
		/// <summary>
		/// Backing field that CancelDrag reads directly, so checking for a drag does not trigger
		/// the setter's adornment side effect.
		/// </summary>
		bool _isDragInProgress;
		DispatcherTimer _timer;
		/// <summary>
		/// Written by ProcessDragOver with the matching view below and read by OnTimerTick, which
		/// runs only after a drag-over has set both.
		/// </summary>
		Point _lastDragOverPointInTextAreaCoordinates;
		EditorDocumentView _lastDragOverDocumentView;
		SyntaxEditorDataObject _dataObject;
		/// <summary>
		/// Lets ProcessDrop tell a drop with no preceding drag-over apart from a normal one.
		/// </summary>
		bool _dragOverReceived;
		/// <summary>
		/// Set by ProcessDrop so StartDrag knows the drop was handled inside this editor and skips
		/// its own cleanup.
		/// </summary>
		bool _dropReceived;

		#endregion // Member Variables

		#region Constructor

		internal SelectionDragManager(XamSyntaxEditor syntaxEditor)
		{
			CoreUtilities.ValidateNotNull(syntaxEditor, "syntaxEditor");
			_syntaxEditor = syntaxEditor;
		} 

		#endregion // Constructor

		#region Properties

		internal SyntaxEditorDataObject DataObject { get { return _dataObject; } }

		internal bool IsDragInProgress
		{
			get 
			{
                return _isDragInProgress;
			}
            // Setting true reads _activeDocumentView without a null check, so StartDrag assigns
            // the view first. Setting false clears the background only while the view is still
            // set, so callers reset the flag before nulling the view.
            private set
            {
                _isDragInProgress = value;
                if (value)
                {
                    _activeDocumentView.Presenter.TextArea.AdornmentLayersManager.GetAdornmentLayer(AdornmentLayerInfo.TextForeground).Background = Brushes.Transparent;
                }
                else
                {
                    if (_activeDocumentView != null)
                    {
                        _activeDocumentView.Presenter.TextArea.AdornmentLayersManager.GetAdornmentLayer(AdornmentLayerInfo.TextForeground).ClearValue(Panel.BackgroundProperty);
                    }
                }
            }
		}

		/// <summary>
		/// Created lazily on first access with a 100 ms interval and the OnTimerTick handler; the
		/// same instance is reused by every later drag.
		/// </summary>
		DispatcherTimer Timer
		{
			get
			{
				if (_timer == null)
				{
					_timer = new DispatcherTimer();

					_timer.Interval = TimeSpan.FromMilliseconds(100);
					_timer.Tick += new EventHandler(OnTimerTick);
				}

				return _timer;
			}
		}

		#endregion // Properties

		#region Methods

		#region Internal Methods

		/// <summary>
		/// Does nothing when no drag is running. It puts the caret back where the drag began, drops
		/// forced caret visibility in all views and resets the flag while the view is still set.
		/// Only then does it null the view and stop auto-scroll.
		/// </summary>
		internal void CancelDrag()
		{
			if (_isDragInProgress)
			{
                _activeDocumentView.Caret.SetSnapshotPoint(_activeViewCaretPositionAtStartOfDrag, false);
                UpdateCaretVisibilityForSelectionDrag(null, false);
				this.IsDragInProgress = false;
                _activeDocumentView = null;
                _activeViewSelectionManager = null;

				if (this.Timer.IsEnabled)
					this.Timer.Stop();
			}
		}

		/// <summary>
		/// Only the Copy and Move flags carry over, so Copy|Move|Link becomes Copy|Move;
		/// ConvertToDragDropEffects below is the same mapping in the other direction.
		/// </summary>
		internal static SelectionDragDropEffects ConvertFromDragDropEffects(DragDropEffects dragDropEffects)
		{
			SelectionDragDropEffects selectionDragDropEffects = SelectionDragDropEffects.None;

			if (dragDropEffects.HasFlag(DragDropEffects.Copy))
				selectionDragDropEffects |= SelectionDragDropEffects.Copy;

			if (dragDropEffects.HasFlag(DragDropEffects.Move))
				selectionDragDropEffects |= SelectionDragDropEffects.Move;

			return selectionDragDropEffects;
		}

		internal static DragDropEffects ConvertToDragDropEffects(SelectionDragDropEffects selectionDragDropEffects)
		{
			DragDropEffects dragDropEffects = DragDropEffects.None;

			if (selectionDragDropEffects.HasFlag(SelectionDragDropEffects.Copy))
				dragDropEffects |= DragDropEffects.Copy;

			if (selectionDragDropEffects.HasFlag(SelectionDragDropEffects.Move))
				dragDropEffects |= DragDropEffects.Move;

			return dragDropEffects;
		}

		internal void OnDragEnter(Point pointInSyntaxEditorCoordinates, SelectionDragDropEffects effects, SyntaxEditorDataObject data)
		{
			this.ProcessDragEnter(pointInSyntaxEditorCoordinates, effects, data);
		}

		internal void OnDragLeave(Point pointInSyntaxEditorCoordinates, SelectionDragDropEffects effects, SyntaxEditorDataObject data)
		{
            this.ProcessDragLeave(pointInSyntaxEditorCoordinates, effects, data);
		}

		internal SelectionDragDropEffects OnDragOver(Point pointInSyntaxEditorCoordinates, SelectionDragDropEffects effects, SyntaxEditorDataObject data)
		{
			return this.ProcessDragOver(pointInSyntaxEditorCoordinates, effects, data);
		}

		internal SelectionDragDropEffects OnDrop(Point pointInSyntaxEditorCoordinates, SelectionDragDropEffects effects, SyntaxEditorDataObject data)
		{
			return this.ProcessDrop(pointInSyntaxEditorCoordinates, effects, data);
		}

        /// <summary>
        /// Returns false if a drag is already running or the active selection is empty. The view
        /// fields are still assigned in the empty case. DoDragDrop blocks until the drag ends, and
        /// meanwhile this editor's drag callbacks reach the Process methods. The text is offered as
        /// plain text.
        /// </summary>
        internal bool StartDrag(SyntaxEditorDataObject dataObject)
		{
            if (this.IsDragInProgress)
                return false;

            _activeDocumentView = _syntaxEditor.ActiveDocumentView;
            _activeViewSelectionManager = _activeDocumentView.SelectionManager;
            _activeViewCaretPositionAtStartOfDrag = _activeDocumentView.Caret.SnapshotPoint;

            if (_activeViewSelectionManager.SelectionLength < 1)
                return false;

			this.IsDragInProgress = true;
			_dataObject = dataObject;
			_dragOverReceived = false;
			_dropReceived = false;

			DragDropEffects resultantDragDropEffects = DragDrop.DoDragDrop(_syntaxEditor, new DataObject(DataFormats.Text, dataObject.GetData(SyntaxEditorDataFormats.Text)), DragDropEffects.Copy | DragDropEffects.Move);

            // No drop reached this editor, so the text went elsewhere or the drag was abandoned. A
            // Move result deletes the source selection here unless the document is read-only, and
            // CancelDrag then restores the caret and clears the state.
            if (!_dropReceived)
            {
                if (resultantDragDropEffects.HasFlag(DragDropEffects.Move) && !_activeDocumentView.Document.IsReadOnly)
                    _activeViewSelectionManager.SelectedText = "";
                
                this.CancelDrag();
            }

			return true;
		}

		#endregion // Internal Methods

		#region Private Methods

		/// <summary>
		/// Ctrl held asks for Copy, otherwise Move, and the request is granted only if the drag
		/// source allows it. For example, Ctrl held with a source that allows only Move yields
		/// None.
		/// </summary>
		private SelectionDragDropEffects GetAllowedEffectResolved(SelectionDragDropEffects effectsAllowedByDragSource)
		{
			SelectionDragDropEffects unfilteredEffect = SelectionDragDropEffects.None;

			if (PresentationUtilities.IsModifierPressed(ModifierKeys.Control, ModifierKeys.None))
				unfilteredEffect = SelectionDragDropEffects.Copy;
			else
				unfilteredEffect = SelectionDragDropEffects.Move;

			if (unfilteredEffect == SelectionDragDropEffects.Copy && effectsAllowedByDragSource.HasFlag(SelectionDragDropEffects.Copy))
				return unfilteredEffect;
			
			if (unfilteredEffect == SelectionDragDropEffects.Move && effectsAllowedByDragSource.HasFlag(SelectionDragDropEffects.Move))
				return unfilteredEffect;

			return SelectionDragDropEffects.None;
		}

		/// <summary>
		/// Scans the views in order, and the first editor view whose text area contains the point
		/// wins. The view, snapshot point and isOverTextArea are set even when the result is false.
		/// This lets callers tell over a text area but not droppable apart from over no text area
		/// at all.
		/// </summary>
		private bool GetIsPointOverValidDropArea(Point pointInSyntaxEditorCoordinates, ref EditorDocumentView documentView, ref SnapshotPoint snapshotPoint, ref bool isOverTextArea)
		{
			isOverTextArea = false;

			foreach (DocumentViewBase view in _syntaxEditor.Views)
			{
				EditorDocumentView currentView = view as EditorDocumentView;

				if (currentView != null)
				{
					EditorDocumentViewTextArea textArea = currentView.Presenter.TextArea;
					Point pointInTextAreaCoordinates = this.TransformSyntaxEditorPointToTextAreaPoint(pointInSyntaxEditorCoordinates, textArea);

					if (textArea.ContainsPoint(pointInTextAreaCoordinates))
					{
						isOverTextArea = true;
						documentView = currentView;
						snapshotPoint = currentView.SnapshotPointFromScreenPoint(pointInTextAreaCoordinates);

						if (!_syntaxEditor.AllowDrop)
							return false;

						if (documentView.Document.IsReadOnly)
							return false;

						if (currentView.IsActive && this.IsDragInProgress)
						{
							if (ViewSelectionManager.GetIsTextAreaPointInSelection(pointInTextAreaCoordinates, currentView))
								return false; // if the drag-over point is in our selection, don't allow the drop, since we would drop in our selection
						}

						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Maps how far the pointer has entered the scroll band to a line count: under 0.25 gives
		/// 1, under 0.5 gives 3, under 0.75 gives 5, otherwise 7. For example, 0.6 gives 5.
		/// </summary>
		private int GetLinesToScrollFromAutoScrollAreaPenetration(double penetrationPercentage)
		{
			if (penetrationPercentage < .25)
				return 1;
			if (penetrationPercentage < .5)
				return 3;
			if (penetrationPercentage < .75)
				return 5;

			return 7;
		}

        /// <summary>
        /// A penetration of -1 means the point is outside that band, and top wins over bottom. Left
        /// scrolls by 40% of the current offset scaled by penetration: offset 200 at 0.5 scrolls
        /// 40. Right uses the hovered line's overflow: a 1000-wide line in a 600-wide area gives
        /// 400. At offset 100 and 0.5, that scrolls (400-100)*0.5*0.4 = 60, and only while overflow
        /// remains.
        /// </summary>
        void OnTimerTick(Object sender, EventArgs e)
        {
            // if we have a location in our auto scroll area, scroll based on penetration

            int linesToScroll = 1;
            EditorDocumentView view = _lastDragOverDocumentView;
            EditorDocumentViewTextArea textArea = view.Presenter.TextArea;
            double topPenetrationPercent = textArea.GetTopAutoScrollAreaPenetrationPct(_lastDragOverPointInTextAreaCoordinates);
            double bottomPenetrationPercent = textArea.GetBottomAutoScrollAreaPenetrationPct(_lastDragOverPointInTextAreaCoordinates);
            double leftPenetrationPercent = textArea.GetLeftAutoScrollAreaPenetrationPct(_lastDragOverPointInTextAreaCoordinates);
            double rightPenetrationPercent = textArea.GetRightAutoScrollAreaPenetrationPct(_lastDragOverPointInTextAreaCoordinates);

            if (topPenetrationPercent != -1)
            {
                linesToScroll = this.GetLinesToScrollFromAutoScrollAreaPenetration(topPenetrationPercent);
                view.ScrollManager.ScrollLinesUp(linesToScroll);
            }
            else if (bottomPenetrationPercent != -1)
            {
                linesToScroll = this.GetLinesToScrollFromAutoScrollAreaPenetration(bottomPenetrationPercent);
                view.ScrollManager.ScrollLinesDown(linesToScroll);
            }

            if (leftPenetrationPercent != -1)
                view.ScrollManager.ScrollLeft(view.HorizontalLineOffset * leftPenetrationPercent * 0.4);
            else if (rightPenetrationPercent != -1)
            {
                double fullScrollWidth = view.ViewLineFromVerticalOffset(_lastDragOverPointInTextAreaCoordinates.Y).LineWidth - textArea.ActualWidth;
                if (fullScrollWidth > 0 && view.HorizontalLineOffset < fullScrollWidth)
                    view.ScrollManager.ScrollRight((fullScrollWidth - view.HorizontalLineOffset) * rightPenetrationPercent * 0.4);
            }
        }

		/// <summary>
		/// Entering and leaving only reconcile the active view's caret; the drop target and effect
		/// are worked out on drag-over.
		/// </summary>
		private void ProcessDragEnter(Point pointInSyntaxEditorCoordinates, SelectionDragDropEffects effects, SyntaxEditorDataObject data)
		{
			this.UpdateActiveViewCaretPosition(pointInSyntaxEditorCoordinates);
		}

		private void ProcessDragLeave(Point pointInSyntaxEditorCoordinates, SelectionDragDropEffects effects, SyntaxEditorDataObject data)
		{
            this.UpdateActiveViewCaretPosition(pointInSyntaxEditorCoordinates);
		}

		/// <summary>
		/// isPointOverTextArea actually receives the droppable result, while
		/// isPointOverPossiblePasteTextArea receives whether the point is over any text area at
		/// all.
		/// </summary>
		private SelectionDragDropEffects ProcessDragOver(Point pointInSyntaxEditorCoordinates, SelectionDragDropEffects effects, SyntaxEditorDataObject data)
		{
			SelectionDragDropEffects entryEffect = this.GetAllowedEffectResolved(effects);

			EditorDocumentView view = null;
			SnapshotPoint snapshotPoint = new SnapshotPoint();
			bool isPointOverTextArea = false;
			bool isPointOverPossiblePasteTextArea = false;

            _dragOverReceived = true;
			isPointOverTextArea = this.GetIsPointOverValidDropArea(pointInSyntaxEditorCoordinates, ref view, ref snapshotPoint, ref isPointOverPossiblePasteTextArea);

			if (isPointOverTextArea || isPointOverPossiblePasteTextArea)
			{
				// When the point is droppable, the hovered view's caret follows the pointer and is
				// forced visible. When it is over a text area that refuses the drop, the forced
				// caret is hidden and the effect becomes None.
				if (isPointOverTextArea)
				{
                    view.Caret.SetSnapshotPoint(snapshotPoint, false);
					UpdateCaretVisibilityForSelectionDrag(view, true);
				}
				else
				{
					UpdateCaretVisibilityForSelectionDrag(view, false);

                    this.UpdateActiveViewCaretPosition(pointInSyntaxEditorCoordinates);
					entryEffect = SelectionDragDropEffects.None;
				}

				// Recorded even when the drop is refused, so auto-scroll still works over a
				// read-only view or over the drag's own selection.
				_lastDragOverDocumentView = view;
				EditorDocumentViewTextArea textArea = view.Presenter.TextArea;
				_lastDragOverPointInTextAreaCoordinates = this.TransformSyntaxEditorPointToTextAreaPoint(pointInSyntaxEditorCoordinates, textArea);

				if (view.Presenter.TextArea.IsPointInAnyAutoScrollArea(_lastDragOverPointInTextAreaCoordinates))
				{
					if (!this.Timer.IsEnabled)
						this.Timer.Start();
				}
				else
				{
					if (this.Timer.IsEnabled)
						this.Timer.Stop();
				}
				
				return entryEffect;
			}
			
			// otherwise
			{
                // Here view is still null, so forced caret visibility is cleared in every view.
                UpdateCaretVisibilityForSelectionDrag(view, false);
                this.UpdateActiveViewCaretPosition(pointInSyntaxEditorCoordinates);

				if (this.Timer.IsEnabled)
					this.Timer.Stop();

				return SelectionDragDropEffects.None;
			}
		}

		/// <summary>
		/// _dropReceived is set first so StartDrag, once DoDragDrop returns, leaves cleanup to this
		/// method.
		/// </summary>
		private SelectionDragDropEffects ProcessDrop(Point pointInSyntaxEditorCoordinates, SelectionDragDropEffects effects, SyntaxEditorDataObject data)
		{
			SelectionDragDropEffects entryEffect = this.GetAllowedEffectResolved(effects);

			EditorDocumentView view = null;
			SnapshotPoint snapshotPoint = new SnapshotPoint();
			TextDocument document = _syntaxEditor.Document;
			bool isPointOverPossiblePasteTextArea = false;

            _dropReceived = true;

			if (_syntaxEditor.AllowDrop)
			{
                // A drop with no drag-over inserts nothing. It only clears the active view's
                // selection, moves its caret to the drop point and reports None.
                if (!_dragOverReceived)
                {
                    EditorDocumentView someView = _activeDocumentView;
                    someView.SelectionManager.CancelCurrentSelection(true);

                    Point pointInTextAreaCoordinates = this.TransformSyntaxEditorPointToTextAreaPoint(pointInSyntaxEditorCoordinates, someView.Presenter.TextArea);
                    someView.Caret.SetSnapshotPoint(someView.TextLocationFromScreenPoint(pointInTextAreaCoordinates), true);

                    entryEffect = SelectionDragDropEffects.None;
				}
				else
				{
					if (this.Timer.IsEnabled)
						this.Timer.Stop();

					// Validity is checked again at the exact drop point, since the last drag-over
					// may have been elsewhere.
					if (this.GetIsPointOverValidDropArea(pointInSyntaxEditorCoordinates, ref view, ref snapshotPoint, ref isPointOverPossiblePasteTextArea))
					{
						// The fourth argument is true when the drag came from outside this editor;
						// the fifth says whether this is a move.
						SelectionDroppingEventArgs e = new SelectionDroppingEventArgs(view, data, snapshotPoint, !this.IsDragInProgress, entryEffect == SelectionDragDropEffects.Move);
						_syntaxEditor.RaiseSelectionDropping(e);

						if (!e.Cancel)
						{
							// remove the text if we are moving and the drag was initiated
							if (entryEffect == SelectionDragDropEffects.Move && this.IsDragInProgress)
							{
								// don't use the view local property, because it is possible that the user has moved the caret within this view to a new position
								_activeDocumentView.SelectionManager.SelectedText = "";
							}

							// Removing the moved text creates a new snapshot, so the drop point is
							// translated into the current one before inserting.
							SnapshotPoint pasteSnapshotPoint = snapshotPoint.TranslateTo(document.CurrentSnapshot, PointTrackingMode.Positive);
							String textToInsert = data.GetData(SyntaxEditorDataFormats.Text) as String;

							SyntaxEditorUtilities.InsertTextHelper(view, document, pasteSnapshotPoint, textToInsert, pasteSnapshotPoint.Position);

	                        // A drop into another view clears the old view's selection and makes
	                        // the target view active.
	                        if (!Object.ReferenceEquals(view, _activeDocumentView))
	                        {
	                            if (_activeDocumentView != null)
	                                _activeDocumentView.SelectionManager.CancelCurrentSelection(true);

	                            _syntaxEditor.ActiveDocumentView = view;
	                        }

							// select the text that was dropped after we drop it
							pasteSnapshotPoint = pasteSnapshotPoint.TranslateTo(document.CurrentSnapshot, PointTrackingMode.Negative);
							// The point was translated with Negative tracking so it stays at the
							// start of the inserted text. The selection then spans the text's
							// length: inserting "abc" at 10 selects 10 to 13.
							view.SelectionManager.SelectionStart = pasteSnapshotPoint;
							view.SelectionManager.SelectionEnd = new SnapshotPoint(pasteSnapshotPoint.Snapshot, pasteSnapshotPoint.Position + textToInsert.Length);
						}
						else
							entryEffect = SelectionDragDropEffects.None;
					}
				}
			}

			// we are done the drag, so set the drag as not in progress.
			this.IsDragInProgress = false;
            // Nulled only after IsDragInProgress is reset, because that setter reads this view to
            // clear the adornment background.
            _activeDocumentView = null;
            _activeViewSelectionManager = null;
            UpdateCaretVisibilityForSelectionDrag(null, false);

			return entryEffect;
		}

		private Point TransformSyntaxEditorPointToTextAreaPoint(Point pointInSyntaxEditorCoordinates, EditorDocumentViewTextArea textArea)
		{
			return _syntaxEditor.TransformToVisual(textArea).Transform(pointInSyntaxEditorCoordinates);
		}

		/// <summary>
		/// Acts only during a drag that started in this editor. It puts the caret back to where it
		/// was when the pointer is outside the active text area or inside its selection. Otherwise
		/// it leaves the caret alone.
		/// </summary>
		private void UpdateActiveViewCaretPosition(Point currentMousePointInSyntaxEditorCoordinates)
		{
            if (!this.IsDragInProgress)
                return;

            EditorDocumentViewTextArea textArea = _activeDocumentView.Presenter.TextArea;
			Point currentMousePointInTextAreaCoordinates = this.TransformSyntaxEditorPointToTextAreaPoint(currentMousePointInSyntaxEditorCoordinates, textArea);

			if (!textArea.ContainsPoint(currentMousePointInTextAreaCoordinates) || ViewSelectionManager.GetIsTextAreaPointInSelection(currentMousePointInTextAreaCoordinates, _activeDocumentView))
            {
                _activeDocumentView.Caret.SetSnapshotPoint(_activeViewCaretPositionAtStartOfDrag, false);
            }
		}

		/// <summary>
		/// A null target applies forceVisible to every view. Otherwise only the target gets
		/// forceVisible, and every other view is forced off. Each view then recomputes its caret
		/// visibility.
		/// </summary>
		private void UpdateCaretVisibilityForSelectionDrag(EditorDocumentView targetDocumentView, bool forceVisible)
		{
			foreach (DocumentViewBase view in _syntaxEditor.Views)
			{
				EditorDocumentView currentView = view as EditorDocumentView;

				if (currentView != null)
				{
					if (targetDocumentView == null || ReferenceEquals(currentView, targetDocumentView))
						currentView.Caret.IsRequiredToBeVisibleForSelectionDrag = forceVisible;
					else
						currentView.Caret.IsRequiredToBeVisibleForSelectionDrag = false;

					currentView.Caret.UpdateVisibility();
				}
			}
		}

		#endregion // Private Methods

		#endregion // Methods

		#region SelectionDragCursor enum

		private enum SelectionDragCursor
		{
			NoDrop,
			Copy,
			Move
		}

		#endregion // SelectionDragCursor enum
	}
}
