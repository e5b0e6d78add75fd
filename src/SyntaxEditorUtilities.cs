/*
 * Static helpers for a syntax editor that works on snapshots of a tokenized text document. They
 * convert between line/character locations and absolute offsets, clamp locations and snapshot
 * points into range, move a caret by word or token, expand tabs, and compute tab-aware display
 * columns. Several location helpers pass out-of-range input through EnsureTextLocationIsValid,
 * which falls back to GetLastValidTextLocation. Word navigation classifies each character with
 * GetCharacterType and reads characters and tokens on either side of a cursor offset through the
 * extension methods at the end. The insert and replace helpers set the view's post-layout flags,
 * edit the document, attach an undo callback to the newest undo unit and report the commit.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Windows;
using System.Globalization;
using Infragistics.Documents.Parsing;
using Infragistics.Documents.Lexing;
using Infragistics.Documents.Tagging;
using Infragistics.Controls.Editors.Primitives;
using Infragistics.Documents;


namespace Infragistics.Controls.Editors
{
    internal static class SyntaxEditorUtilities
    {
        #region Regex Stuff
        
        /// <summary>
        /// Each thread gets its own copy of this field, starting as null, so the lazy creation
        /// below runs once per thread without locking and no Regex instance is shared between
        /// threads.
        /// </summary>
        [ThreadStatic]
        private static Regex s_regex;

        /// <summary>
        /// Lazily built regex that matches a single non-whitespace character. It is created through
        /// Utilities.CreateRegexCompiled on the first read in each thread and reused after that.
        /// </summary>
        private static Regex CompiledRegex
        {
            get
            {
                if (s_regex == null)
                {

                    s_regex = Utilities.CreateRegexCompiled("[^\\s]", RegexOptions.None);
                }
                return s_regex;
            }
        }
        #endregion

        #region ExpandTabs
        /// <summary>
        /// Replaces every tab with enough spaces to reach the next tab stop. startCharPos is the
        /// column at which sourceText begins, so tab stops are measured from the start of the full
        /// line rather than from the start of this fragment.
        /// </summary>
        internal static string ExpandTabs(string sourceText, int startCharPos, int tabSize, bool initialTabsOnly)
        {
            Regex regex;                
            int location;               
            int charPosition;           
            StringBuilder sb;           
            
            Match match;                

            // The extra 3 * tabSize is only an initial capacity guess, and the builder grows as
            // needed when there are more tabs.
            sb = new StringBuilder(sourceText.Length + (3 * tabSize));
            location = 0;
            charPosition = 0;

            if (initialTabsOnly == true)
            {
                regex = CompiledRegex;

                match = regex.Match(sourceText);
            }

            while (location < sourceText.Length)
            {
                // Each pass copies the text up to the next tab, pads to the following tab stop and
                // resumes just after the tab. Text after the last tab is copied whole.
                int pos = sourceText.IndexOf("\t", location);
                if (pos == -1)
                {
                    sb.Append(sourceText.Substring(location));
                    break;
                }
                else
                {
                    sb.Append(sourceText, location, pos - location);
                    charPosition += pos - location;

                    // Distance to the next multiple of tabSize. For example, with tabSize 4,
                    // startCharPos 0 and "ab\tc", charPosition is 2, so 2 spaces are added and the
                    // result is "ab  c". With startCharPos 1, only 1 space is added. A tab that
                    // already sits on a tab stop gets a full tabSize of spaces.
                    int spaceCount = tabSize - ((startCharPos + charPosition) % tabSize);
                    sb.Append("".PadRight(spaceCount));
                    charPosition += spaceCount;
                    location = pos + 1;
                    continue;
                }
            }

            
            return sb.ToString();
        }
        #endregion

        #region EnsureTextLocationIsValid
        /// <summary>
        /// Returns a location that can safely be turned into an offset. A character past the line's
        /// visible text is pulled back to just before the line break. A line past the last line, or
        /// an offset beyond the snapshot's length, is replaced by the end of the document.
        /// </summary>
        internal static TextLocation EnsureTextLocationIsValid(TextDocumentSnapshot snapshot, TextLocation location)
        {
            if (location.Line < snapshot.LineCount)
            {
                // Check the character. We want it at the end of the line, not after the newline (if there is one)
                SnapshotLineInfo lineInfo = snapshot.LineFromIndex(location.Line);
                // The last token on a line carries that line's break characters. Subtracting its
                // NewLineCharCount gives the number of characters a caret may stand after.
                Token lastToken = lineInfo.GetTokenAtIndex(lineInfo.TokenCount - 1, true);
                int charCountMinusNewLines = lineInfo.Length - lastToken.LexerToken.NewLineCharCount;

                if (location.Character >= charCountMinusNewLines)
                {
                    // For a line "abc\r\n", which has length 5 and 2 newline characters, character
                    // 7 becomes 3. Math.Max keeps the value from going negative.
                    location = new TextLocation(location.Line, Math.Max(0, charCountMinusNewLines));
                }
            }

            // Work out if our position occurs on an invalid text location
            bool valid = true;

            // Callers can ask for the line just past the last line, so that case maps to the
            // document's end instead of failing in LineFromIndex.
            if (location.Line > (snapshot.LineCount - 1))
            {
                // Sometimes callers will request a line which is actually the last line in the file, 
                // plus one (+1). This whole valid text location idea was put in place to fix the issue 
                // (bug #79004) where the character count would be greater than the line count.
                valid = false;
            }
            else
            {
                SnapshotLineInfo lineInfo = snapshot.LineFromIndex(location.Line);
                // This check also catches a character index that stays past the end when the line
                // is the last one and has no line break to subtract.
                int offsetOfOurLocation = lineInfo.OverallOffset + location.Character;

                // Just make sure our line isn't pointing towards nothing ("\r\n")
                if (offsetOfOurLocation > snapshot.Length)
                {
                    valid = false;
                }
            }

            // It wasn't valid, so we'll get the last valid text position.
            if (!valid)
            {
                return GetLastValidTextLocation(snapshot);
            }

            return location;
        } 
        #endregion

        #region GetAdjacentTokenOrWordLocation
        /// <summary>
        /// Moves from location to the next word or token boundary in the chosen direction and never
        /// crosses a line start or a line's text end. Each character is typed with
        /// GetCharacterType. The scan stops where the type changes into word or punctuation
        /// (forward) or out of word or punctuation (backward), or where two adjacent word or
        /// punctuation characters belong to different tokens. The location of the stopping offset i
        /// is returned.
        /// </summary>
        internal static TextLocation GetAdjacentTokenOrWordLocation(TextDocumentSnapshot snapshot, TextLocation location, bool lookForward)
		{
            SnapshotLineInfo lineInfo;
            int absoluteOffset;
			int endOffset;
            int i;
            CharacterType baseCharType, theSubsequentCharType;
            char theChar;

            absoluteOffset = snapshot.OffsetFromLocation(location);

            if (lookForward)
            {
                endOffset = snapshot.Length;

                
                // A caret already at the document's end, or at offset 0 in the backward branch,
                // has nowhere to go, so the location is returned unchanged.
                if (absoluteOffset == endOffset)
                {
                    
                    return location;
                }

                theChar = snapshot.GetCharacterToRightOfCursor(absoluteOffset);
                baseCharType = GetCharacterType(theChar);

                // Example: in "foo  bar" with the caret at 0, the scan passes over "foo" and the
                // spaces, because a change into whitespace does not stop it. It stops at 5 on 'b'
                // and returns the start of the next word. If the loop runs to the end of the
                // document, i equals endOffset.
                for (i = absoluteOffset + 1; i < endOffset; i++)
                {
                    lineInfo = snapshot.LineFromOffset(i);

                    theChar = snapshot.GetCharacterToRightOfCursor(i);
                    theSubsequentCharType = GetCharacterType(theChar);

                    
                    // A line's OverallOffset plus TextLength is the offset where its text ends, so
                    // the forward move stops there rather than stepping over the line break.
                    if (lineInfo.OverallOffset + lineInfo.TextLength == i)
                    {
                        
                        break;
                    }

                    if (theSubsequentCharType != baseCharType)
                    {
                        // Moving forward, the scan stops on the first word or punctuation
                        // character of a new run, which leaves the caret at the start of the next
                        // word.
                        if (IsWordOrPunctuation(theSubsequentCharType))
                        {
                            break;
                        }
                    }

                    if (IsWordOrPunctuation(theSubsequentCharType) && IsWordOrPunctuation(baseCharType))
                    {
                        // The scan also stops between characters of the same kind when a token
                        // starts at i. For example, two adjacent operator tokens are treated as
                        // separate stops.
                        Token token = snapshot.GetTokenToRightOfCursor(i);
                        if (token.OverallOffset == i)
                        {
                            break;
                        }
                    }

                    
                    
                    absoluteOffset = i;

                    baseCharType = theSubsequentCharType;
                }
            }
            else
            {
                
                if (absoluteOffset == 0)
                {
                    
                    return location;
                }

                theChar = snapshot.GetCharacterToLeftOfCursor(absoluteOffset);
                baseCharType = GetCharacterType(theChar);

                // Example: in "foo  bar" with the caret at 8, the scan moves left over "bar" and
                // stops at 5, where the character to the left is a space. From 5, it crosses the
                // spaces and "foo" and ends at 0. The loop never tests offset 0 itself, so i
                // reaches 0 only when the loop runs out.
                for (i = absoluteOffset - 1; i > 0; i--)
                {
                    lineInfo = snapshot.LineFromOffset(i);
                    theChar = snapshot.GetCharacterToLeftOfCursor(i);

                    theSubsequentCharType = GetCharacterType(theChar);

                    // Moving backward, the scan never leaves the current line, so the start of the
                    // line is a hard stop.
                    if (lineInfo.OverallOffset == i)
                    {
                        
                        break;
                    }

                    if (theSubsequentCharType != baseCharType)
                    {
                        // Here baseCharType describes the character to the right of i. Leaving a
                        // word or punctuation run is therefore what stops the scan, and the caret
                        // lands on that run's first character.
                        if (IsWordOrPunctuation(baseCharType))
                        {
                            break;
                        }
                    }

                    if (IsWordOrPunctuation(theSubsequentCharType) && IsWordOrPunctuation(baseCharType))
                    {
                        // The scan stops at a token boundary inside a run of word or punctuation
                        // characters, where the token to the left of i ends exactly at i.
                        Token token = snapshot.GetTokenToLeftOfCursor(i);
                        if (token.OverallEnd == i)
                        {
                            break;
                        }
                    }

                    
                    
                    absoluteOffset = i;

                    baseCharType = theSubsequentCharType;
                }
            }                        

            TextLocation absoluteLocation = snapshot.LocationFromOffset(i);
            return absoluteLocation;
        }



        #endregion

        #region GetLocationOfFirstNonWhitespaceTokenOnLine
        /// <summary>
        /// Returns the location of the first non-whitespace token on lineIndex. It returns column 0
        /// when the line does not start with whitespace, or when the seek runs onto a later line
        /// because the line holds only whitespace.
        /// </summary>
        internal static TextLocation GetLocationOfFirstNonWhitespaceTokenOnLine(TextDocumentSnapshot snapshot, int lineIndex)
        {
            TextDocumentSnapshotScanner snapshotScanner;

            snapshotScanner = snapshot.CreateScanner(true);
            TextLocation rowStartLocation = new TextLocation(lineIndex, 0);
            snapshotScanner.CurrentOffset = snapshot.OffsetFromLocation(rowStartLocation);

            // Column 0 is returned at once when the first token on the line is anything other than
            // line whitespace, including a line break on an empty line.
            if (  snapshotScanner.CurrentToken.TerminalSymbol.LanguageElement != LanguageElement.LineWhitespace)
            {
                return  rowStartLocation;
            }

            
            // The seek skips tokens rejected by TokenFilterNoWhitespace, so it can move past the
            // end of this line. That case is caught by the line comparison that follows.
            snapshotScanner.SeekToToken(TokenScanType.Valid, TokenFilterNoWhitespace);

            TextLocation location = snapshot.LocationFromOffset(snapshotScanner.CurrentOffset);
            if (location.Line == rowStartLocation.Line)
            {
                return location;
            }
            else
            {
                return rowStartLocation;
            }
        }
        #endregion

        #region GetSpanOfWordOrTokenAtLocation
        /// <summary>
        /// Chooses a span in this order: the scanner's current word, then its current token, then a
        /// zero-length span at the offset. Word selection therefore takes precedence over token
        /// boundaries.
        /// </summary>
        internal static TextSpan GetSpanOfWordOrTokenAtLocation(TextDocumentSnapshot snapshot, TextLocation location)
        {
            TextSpan textSpan;
            TextDocumentSnapshotScanner snapshotScanner;
            Token? currentToken;

            snapshotScanner = snapshot.CreateScanner(true);
            snapshotScanner.CurrentOffset = snapshot.OffsetFromLocation(location);
            currentToken = snapshotScanner.CurrentToken;

            if (snapshotScanner.CurrentWord != null)
            {
                textSpan = snapshotScanner.CurrentWord.Value.Span.TextSpan;
            }
            else if (currentToken != null)
            {
                textSpan = currentToken.Value.Span;
            }
            else
            {
                textSpan = new TextSpan(snapshotScanner.CurrentOffset, 0);
            }

            return textSpan;
        }
        #endregion

        #region GetTokenAtLocation
        /// <summary>
        /// Places a new scanner at the offset of location and returns the token the scanner reports
        /// there.
        /// </summary>
        internal static Token? GetTokenAtLocation(TextDocumentSnapshot snapshot, TextLocation location)
        {
            TextDocumentSnapshotScanner snapshotScanner;
            Token token;

            snapshotScanner = snapshot.CreateScanner(true);

            snapshotScanner.CurrentOffset = snapshot.OffsetFromLocation(location);


            token = snapshotScanner.CurrentToken;

            return token;
        }
        #endregion

        #region GetWordAtLocation
        /// <summary>
        /// Places a new scanner at the offset of location and returns the scanner's current word,
        /// which may be null when no word is found there.
        /// </summary>
        internal static Word? GetWordAtLocation(TextDocumentSnapshot snapshot, TextLocation location)
        {
            TextDocumentSnapshotScanner snapshotScanner;
            Word? word;

            snapshotScanner = snapshot.CreateScanner(true);

            snapshotScanner.CurrentOffset = snapshot.OffsetFromLocation(location);


            word = snapshotScanner.CurrentWord;

            return word;
        }
        #endregion

        #region NoWhitespaceFilter
        /// <summary>
        /// Used as the predicate for SeekToToken. It accepts every token except line whitespace.
        /// </summary>
        private static bool TokenFilterNoWhitespace(Token token)
        {
            return token.TerminalSymbol.LanguageElement != LanguageElement.LineWhitespace;
        } 
        #endregion

        #region GetLastValidTextLocation
        /// <summary>
        /// Returns the end of the document as a line/character pair. For example, a snapshot of
        /// length 20 whose last line starts at offset 15 gives (last line, 5).
        /// </summary>
        internal static TextLocation GetLastValidTextLocation(TextDocumentSnapshot snapshot)
        {
            int lastSnapshotLineIndex = snapshot.LineCount - 1;
            SnapshotLineInfo lastSnapshotLineInfo = snapshot.LineFromIndex(lastSnapshotLineIndex);

            TextLocation textLocation = new TextLocation(lastSnapshotLineIndex, snapshot.Length - lastSnapshotLineInfo.OverallOffset);

            return textLocation;
        } 
        #endregion

        #region GetTextBetweenSnapshotPoints
        /// <summary>
        /// The result does not depend on argument order: text is read from the lower position for
        /// the absolute distance. For example, positions 10 and 4 give GetText(4, 6). Equal
        /// positions return an empty string.
        /// </summary>
        internal static string GetTextBetweenSnapshotPoints(TextDocumentSnapshot snapshot, SnapshotPoint snapshotPoint1, SnapshotPoint snapshotPoint2)
        {
            int lengthBetweenSnapshotPoints = GetLengthBetweenSnapshotPoints(snapshotPoint1, snapshotPoint2);
            if (lengthBetweenSnapshotPoints == 0)
            {
                return string.Empty;
            }

            if (IsFirstSnapshotPointAfterSecondSnapshotPoint(snapshotPoint1, snapshotPoint2))
            {
                return snapshot.GetText(snapshotPoint2.Position, lengthBetweenSnapshotPoints);
            }
            else
            {
                return snapshot.GetText(snapshotPoint1.Position, lengthBetweenSnapshotPoints);
            }
        } 
        #endregion

        #region GetLengthBetweenSnapshotPoints
        internal static int GetLengthBetweenSnapshotPoints(SnapshotPoint snapshotPoint1, SnapshotPoint snapshotPoint2)
        {
            return Math.Abs(snapshotPoint1.Position - snapshotPoint2.Position);
        } 
        #endregion

        #region NewSnapshotPointFromOldSnapshotPointAddingCharacters
        /// <summary>
        /// Simply shifts the position by charactersToAdd, which may be negative. There is no range
        /// check here; EnsureSnapshotPointIsValid clamps a point to 0..Length.
        /// </summary>
        internal static SnapshotPoint NewSnapshotPointFromOldSnapshotPointAddingCharacters(TextDocumentSnapshot snapshot, SnapshotPoint oldSnapshotPoint, int charactersToAdd)
        {
            return new SnapshotPoint(snapshot, oldSnapshotPoint.Position + charactersToAdd);
        } 
        #endregion

        #region SnapshotPointFromTextLocationAddingLines
        internal static SnapshotPoint SnapshotPointFromTextLocationAddingLines(TextDocumentSnapshot snapshot, TextLocation location, int linesToAdd)
        {
            return SnapshotPoint.FromTextLocation(SyntaxEditorUtilities.EnsureTextLocationIsValid( snapshot, new TextLocation(Math.Max(0, location.Line + linesToAdd), location.Character)) , snapshot);
        } 
        #endregion

        #region IsFirstTextLocationAfterSecondTextLocation
        internal static bool IsFirstTextLocationAfterSecondTextLocation(TextDocumentSnapshot snapshot, TextLocation location1, TextLocation location2)
        {
            SnapshotPoint snapshotPoint1 = SnapshotPoint.FromTextLocation(location1, snapshot);
            SnapshotPoint snapshotPoint2 = SnapshotPoint.FromTextLocation(location2, snapshot);

            return IsFirstSnapshotPointAfterSecondSnapshotPoint(snapshotPoint1, snapshotPoint2);
        } 
        #endregion

        #region IsFirstSnapshotPointAfterSecondSnapshotPoint
        /// <summary>
        /// The comparison is strict, so equal positions return false.
        /// </summary>
        internal static bool IsFirstSnapshotPointAfterSecondSnapshotPoint(SnapshotPoint firstSnapshotPoint, SnapshotPoint secondSnapshotPoint)
        {
            if (firstSnapshotPoint.Position > secondSnapshotPoint.Position)
            {
                return true;
            }
            else
            {
                return false;
            }
        } 
        #endregion

        #region GetString
        internal static string GetString(string name)
        {
            return SR.GetString(name);
        } 
        #endregion

        internal static string GetString(string name, params object[] args)
        {
            return SR.GetString(name, args);
        } 

        #region GetDocumentViewForElement
        /// <summary>
        /// Walks up the visual tree from element to the nearest EditorDocumentViewPresenter. If
        /// none is found, it throws InvalidOperationException with a localized message that names
        /// the element's type.
        /// </summary>
        internal static DocumentViewBase GetDocumentViewForElement(FrameworkElement element)
        {
            EditorDocumentViewPresenter documentViewPresenter = PresentationUtilities.GetVisualAncestor<EditorDocumentViewPresenter>(element, null, null);
            if (documentViewPresenter == null)
            {
                throw new InvalidOperationException(SyntaxEditorUtilities.GetString("LE_EditorDocumentViewPresenterNotFound", element.GetType().Name));
            }
            return documentViewPresenter.DocumentView;
        }
        #endregion

        #region InsertTextHelper
        /// <summary>
        /// Inserts text at offset. Before the edit, it asks the view to scroll the caret line into
        /// view and keep the caret position as preferred after the next layout. When the insert
        /// succeeds, it hooks the newest undo unit and reports the commit.
        /// </summary>
        internal static void InsertTextHelper(EditorDocumentView documentView, TextDocument document, SnapshotPoint caretSnapshotPoint, string text, int offset)
        {
            var position = caretSnapshotPoint;

            documentView.VerifyLineWithCaretIsFullyInViewAfterNextLayout();
            documentView.MakeCaretPositionPreferredAfterNextLayout();
            if (document.Insert(offset, text))
            {
                // The top undo item is taken to be the one just created by this insert. Any other
                // kind of unit yields null and is left alone.
                var undoUnit = document.UndoManager.TopUndoHistoryItem != null ? document.UndoManager.TopUndoHistoryItem.Unit as TextDocumentUndoUnit : null;
                // An ExecuteAction that is already set is not replaced. The callback is given the
                // caret location captured before the edit, together with the view.
                if (undoUnit != null
                    && undoUnit.ExecuteAction == null)
                {
                    var callbackHelper = new UndoCallbackHelper(position.GetTextLocation(), documentView);
                    undoUnit.ExecuteAction = callbackHelper.OnUndoExecuted;
                }

                document.OnInsertReplaceCommitted(text, offset);
            }
        }
        #endregion

        #region LogDebuggerError
        /// <summary>
        /// Writes only when a debugger is attached and logging. Otherwise the message is dropped.
        /// </summary>
        internal static void LogDebuggerError(int level, string category, string message)
        {
            if (Debugger.IsAttached && Debugger.IsLogging())
            {
                Debugger.Log(level, category, message);
            }
        } 
        #endregion

        #region ReplaceTextHelper
        /// <summary>
        /// Replaces length characters at offset with text. The range is first cut at the document's
        /// end, and then each end that falls inside a multi-character line break is widened so that
        /// the break is replaced whole. The view flags, undo hook and commit notification follow
        /// the same pattern as InsertTextHelper.
        /// </summary>
        internal static void ReplaceTextHelper(EditorDocumentView documentView, TextDocument document, SnapshotPoint caretSnapshotPoint, string text, int offset, int length)
        {
            // An overlong range is cut back to the document's end. If that leaves nothing to
            // replace, the method returns without editing.
            if (offset + length > documentView.CurrentSnapshot.Length)
            {
                length = documentView.CurrentSnapshot.Length - offset;
                if (length == 0) return;
            }

            SnapshotLineInfo slineInfo = document.CurrentSnapshot.LineFromOffset(offset);
            int offsetInLine = offset - slineInfo.OverallOffset;
            int endOffset;
            int lineOffset;

            // Finds the token under the start offset. If it carries a line break, tokenEnd and
            // newLineStart bracket the break characters at its end.
            LexerToken lastToken = slineInfo.LineInfo.LineInfoInternal.GetTokenAtOffset(offsetInLine, out lineOffset, out endOffset);

            if (lastToken.NewLineCharCount > 0)
            {
                // Make sure the replace range is expanded to cover the entire line break...
                var tokenEnd = slineInfo.OverallOffset + lineOffset + lastToken.Length;
                var newLineStart = tokenEnd - lastToken.NewLineCharCount;

                // inside the newline...
                while (newLineStart < offset && offset < tokenEnd)
                {
                    offset--;
                    length++;
                }
            }

            var endPosition = offset + length;

            // The end is checked only when it lies before the document's end, because no token can
            // start at Length.
            if (endPosition < document.CurrentSnapshot.Length)
            {
                slineInfo = document.CurrentSnapshot.LineFromOffset(endPosition);
                offsetInLine = endPosition - slineInfo.OverallOffset;

                lastToken = slineInfo.LineInfo.LineInfoInternal.GetTokenAtOffset(offsetInLine, out lineOffset, out endOffset);

                if (lastToken.NewLineCharCount > 0)
                {
                    // Make sure the replace range is expanded to cover the entire line break...
                    var tokenEnd = slineInfo.OverallOffset + lineOffset + lastToken.Length;

                    var newLineStart = tokenEnd - lastToken.NewLineCharCount;

                    // inside the newline...
                    while (newLineStart < endPosition && endPosition < tokenEnd)
                    {
                        endPosition++;
                        length++;
                    }
                }
            }

            var position = caretSnapshotPoint;

            documentView.VerifyLineWithCaretIsFullyInViewAfterNextLayout();
            documentView.MakeCaretPositionPreferredAfterNextLayout();
            var success = document.Replace(text, offset, length);
            if (success)
            {
                // Unlike InsertTextHelper, OnInsertReplaceCommitted runs here only when an undo
                // history item exists.
                if (document.UndoManager.TopUndoHistoryItem != null)
                {
                    var undoUnit = document.UndoManager.TopUndoHistoryItem.Unit as TextDocumentUndoUnit;
                    if (undoUnit != null
                        && undoUnit.ExecuteAction == null)
                    {
                        var callbackHelper = new UndoCallbackHelper(position.GetTextLocation(), documentView);
                        undoUnit.ExecuteAction = callbackHelper.OnUndoExecuted;
                    }

                    document.OnInsertReplaceCommitted(text, offset);
                }
            }
        }
        #endregion

        #region GetNonNanSize
        /// <summary>
        /// Builds a size in which each dimension falls back to defaultSize whenever the preferred
        /// value is NaN or infinite. defaultSize is passed through the CoreUtilities validators
        /// first. For example, preferred (NaN, 30) with default (100, 20) gives (100, 30).
        /// </summary>
        internal static Size GetNonNanSize(Size preferredSize, Size defaultSize)
        {
            CoreUtilities.ValidateIsNotInfinity(defaultSize.Width);
            CoreUtilities.ValidateIsNotNan(defaultSize.Width);

            CoreUtilities.ValidateIsNotInfinity(defaultSize.Height);
            CoreUtilities.ValidateIsNotNan(defaultSize.Height);

            double width = 0;
            double height = 0;

            if (double.IsNaN(preferredSize.Width) || double.IsInfinity(preferredSize.Width))
            {
                width = defaultSize.Width;
            }
            else
            {
                width = preferredSize.Width;
            }


            if (double.IsNaN(preferredSize.Height) || double.IsInfinity(preferredSize.Height))
            {
                height = defaultSize.Height;
            }
            else
            {
                height = preferredSize.Height;
            }



            return new Size(width, height);
        } 
        #endregion

        /// <summary>
        /// Clamps the position into 0..Snapshot.Length. For example, -3 becomes 0 and Length + 5
        /// becomes Length. Length itself is kept, since a caret may sit after the last character.
        /// </summary>
        internal static SnapshotPoint EnsureSnapshotPointIsValid(SnapshotPoint snapshotPoint)
        {
            int position = snapshotPoint.Position;
            if (position < 0)
            {
                position = 0;
            }
            else if (position > snapshotPoint.Snapshot.Length)
            {
                position = snapshotPoint.Snapshot.Length;
            }

            return new SnapshotPoint(snapshotPoint.Snapshot, position);
        }

        /// <summary>
        /// Returns a 1-based display column for a location, where each tab advances to the next tab
        /// stop. Example: with tabSize 4, text "a\tb" and character 3, the 'a' moves the column to
        /// 2, the tab adds 4 - (1 % 4) = 3 to reach 5, and the 'b' gives 6.
        /// </summary>
        internal static int GetDisplayColumnFromTextLocation(TextDocumentSnapshot snapshot, TextLocation textLocation, int tabSize)
        {
            // Multi-line views don't like to be given locations at line+1 x 0 pos, so make sure that they aren't getting this.
            TextLocation location = EnsureTextLocationIsValid(snapshot, textLocation);

            SnapshotLineInfo snapshotLineInfo = snapshot.LineFromIndex(location.Line);
            // The line text is read without its break characters, so the loop stops at the visible
            // text even when location.Character is larger.
            string text = snapshotLineInfo.GetText(false);
            int column = 1;
            for (int index = 0; index < text.Length; index++)
            {
                if (index >= location.Character)
                {
                    break;
                }

                if (text[index] != '\t')
                {
                    column += 1;
                }
                else
                {
                    column += tabSize - ((column - 1) % tabSize);
                }
            }
            return column;
        }

        #region Private Classes/Structures
        /// <summary>
        /// Character classes used only by the word and token navigation above.
        /// </summary>
        private enum CharacterType
        {
            Whitespace,
            Word,
            Punctuation,
            Newline
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Space, tab, CR, LF and underscore are fixed cases, and underscore counts as a word
        /// character. All other characters are classified by Unicode category. Spacing combining
        /// marks count as whitespace, and each half of a surrogate pair counts as a word character.
        /// A category not listed hits a debug failure and is treated as Word.
        /// </summary>
        private static CharacterType GetCharacterType(char character)
        {
            switch (character)
            {
                case '\n':  
                case '\r':
                    return CharacterType.Newline;
                case ' ':
                case '\t':
                    return CharacterType.Whitespace;
                case '_':
                    return CharacterType.Word;
                default:
                    var unicodeCategory = CharUnicodeInfo.GetUnicodeCategory(character);
                    switch (unicodeCategory)
                    {
                        case UnicodeCategory.NonSpacingMark:
                        case UnicodeCategory.EnclosingMark:
                        case UnicodeCategory.ParagraphSeparator:
                        case UnicodeCategory.Control:
                        case UnicodeCategory.Format:
                        case UnicodeCategory.PrivateUse:
                        case UnicodeCategory.ConnectorPunctuation:
                        case UnicodeCategory.DashPunctuation:
                        case UnicodeCategory.OpenPunctuation:
                        case UnicodeCategory.ClosePunctuation:
                        case UnicodeCategory.InitialQuotePunctuation:
                        case UnicodeCategory.FinalQuotePunctuation:
                        case UnicodeCategory.OtherPunctuation:
                        case UnicodeCategory.MathSymbol:
                        case UnicodeCategory.CurrencySymbol:
                        case UnicodeCategory.ModifierSymbol:
                        case UnicodeCategory.OtherSymbol:
                        case UnicodeCategory.OtherNotAssigned:
                            return CharacterType.Punctuation;
                        case UnicodeCategory.LineSeparator:
                            return CharacterType.Newline;
                        case UnicodeCategory.SpacingCombiningMark:  
                        case UnicodeCategory.SpaceSeparator:
                            return CharacterType.Whitespace;
                        case UnicodeCategory.UppercaseLetter:
                        case UnicodeCategory.LowercaseLetter:
                        case UnicodeCategory.TitlecaseLetter:
                        case UnicodeCategory.ModifierLetter:
                        case UnicodeCategory.OtherLetter:
                        case UnicodeCategory.DecimalDigitNumber:
                        case UnicodeCategory.LetterNumber:
                        case UnicodeCategory.OtherNumber:
                        case UnicodeCategory.Surrogate:
                            return CharacterType.Word;
                        default:
                            Utilities.DebugFail("Unknown UnicodeCategory: " + unicodeCategory);
                            return CharacterType.Word;
                    }
            }
        }

        private static bool IsWordOrPunctuation(CharacterType type)
        {
            return type == CharacterType.Punctuation || type == CharacterType.Word;
        }
        #endregion

        #region Extension Methods
        /// <summary>
        /// A cursor offset sits between characters. "Right of cursor" is the character at the
        /// offset, and "left of cursor" is the character at offset - 1, so left-side reads at
        /// offset 0 would index -1.
        /// </summary>
        public static char GetCharacterToRightOfCursor(this TextDocumentSnapshot snapshot, int cursorOffset) 
        { 
            return snapshot.TokenLineBuffer.GetCharacter(cursorOffset); 
        }
        public static char GetCharacterToLeftOfCursor(this TextDocumentSnapshot snapshot, int cursorOffset) 
        { 
            return snapshot.TokenLineBuffer.GetCharacter(cursorOffset - 1); 
        }
        /// <summary>
        /// These helpers mirror the character helpers. The token to the right covers the offset,
        /// and the token to the left covers offset - 1.
        /// </summary>
        public static Token GetTokenToRightOfCursor(this TextDocumentSnapshot snapshot, int cursorOffset)
        {
            return snapshot.TokenLineBuffer.TokenFromOffset(cursorOffset, false);
        }
        public static Token GetTokenToLeftOfCursor(this TextDocumentSnapshot snapshot, int cursorOffset)
        {
            return snapshot.TokenLineBuffer.TokenFromOffset(cursorOffset - 1, false);
        }

        /// <summary>
        /// True when every character of the token is part of a line break. A zero-length token with
        /// no newline characters also returns true.
        /// </summary>
        public static bool ContainsOnlyNewLineChars(this Token token)
        {
            return token.LexerToken.NewLineCharCount == token.Length;
        }
        #endregion
    }

    
    /// <summary>
    /// A classification tag that also carries the appearance map used to style the classified text.
    /// The constructor rejects a null map, and the map property is only set there.
    /// </summary>
    public class ClassificationAppearanceTag : ClassificationTag
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ClassificationAppearanceTag"/> class.
        /// </summary>
        /// <param name="classificationType">Type of the classification.</param>
        /// <param name="classificationAppearanceMap">The classification appearance map.</param>
        public ClassificationAppearanceTag(ClassificationType classificationType, ClassificationAppearanceMap classificationAppearanceMap)
            : base(classificationType)
        {
            CoreUtilities.ValidateNotNull(classificationAppearanceMap, "classificationAppearanceMap");

            this.ClassificationAppearanceMap = classificationAppearanceMap;
        }
        public ClassificationAppearanceMap ClassificationAppearanceMap { get; private set; }
    }
}
