/*
 * Turns key presses and text input received by the editor's view into caret moves, selection
 * changes, clipboard calls and document edits. OnKeyDown sends navigation and shortcut keys
 * straight to the view's selection manager. Keys that produce a character (Return, Escape,
 * Backspace, Tab) and text arriving through OnTextInput all go through ProcessText, which picks
 * between insert, overwrite, indenting, deleting and cancelling. The handler keeps only the view
 * and editor given at construction and reads the document, caret and selection manager from them
 * on every call. Ctrl+Up/Down scrolls first and repositions the caret later, from a one-shot
 * LayoutChanged handler.
 */
namespace Infragistics.Controls.Editors
{
	using System;
	using Infragistics.Documents;
	using Infragistics.Documents.Parsing;
	using Infragistics.Windows.Ime;
	using System.ComponentModel;
	using System.Windows.Input;

	/// <summary>
	/// Processes keyboard input within the XamSyntaxEditor.
	/// </summary>
	internal class ViewKeyboardHandler
	{
		#region Private/Internal Methods

		#region OnKeyDown
		/// <summary>
		/// Does nothing in design mode or while an IME composition is active, so composing
		/// keystrokes are not also applied as edits. Handled is set only by branches that act; keys
		/// without a case, and cases whose guard fails, leave the event unhandled so it can keep
		/// routing.
		/// </summary>
		internal void OnKeyDown( ref KeyEventArgs e )
		{
			if ( DesignerProperties.GetIsInDesignMode( this.SyntaxEditor ) )
				return;

			EditorDocumentView documentView = this.DocumentView;
			Caret caret = documentView.Caret;
			ViewSelectionManager selectionManager = documentView.SelectionManager;

			XamSyntaxEditor editor = this.SyntaxEditor;
			TextDocument document = editor.Document;

			#region Integrated IME Diagnostics

			ImeDebugHelpers.WriteImeDebugMessage( "@@@@   In ViewKeyboardHandler.OnKeyDown. Key = '" + e.Key + "'", ((IImeEditor)documentView.Presenter).DebugId );

			#endregion // Integrated IME Diagnostics

			// While composing, the IME owns the keystrokes; returning here keeps navigation and
			// edit keys from changing the text under the composition.
			if (documentView.ImeEditorHelperState.IsInComposition)
				return;


			switch ( e.Key )
			{
				case Key.A:
				{
					// Ctrl+A needs a document; without one the key is left unhandled.
					if ( PresentationUtilities.IsModifierPressed( ModifierKeys.Control ) && document != null )
					{
						selectionManager.SelectAll();
						e.Handled = true;
					}
				}
				break;

				case Key.Back:
				case Key.Return:
				case Key.Escape:
				{
					// A missing or read-only document returns without setting Handled, so these
					// keys propagate instead of being swallowed.
					if ( document == null || document.IsReadOnly )
						return;

					// Each key becomes a one-character string so ProcessText can treat it like
					// typed text. For Return, ProcessText replaces this CR LF pair with the
					// document's own NewLineSequence.
					string insertionStr = "";

					if ( e.Key == Key.Return )
						insertionStr = "\r\n";
					else if ( e.Key == Key.Escape )
						insertionStr = (new string(this.ESCAPECHAR, 1));
					else if ( e.Key == Key.Back )
						insertionStr = (new string('\b', 1));

					// The result of ProcessText is ignored here; the key is marked handled either
					// way, including Escape, for which ProcessText returns false.
					this.ProcessText( insertionStr );

					e.Handled = true;
				}
				break;

				case Key.Insert:
				{
					if ( PresentationUtilities.IsModifierPressed( ModifierKeys.Shift ) && document != null )
					{
						selectionManager.Paste();
						e.Handled = true;
					}
					else if ( PresentationUtilities.IsModifierPressed( ModifierKeys.Control ) && document != null )
					{
						selectionManager.Copy();
						e.Handled = true;
					}
					else
					{
						// Insert with neither Shift nor Ctrl flips the overwrite mode that
						// ProcessText reads to choose InsertTextHelper or ReplaceTextHelper.
						// Handled is not set in this branch.
						editor.TextUpdateMode = ( editor.TextUpdateMode == EditorDocumentViewTextUpdateMode.Insert ) ? EditorDocumentViewTextUpdateMode.Replace : EditorDocumentViewTextUpdateMode.Insert;
					}
				}
				break;

				case Key.Up:
				case Key.Down:
				{
					// Shift extends the selection, no modifier moves the caret, and Ctrl scrolls
					// the view by one line. Any other combination does nothing, but Handled is
					// still set below.
					if ( e.Key == Key.Up )
					{
						if ( PresentationUtilities.IsModifierPressed( ModifierKeys.Shift ) )
						{
							selectionManager.SelectUp();
						}
						else if ( PresentationUtilities.IsModifierPressed( ModifierKeys.None ) )
						{
							selectionManager.MoveUp();
						}
						else if ( PresentationUtilities.IsModifierPressed( ModifierKeys.Control ) )
						{
							this.ProcessCtrlUpDownHelper( true, documentView, document, caret );
						}
					}
					else
					{
						if ( PresentationUtilities.IsModifierPressed( ModifierKeys.Shift ) )
						{
							selectionManager.SelectDown();
						}
						else if ( PresentationUtilities.IsModifierPressed( ModifierKeys.None ) )
						{
							selectionManager.MoveDown();
						}
						else if ( PresentationUtilities.IsModifierPressed( ModifierKeys.Control ) )
						{
							this.ProcessCtrlUpDownHelper( false, documentView, document, caret );
						}
					}
					e.Handled = true;
				}
				break;

				case Key.Left:
				case Key.Right:
				{
					// The flags are tested in the order ctrl, shift, shiftCtrl, and the first true
					// one wins; with none true, the caret moves one character.
					bool ctrl = PresentationUtilities.IsModifierPressed( ModifierKeys.Control );

					bool shift = PresentationUtilities.IsModifierPressed( ModifierKeys.Shift );

					bool shiftCtrl = PresentationUtilities.IsModifierPressed( ModifierKeys.Control | ModifierKeys.Shift );

					if ( e.Key == Key.Left )
					{
						if ( ctrl )
						{
							selectionManager.MoveToPreviousWord();
						}
						else if ( shift )
						{
							selectionManager.SelectPreviousCharacter();
						}
						else if ( shiftCtrl )
						{
							selectionManager.SelectPreviousWord();
						}
						else
						{
							selectionManager.MoveToPreviousCharacter();
						}
					}
					else
					{
						if ( ctrl )
						{
							selectionManager.MoveToNextWord();
						}
						else if ( shift )
						{
							selectionManager.SelectNextCharacter();
						}
						else if ( shiftCtrl )
						{
							selectionManager.SelectNextWord();
						}
						else
						{
							selectionManager.MoveToNextCharacter();
						}
					}
					e.Handled = true;
				}
				break;

				case Key.Prior:
				case Key.Next:
				{
					bool ctrl = PresentationUtilities.IsModifierPressed( ModifierKeys.Control );

					bool shift = PresentationUtilities.IsModifierPressed( ModifierKeys.Shift );

					bool shiftCtrl = PresentationUtilities.IsModifierPressed( ModifierKeys.Control | ModifierKeys.Shift );

					// Page keys test shift before ctrl, the reverse of the arrow keys; with no
					// match the caret moves a full page.
					if ( e.Key == Key.Prior )
					{
						if ( shift )
						{
							selectionManager.SelectPageUp();
						}
						else if ( ctrl )
						{
							selectionManager.MoveToTopOfPage();
						}
						else if ( shiftCtrl )
						{
							selectionManager.SelectToTopOfPage();
						}
						else
						{
							selectionManager.MovePageUp();
						}
					}
					else
					{
						if ( shift )
						{
							selectionManager.SelectPageDown();
						}
						else if ( ctrl )
						{
							selectionManager.MoveToBottomOfPage();
						}
						else if ( shiftCtrl )
						{
							selectionManager.SelectToBottomOfPage();
						}
						else
						{
							selectionManager.MovePageDown();
						}
					}
					e.Handled = true;
				}
				break;

				case Key.Delete:
				{
					if ( document == null || document.IsReadOnly )
						return;

					// No modifier deletes the character at the caret, and Ctrl deletes to the end
					// of the current word. Other combinations delete nothing but still mark the
					// key handled.
					if ( PresentationUtilities.IsModifierPressed( ModifierKeys.None ) )
					{
						selectionManager.DeleteCurrentCharacter();
					}
					else if ( PresentationUtilities.IsModifierPressed( ModifierKeys.Control ) )
					{
						selectionManager.DeleteToEndOfCurrentWord();
					}
					e.Handled = true;
				}
				break;

				case Key.Home:
				{
					bool ctrl = PresentationUtilities.IsModifierPressed( ModifierKeys.Control );

					bool shift = PresentationUtilities.IsModifierPressed( ModifierKeys.Shift );
					
					bool shiftCtrl = PresentationUtilities.IsModifierPressed( ModifierKeys.Control | ModifierKeys.Shift );

					// The modifiers are read first, but the document is required before anything
					// moves, because the smart-Home logic needs its current snapshot.
					if ( document == null )
						return;

					TextDocumentSnapshot currentSnapshot = document.CurrentSnapshot;

					if ( ctrl )
					{
						selectionManager.MoveToStartOfDocument();
					}
					else
					{
						// Smart Home alternates between two targets. For the line "    foo" the
						// first non-whitespace character is at 4: from 7 the caret goes to 4, from
						// 4 it goes to the line start, and from 0 it goes back to 4.
						TextLocation nonWhitespaceLocation = SyntaxEditorUtilities.GetLocationOfFirstNonWhitespaceTokenOnLine(currentSnapshot, caret.TextLocation.Line);
						if (shift)
						{
							if (caret.TextLocation.Character == nonWhitespaceLocation.Character)
								selectionManager.SelectToStartOfLine();
							else
								selectionManager.SelectToFirstNonWhitespaceOnLine();
						}
						else if (shiftCtrl)
						{
							selectionManager.SelectToStartOfDocument();
						}
						else
						{
							// A plain Home collapses any selection first, so the caret moves
							// instead of extending the selection.
							if ( selectionManager.SelectionLength > 0 )
								selectionManager.CancelCurrentSelection(true);
						
							if (caret.TextLocation.Character == nonWhitespaceLocation.Character)
								selectionManager.MoveToStartOfLine();
							else
								selectionManager.MoveToFirstNonWhitespaceOnLine();
						}
					}
					e.Handled = true;
				}
				break;

				case Key.End:
				{
					bool ctrl = PresentationUtilities.IsModifierPressed( ModifierKeys.Control );

					bool shift = PresentationUtilities.IsModifierPressed( ModifierKeys.Shift );

					bool shiftCtrl = PresentationUtilities.IsModifierPressed( ModifierKeys.Control | ModifierKeys.Shift );

					// Ctrl alone collapses the selection and jumps to the document end, and Shift
					// alone extends to the line end. Every other combination collapses the
					// selection first; then Ctrl+Shift selects to the document end and anything
					// else moves to the line end.
					if ( ctrl && !shift )
					{
						if ( selectionManager.SelectionLength > 0 )
							selectionManager.CancelCurrentSelection(false);
						
						selectionManager.MoveToEndOfDocument();
					}
					else if ( !ctrl && shift )
					{
						selectionManager.SelectToEndOfLine();
					}
					else
					{
						if ( selectionManager.SelectionLength > 0 )
							selectionManager.CancelCurrentSelection(false);

						if ( shiftCtrl )
						{
							selectionManager.SelectToEndOfDocument();
						}
						else
						{
							selectionManager.MoveToEndOfLine();
						}
					}

					e.Handled = true;
				}
				break;

				case Key.Tab:
				{
					if ( document == null || document.IsReadOnly )
						return;

					// If the editor does not accept tabs, ProcessText returns false and the key
					// stays unhandled, so focus navigation can still use Tab.
					e.Handled =  this.ProcessText(new string(new char[]{this.TABCHAR}));
				}
				break;

				case Key.V:
				{
					if ( PresentationUtilities.IsModifierPressed( ModifierKeys.Control ) && document != null )
					{
						selectionManager.Paste();
						e.Handled = true;
					}
				}
				break;

				case Key.C:
				{
					if ( PresentationUtilities.IsModifierPressed( ModifierKeys.Control ) && document != null )
					{
						selectionManager.Copy();
						e.Handled = true;
					}
				}
				break;

				case Key.X:
				{
					if ( PresentationUtilities.IsModifierPressed( ModifierKeys.Control ) && document != null )
					{
						selectionManager.Cut();
						e.Handled = true;
					}
				}
				break;

				case Key.Z:
				{
					// Undo and Redo are refused on a read-only document, before any modifier is
					// checked.
					if ( document == null || document.IsReadOnly )
						return;

					if ( PresentationUtilities.IsModifierPressed( ModifierKeys.Control ) && document != null )
					{
						selectionManager.Undo();
						e.Handled = true;
					}
				}
				break;

				case Key.Y:
				{
					if ( document == null || document.IsReadOnly )
						return;

					if ( PresentationUtilities.IsModifierPressed( ModifierKeys.Control ) && document != null )
					{
						selectionManager.Redo();
						e.Handled = true;
					}
				}
				break;

				case Key.U:
				{
					if ( document == null || document.IsReadOnly )
						return;

					bool ctrl = PresentationUtilities.IsModifierPressed( ModifierKeys.Control );

					bool ctrlShift = PresentationUtilities.IsModifierPressed( ModifierKeys.Control | ModifierKeys.Shift );

					// Ctrl+U lowercases the selection and Ctrl+Shift+U uppercases it; ctrl is
					// tested first.
					if ( ctrl )
					{
						selectionManager.ConvertToLowercase();
						e.Handled = true;
					}
					else if ( ctrlShift )
					{
						selectionManager.ConvertToUppercase();
						e.Handled = true;
					}
				}
				break;
			}
		}
		#endregion // OnKeyDown

		#region OnTextInput
		/// <summary>
		/// Reports the text as handled only when the string overload consumed it.
		/// </summary>
		internal void OnTextInput( ref TextCompositionEventArgs e )
		{
			e.Handled = this.OnTextInput( e.Text );
		}
		#endregion // OnTextInput

		#region OnTextInput (string)
		/// <summary>
		/// Returns false in design mode, for null or empty text, or when there is no document or it
		/// is read-only. It also returns false for a tab arriving within 100 ticks of the view
		/// receiving focus. Otherwise it returns the result of ProcessText.
		/// </summary>
		internal bool OnTextInput( string text )
		{
			XamSyntaxEditor editor = this.SyntaxEditor;

			if (DesignerProperties.GetIsInDesignMode(editor))
				return false;
			
			TextDocument document = editor.Document;
			if ( string.IsNullOrEmpty(text) || document == null || document.IsReadOnly )
				return false;

			// If the user hits the tab key while the view is getting the focus bail out and don't
			// insert a tab character(s).
			if (text == "\t" && Math.Abs(Environment.TickCount - this.DocumentView.Presenter.LastGotFocusTickCount) < 100)
				return false;

			return this.ProcessText(text);
		}
		#endregion // OnTextInput

		#endregion // Private/Internal Methods

		#region Private Methods

		#region GetColumnFromCharacterOffset
		/// <summary>
		/// Returns the visual column just after the character at characterOffset, counting tabs as
		/// jumps to the next multiple of TabExtent. With TabExtent 4, text "a\tb" and offset 1: 'a'
		/// gives column 1 and the tab jumps to 4, so the result is 4. An offset of -1 skips the
		/// loop and returns 0, and the offset must be below text.Length.
		/// </summary>
		private int GetColumnFromCharacterOffset( string text, int characterOffset )
		{
			int tabExtent = this.DocumentView.Document.TabExtent;
			int totalLength = text.Length;
			int currentColumn = 0;
			for ( int i = 0; i <= characterOffset; ++i )
				if ( text[i] == TABCHAR )
				{
					// Both branches yield the same stop: tabExtent - currentColumn equals
					// tabExtent - currentColumn % tabExtent whenever currentColumn is below
					// tabExtent.
					if ( currentColumn < tabExtent )
						currentColumn += tabExtent - currentColumn; // Move to first tab position
					else
						currentColumn += tabExtent - currentColumn % tabExtent; // Move to next tab position
				}
					else ++currentColumn;
			return currentColumn;
		}
		#endregion // GetColumnFromCharacterOffset

		#region ProcessCtrlUpDownHelper
		/// <summary>
		/// The scroll runs now, but the new first and last visible line numbers are only known
		/// after layout. The caret check is therefore deferred to the next LayoutChanged event.
		/// </summary>
		private void ProcessCtrlUpDownHelper( bool up, EditorDocumentView documentView, TextDocument document, Caret caret )
		{
			// Scroll by a single line
			if ( up )
				documentView.ScrollManager.ScrollLineUp();
			else
				documentView.ScrollManager.ScrollLineDown();

			// Ensure caret position is still visible
			EventHandler<DocumentViewLayoutChangedEventArgs> layoutChanged = null;
			// layoutChanged is declared before it is assigned so the anonymous method can refer to
			// itself and unsubscribe, which makes it run for exactly one layout pass.
			layoutChanged = delegate ( object sender, DocumentViewLayoutChangedEventArgs args )
			{
				// Get translated snapshot point, with position preferences preserved
				SnapshotPoint location = caret.SnapshotPoint.TranslateTo( document.CurrentSnapshot, PointTrackingMode.ToPreviousSnapshot );
				// The caret point may belong to an older snapshot, so it is translated to the
				// current one before its line is compared with the visible range.
				TextLocation translatedLocation = location.GetTextLocation();

				// If the caret is now above the first visible line, move it to the first visible line
				if ( translatedLocation.Line < documentView.FirstVisibleLineNumber )
				{
					if ( documentView.SelectionManager.SelectionLength > 0 )
						documentView.SelectionManager.CancelCurrentSelection(true);

					// The caret is placed on the first visible line at its preferred column,
					// checked against the current snapshot, after any selection is cancelled, so
					// the caret moves instead of extending the selection.
					caret.SetSnapshotPoint( SyntaxEditorUtilities.EnsureTextLocationIsValid( document.CurrentSnapshot, new TextLocation( documentView.FirstVisibleLineNumber, caret.PreferredCharacterPosition ) ), true );
				}
				// If the caret is now below the last visible line, move it to the last visible line
				else if ( translatedLocation.Line > documentView.LastVisibleLineNumber )
				{
					if ( documentView.SelectionManager.SelectionLength > 0 )
						documentView.SelectionManager.CancelCurrentSelection(true);

					caret.SetSnapshotPoint( SyntaxEditorUtilities.EnsureTextLocationIsValid( document.CurrentSnapshot, new TextLocation( documentView.LastVisibleLineNumber, caret.PreferredCharacterPosition ) ), true );
				}

				// De-register this event handler
				documentView.LayoutChanged -= layoutChanged;
			};

			// Register to be notified when the layout has changed
			documentView.LayoutChanged += layoutChanged;
		}
		#endregion // ProcessCtrlUpDownHelper

		#region ProcessShiftTabHelper
		/// <summary>
		/// Shift+Tab without a selection removes the run of tabs and spaces directly left of the
		/// caret, back to the previous tab stop. With TabExtent 4 and caret at 6 in "      x", it
		/// removes offsets 5 and 4, then stops because the column after offset 3 is 4, which leaves
		/// "    x".
		/// </summary>
		private void ProcessShiftTabHelper( EditorDocumentView documentView, TextDocument document, Caret caret, SnapshotLineInfo lineInfo )
		{
			int tabExtent = document.TabExtent;

			// Determine current position in document
			int characterOffsetInLine = caret.SnapshotPoint.GetTextLocation().Character;
			string lineText = lineInfo.GetText(false);
			int charactersToRemove = 0;
			int lastCharToRemove = characterOffsetInLine - 1;
			int startCharToRemove = 0;
			GetColumnFromCharacterOffset( lineText, lastCharToRemove );
			bool stopProcessing = false;
			// The scan also ends at the first non-whitespace character or at the start of the
			// line.
			while ( lastCharToRemove >= 0 && !stopProcessing )
			{
				char c = lineText[ lastCharToRemove ];
				if ( c == TABCHAR )
				{
					charactersToRemove++;
					startCharToRemove = lastCharToRemove;
					lastCharToRemove--;
				}
				else if ( c == SPACECHAR )
				{
					charactersToRemove++;
					startCharToRemove = lastCharToRemove;
					lastCharToRemove--;
				}
				else
					break;

				// When lastCharToRemove reaches -1, GetColumnFromCharacterOffset returns 0, and 0
				// % tabExtent is 0, so the loop also stops at the line start.
				stopProcessing = this.GetColumnFromCharacterOffset( lineText, lastCharToRemove ) % tabExtent == 0;
			}

			if ( charactersToRemove > 0 )
			{
				// The removal is an empty-string replacement at the absolute document offset,
				// which is the line's OverallOffset plus the leftmost removed index.
				SyntaxEditorUtilities.ReplaceTextHelper( documentView, document, caret.SnapshotPoint, "", lineInfo.OverallOffset + startCharToRemove, charactersToRemove );
			}
		}
		#endregion // ProcessShiftTabHelper

		#region ProcessText
		/// <summary>
		/// Returns true when the text was consumed: printable text, a newline, a tab the editor
		/// accepts, or a backspace. Escape and other characters return false.
		/// </summary>
		private bool ProcessText( string text )
		{
			EditorDocumentView documentView	= this.DocumentView;

			Caret caret = documentView.Caret;

			XamSyntaxEditor editor = this.SyntaxEditor;
			TextDocument document = editor.Document;

			// Cache caret position
			caret.SetSnapshotPoint( caret.SnapshotPoint.TranslateTo( document.CurrentSnapshot, PointTrackingMode.ToPreviousSnapshot ), false );
			TextLocation currentLocation = caret.TextLocation;
			SnapshotLineInfo currentLine = document.CurrentSnapshot.LineFromIndex( currentLocation.Line );

			// Transform newline sequences to appropriate binding
			bool isControlCharacter = false;
			// Any single line-break form becomes the document's newline sequence.
			// isControlCharacter then allows the Ctrl+Enter variants and the horizontal-offset
			// reset below.
			if ( text == "\r" || text == "\n" || text == "\r\n" || text == "\n\r" )
			{
				text = TextDocumentUtilities.GetNewLineChars( document.NewLineSequence );
				isControlCharacter = true;
			}
			// Only the first character decides the branch, and the text must be non-empty; both
			// callers guarantee this.
			char key = text[0];

			bool ctrl = isControlCharacter && PresentationUtilities.IsModifierPressed( ModifierKeys.Control );

			bool ctrlShift = isControlCharacter && PresentationUtilities.IsModifierPressed( ModifierKeys.Control | ModifierKeys.Shift );

			if ( Char.IsLetterOrDigit( key ) || Char.IsPunctuation( key ) || Char.IsSeparator( key ) || Char.IsSymbol( key ) || isControlCharacter || ( key == this.TABCHAR && editor.AcceptsTab ) )
			{
				// With a selection, Tab indents or outdents every line the selection spans, and
				// other text replaces the selection. Ctrl+Enter and Ctrl+Shift+Enter skip this
				// branch and cancel the selection instead.
				if ( documentView.SelectionManager.SelectionLength > 0 && !ctrl && !ctrlShift )
				{
					// Handler Tab characters specially
					if ( key == this.TABCHAR )
					{
						ViewSelectionManager selectionManager = documentView.SelectionManager;
						if ( PresentationUtilities.IsModifierPressed( ModifierKeys.Shift ) )
							document.OutdentLines( selectionManager.SelectionStartNormalized.GetTextLocation().Line, selectionManager.TotalLinesSpannedBySelection );
						else
						{
							// The view's indenting flag is set only for the duration of
							// IndentLines and is reset in finally, even if indenting throws.
							documentView.IsLineIndentingInProgress = true;
							try { document.IndentLines( selectionManager.SelectionStartNormalized.GetTextLocation().Line, selectionManager.TotalLinesSpannedBySelection ); }
							finally { documentView.IsLineIndentingInProgress = false; }
						}
					}
					else
					{
						// OnTextInput will be called for character input while there is a selection. Use it to replace selection with typed text.
						documentView.SelectionManager.SelectedText = text;
					}
				}
				else
				{
					if ( key == this.TABCHAR )
					{
						if ( PresentationUtilities.IsModifierPressed( ModifierKeys.Shift ) )
						{
							this.ProcessShiftTabHelper( documentView, document, caret, currentLine );
						}
							else if ( document.TabEntryBehavior == TabEntryBehavior.InsertTabIntelligently )
							{
								// Inserts spaces up to the next tab stop, based on the caret's
								// character offset. With TabExtent 4, offset 6 gives 4 - 6 % 4 = 2
								// spaces, offset 2 gives 2 spaces, and offset 8 gives 4 spaces.
								int tabExtent = document.TabExtent;
								int charLoc = caret.SnapshotPoint.GetTextLocation().Character;
								int charsCountToAdd = 0;
								if ( charLoc < tabExtent )
									charsCountToAdd = tabExtent - charLoc;
								else
									charsCountToAdd = tabExtent - charLoc % tabExtent;
								

								// In Replace mode the spaces overwrite one character at the caret
								// instead of being inserted.
								if ( editor.TextUpdateMode == EditorDocumentViewTextUpdateMode.Insert )
									SyntaxEditorUtilities.InsertTextHelper( documentView, document, caret.SnapshotPoint, "".PadRight(charsCountToAdd), currentLine.OverallOffset + currentLocation.Character );
								else
									SyntaxEditorUtilities.ReplaceTextHelper( documentView, document, caret.SnapshotPoint, "".PadRight(charsCountToAdd), currentLine.OverallOffset + currentLocation.Character, 1 );
							}
							else if ( editor.TextUpdateMode == EditorDocumentViewTextUpdateMode.Insert )
							{
								SyntaxEditorUtilities.InsertTextHelper( documentView, document, caret.SnapshotPoint, text, currentLine.OverallOffset + currentLocation.Character );
							}
							else
							{
								SyntaxEditorUtilities.ReplaceTextHelper( documentView, document, caret.SnapshotPoint, text, currentLine.OverallOffset + currentLocation.Character, 1 );
							}
					}
					else if ( ctrlShift || ctrl )
					{
						// Ctrl+Enter and Ctrl+Shift+Enter drop any selection, then open a blank
						// line without splitting the current one.
						documentView.SelectionManager.CancelCurrentSelection(true);

						// The newline goes in at the start of the current line. The caret is then
						// set to column 0 of the line above where the caret ends up after the
						// insert, which is the new blank line.
						if ( ctrl ) // Ctrl-Enter
						{
							SyntaxEditorUtilities.InsertTextHelper( documentView, document, caret.SnapshotPoint, text, currentLine.OverallOffset );
							TextLocation newLoc = new TextLocation( caret.TextLocation.Line - 1, 0 );
							newLoc = SyntaxEditorUtilities.EnsureTextLocationIsValid( document.CurrentSnapshot, newLoc );
							caret.SetSnapshotPoint( newLoc , true );
						}
						else // Ctrl-Shift Enter
						{
							// Ctrl+Shift+Enter appends the newline at the end of the current line
							// and puts the caret at column 0 of the following line.
							SyntaxEditorUtilities.InsertTextHelper( documentView, document, caret.SnapshotPoint, text, currentLine.OverallOffset + currentLine.Length );
							TextLocation newLoc = new TextLocation( caret.TextLocation.Line + 1, 0 );
							newLoc = SyntaxEditorUtilities.EnsureTextLocationIsValid( document.CurrentSnapshot, newLoc );
							caret.SetSnapshotPoint( newLoc , true );
						}
					}
					else if ( editor.TextUpdateMode == EditorDocumentViewTextUpdateMode.Insert )
					{
						SyntaxEditorUtilities.InsertTextHelper( documentView, document, caret.SnapshotPoint, text, currentLine.OverallOffset + currentLocation.Character );
					}
					else
					{
						SyntaxEditorUtilities.ReplaceTextHelper( documentView, document, caret.SnapshotPoint, text, currentLine.OverallOffset + currentLocation.Character, 1 );
					}
				}

				// Normalize line offset so long lines don't go off the screen to the right
				if ( isControlCharacter )
				{
					// Reset 
					documentView.HorizontalLineOffset = 0;
				}

				// Before returning, consumed newline input also resets HorizontalLineOffset to 0,
				// so the view scrolls back to the left edge.
				return true;
			}
			else if ( key == '\b' )
			{
				// No modifiers deletes the previous character, and Ctrl alone deletes to the start
				// of the current word. Any other combination deletes nothing, yet true is still
				// returned.
				if ( PresentationUtilities.IsModifierPressed( ModifierKeys.None, ModifierKeys.None ) )
				{
					documentView.SelectionManager.DeletePreviousCharacter();
				}
				else if ( PresentationUtilities.IsModifierPressed( ModifierKeys.Control, ModifierKeys.None ))
				{
					documentView.SelectionManager.DeleteToBeginningOfCurrentWord();
				}
				return true;
			}
			else if ( key == this.ESCAPECHAR )
			{
				// Escape first cancels an in-progress selection drag. Only when no drag is active
				// does it clear the selection.
				if ( editor.SelectionDragManager.IsDragInProgress )
					editor.SelectionDragManager.CancelDrag();
				else if ( documentView.SelectionManager.SelectionLength > 0 )
					documentView.SelectionManager.CancelCurrentSelection(true);
			}

			return false;
		}
		#endregion // ProcessText

		#endregion // Private Methods

		#region Properties

		#region Private/Internal Properties

		/// <summary>
		/// Set once by the constructor; the editor is always the view's own SyntaxEditor.
		/// </summary>
		private EditorDocumentView DocumentView
		{
			get;
			set;
		}

		private XamSyntaxEditor SyntaxEditor
		{
			get;
			set;
		}

		#endregion // Private/Internal Properties

		#endregion // Properties

		#region Constructor

		/// <summary>
		/// Both the view and its editor must be non-null, because every handler method dereferences
		/// them without further checks.
		/// </summary>
		internal ViewKeyboardHandler( EditorDocumentView documentView )
		{
			CoreUtilities.ValidateNotNull( documentView, "documentView" );
			CoreUtilities.ValidateNotNull( documentView.SyntaxEditor, "documentView.SyntaxEditor" );

			this.DocumentView = documentView;
			this.SyntaxEditor = documentView.SyntaxEditor;
		}

		#endregion // Constructor

		#region Fields

		/// <summary>
		/// The characters ProcessText compares against typed text. ESCAPECHAR is also the character
		/// OnKeyDown builds for the Escape key.
		/// </summary>
		private readonly char TABCHAR		= '\t';
		private readonly char ESCAPECHAR	= (char) 0x1b;
		private readonly char SPACECHAR		= ' ';

		#endregion // Fields
	}
} // Infragistics.Controls.Editors
