/*
 * Builds and maintains the set of document lines shown in the editor's view for each layout pass.
 * LoadLinesForDisplay walks the current snapshot from the first visible line. It reuses the line
 * objects and rendered elements kept from the previous pass, builds classified text elements for
 * the other lines, and stops once their measured heights fill the available height. It then sorts
 * the lines into deleted, translated and new-or-reformatted groups for the caller, refreshes the
 * scroll bar values and ranges, and starts an asynchronous parse of the document. Across passes it
 * keeps a small cache of the widest lines seen, keyed by their start point, which is moved to each
 * new snapshot before new widths are merged in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Infragistics.Collections;
using Infragistics.Documents;
using Infragistics.Documents.Parsing;
using Infragistics.Documents.Tagging;
using Infragistics.Controls.Editors.Primitives;
using System.Globalization;
using System.Windows;

namespace Infragistics.Controls.Editors
{
    internal class VisibleLinesManager
    {
        /// <summary>
        /// Decides line equality with IsSameAs. The dictionaries of this pass and the previous pass
        /// use it, so a line info from the current snapshot can find the DocumentViewLine built for
        /// it earlier.
        /// </summary>
        private class SnapshotLineInfoComparer : EqualityComparer<SnapshotLineInfo>
        {
            public override bool Equals(SnapshotLineInfo x, SnapshotLineInfo y)
            {
                return x.IsSameAs(y);
            }

            public override int GetHashCode(SnapshotLineInfo obj)
            {
                return obj.GetHashCode();
            }
        }

        private int _visibleLinesFirstLineNumber;

        private DocumentViewLineCollection _visibleLinesReadOnly;
        private ObservableCollectionExtended<DocumentViewLine> _visibleLines;

        /// <summary>
        /// Set by ForceVisibleLinesRebuildOnNextLayoutPass and cleared by the next layout pass that
        /// finds a document. While it is set, every line loses its element and gets a newly built
        /// one.
        /// </summary>
        private bool _forceVisibleLinesRebuildOnNextLayoutPass;

        #region Construction / Initialization

        internal VisibleLinesManager(DocumentViewBase documentView)
        {
            CoreUtilities.ValidateNotNull(documentView, "documentView");
            CoreUtilities.ValidateNotNull(documentView.SyntaxEditor, "documentView.SyntaxEditor");

            this.DocumentView = documentView;
            this.SyntaxEditor = documentView.SyntaxEditor;

            _visibleLines = new ObservableCollectionExtended<DocumentViewLine>();
            _visibleLinesReadOnly = new DocumentViewLineCollection(_visibleLines);
        }
        #endregion

        #region Properties

        internal DocumentViewBase DocumentView { get; private set; }
        internal XamSyntaxEditor SyntaxEditor { get; private set; }

        internal DocumentViewLineCollection VisibleLines
        {
            get { return _visibleLinesReadOnly; }
        }

        #endregion

        #region Public Methods

        internal void ForceVisibleLinesRebuildOnNextLayoutPass()
        {
            _forceVisibleLinesRebuildOnNextLayoutPass = true;
        }

        /* Available size is the largest that the editor will allow us to fill, not what we actually need
         * desiredSize is the rectangle of the lines we should plan on drawing this pass
         */
        internal Size LoadLinesForDisplay(TextAdornmentLayer textAdornmentLayer, Size availableSize, ref List<DocumentViewLine> deletedLines, ref List<DocumentViewLine> newOrReformattedLines, ref List<DocumentViewLine> translatedLines)
        {
            CoreUtilities.ValidateNotNull(textAdornmentLayer, "textAdornmentLayer");
            CoreUtilities.ValidateNotNull(availableSize, "availableSize");

            XamSyntaxEditor editor = SyntaxEditor;
            TextDocument doc = editor.Document;

            DocumentViewBase view = DocumentView;
            IEnumerator<SnapshotLineInfo> linesEnumerator = null;

            ObservableCollectionExtended<DocumentViewLine> visibleLines = _visibleLines;
            DocumentViewLineCollection visibleLinesReadOnly = _visibleLinesReadOnly;

            // Clamps the requested first line into the snapshot's range before any line is read.
            int firstLineNumber = this.GetValidLineNumber(view.FirstVisibleLineNumber);
            Dictionary<SnapshotLineInfo, DocumentViewLine> existingLines = GetDictionaryOfLinesFromCollection(visibleLines);
            // A copy taken before the collection is cleared, in the old order, so the index
            // comparison for translated lines can see where each line used to be.
            List<DocumentViewLine> previouslyVisibleLines = new List<DocumentViewLine>(visibleLines);

            visibleLinesReadOnly.HeightOfVisibleLineArea = availableSize.Height;

            // A forced rebuild detaches every old element. Lines that are recovered from
            // existingLines below then fail the AssociatedElement check and get new content.
            if (doc == null || _forceVisibleLinesRebuildOnNextLayoutPass)
            {
                visibleLines.Clear();
                textAdornmentLayer.ClearChildren();

                foreach (DocumentViewLine line in previouslyVisibleLines)
                    line.AssociatedElement = null;

                if (doc == null)
                {
                    return new Size(0, 0);
                }

                _forceVisibleLinesRebuildOnNextLayoutPass = false;
            }

            TextDocumentSnapshot snapshot = doc.CurrentSnapshot;

            if (snapshot == null)
                throw new InvalidOperationException(SyntaxEditorUtilities.GetString("LE_CurrentSnapshotIsEmpty"));

            this._visibleLinesFirstLineNumber = firstLineNumber;
            view.ScrollManager.UpdateScrollBarValuesFromFirstLineLocation();
            

            if (snapshot != null)
                linesEnumerator = snapshot.GetLines(firstLineNumber, false).GetEnumerator();

            // Totals are rebuilt from zero and summed line by line in the loop.
            visibleLinesReadOnly.TotalLength = visibleLinesReadOnly.TotalTextLength = 0;
            visibleLines.BeginUpdate();
            visibleLines.Clear();

            bool hasLine = linesEnumerator.MoveNext();
            double heightProcessed = 0;
            double heightAvailable = availableSize.Height;
            double maxWidthProcessed = 0;

            // Keyed by the same IsSameAs comparer as existingLines, so the deletion check
            // afterwards matches lines the same way the reuse check did.
            Dictionary<SnapshotLineInfo, DocumentViewLine> newLines = new Dictionary<SnapshotLineInfo, DocumentViewLine>(Math.Max(30, previouslyVisibleLines.Count), new SnapshotLineInfoComparer());

            var tagAggregator = doc.CreateTagAggregator<IClassificationTag>();
            var resolvedMap = editor.ClassificationAppearanceMapResolved;
            // Height of one keyword-styled character, used below as a lower bound on the average
            // line height.
            double keywordHeight = resolvedMap.GetAppearance(ClassificationType.Keyword).GetStringSize("W", true).Height;
            // Groups this line's tags by the token they start in; cleared after each line so it
            // holds only one line's tokens.
            Dictionary<Token, List<ITagSpan<IClassificationTag>>> tagsForTokens = new Dictionary<Token, List<ITagSpan<IClassificationTag>>>(20);
            int tabExtent = doc.TabExtent;
            Size desiredSize = new Size(0, 0);

            // Cached widest-line points come from older snapshots and are moved to the current one
            // before this pass adds its widths.
            SyncLongestLinesCacheWithCurrentSnapshot();


            while (hasLine && heightProcessed < heightAvailable)
            {
                SnapshotLineInfo lineInfo = linesEnumerator.Current;
                DocumentViewLine documentViewLine;

                if (existingLines.ContainsKey(lineInfo))
                {
                    documentViewLine = existingLines[lineInfo]; // recover

                    // update the snapshot line info to the newer version (the char offsets may have changed)
                    documentViewLine.SnapshotLineInfo = lineInfo;
                }
                else
                {
                    documentViewLine = new DocumentViewLine(lineInfo, view);
                }

                visibleLines.Add(documentViewLine);
                newLines.Add(documentViewLine.SnapshotLineInfo, documentViewLine);

                LineElementProxy elementProxy;

                // Only lines without an element get content built; a reused line keeps its proxy
                // and is just measured again.
                if (documentViewLine.AssociatedElement == null)
                {
                    elementProxy = new LineElementProxy(documentViewLine, CultureInfo.CurrentUICulture, editor.FlowDirection, tabExtent, resolvedMap.GetAppearance(ClassificationType.Keyword));

                    // A line whose single token is only newline characters gets an empty
                    // whitespace run, so its element still has content to measure.
                    if (lineInfo.TokenCount == 1 && SyntaxEditorUtilities.ContainsOnlyNewLineChars(lineInfo.GetTokenAtIndex(0, true)))
                    {
                        elementProxy.AddText("", resolvedMap.GetAppearance(ClassificationType.Whitespace));
                    }
                    else
                    {
                        SnapshotSpan span = new SnapshotSpan(snapshot, lineInfo.OverallOffset, lineInfo.TextLength);
                        NormalizedSnapshotSpanCollection spans = new NormalizedSnapshotSpanCollection(new List<SnapshotSpan>(1) { span });

                        foreach (var tag in tagAggregator.GetTags(spans))
                        {
                            // A tag that starts before this line clamps to offset 0 and is
                            // credited to the line's first token.
                            int initialOffsetIntoLine = tag.Span.Offset - lineInfo.OverallOffset;
                            if (initialOffsetIntoLine < 0)
                                initialOffsetIntoLine = 0;

                            Token parentToken = lineInfo.GetTokenAtOffset(initialOffsetIntoLine, true);
                            // Tags landing on newline-only or end-of-stream tokens add no text.
                            if (SyntaxEditorUtilities.ContainsOnlyNewLineChars(parentToken) || parentToken.TerminalSymbol.IsEndOfStream)
                                continue;

                            if (tagsForTokens.ContainsKey(parentToken))
                                tagsForTokens[parentToken].Add(tag);
                            else
                                tagsForTokens.Add(parentToken, new List<ITagSpan<IClassificationTag>>(2) { tag });
                        }


                        foreach (var key in tagsForTokens.Keys)
                        {
                            ClassificationType initialCT = ClassificationType.Keyword;
                            var activeMap = resolvedMap;
                            var aggregatedAppearance = activeMap.GetAppearance(initialCT);

                            string text = key.Text;
                            // Trailing newline characters are cut from the displayed text: a token
                            // "foo\r\n" of length 5 with NewLineCharCount 2 becomes "foo".
                            if (key.LexerToken.NewLineCharCount > 0)
                                text = text.Substring(0, key.Length - key.LexerToken.NewLineCharCount);

                            if (tagsForTokens[key].Count == 1)
                            {
                                // With one tag, its classification type is looked up in the
                                // editor's resolved map.
                                initialCT = ResolveClassificationType(tagsForTokens[key][0].Tag, activeMap);
                                activeMap = resolvedMap;
                                aggregatedAppearance = activeMap.GetAppearance(initialCT);
                            }
                            else
                            {
                                // Grab the appearances in the sequence that they were added to the dictionary.
                                // When merging, the ct2 passed to MergeAppearance overwrites any existing properties with the same name in ct1
                                aggregatedAppearance = null;
                                // Each tag adds its resolved-map appearance, and a
                                // ClassificationAppearanceTag then also merges its own map's
                                // appearance for the same type. With tags A then B, the result is
                                // A merged with B's resolved appearance, then with B's own map, so
                                // later contributions win.
                                foreach (var tag in tagsForTokens[key])
                                {

                                    activeMap = resolvedMap;
                                    initialCT = ResolveClassificationType(tag.Tag, activeMap);
                                    aggregatedAppearance = aggregatedAppearance != null ? aggregatedAppearance.MergeAppearance(activeMap.GetAppearance(initialCT)) : activeMap.GetAppearance(initialCT);

                                    ClassificationAppearanceTag cat = tag.Tag as ClassificationAppearanceTag;

                                    if (cat != null)
                                    {
                                        activeMap = cat.ClassificationAppearanceMap;
                                        if (aggregatedAppearance != null)
                                        {
                                            aggregatedAppearance = aggregatedAppearance.MergeAppearance(activeMap.GetAppearance(initialCT));
                                        }
                                        else
                                        {
                                            aggregatedAppearance = activeMap.GetAppearance(initialCT);
                                        }
                                    }

                                }
                            }
                            // One text run per tagged token, added in the order the tokens were
                            // first seen.
                            elementProxy.AddText(text, aggregatedAppearance);
                        }
                    }

                    elementProxy.FinalizeContent();

                    // The element and proxy are stored on the line so that the next pass can reuse
                    // them without rebuilding.
                    textAdornmentLayer.AddChild(elementProxy.Element);
                    documentViewLine.AssociatedElement = elementProxy.Element;
                    documentViewLine.ElementProxy = elementProxy;

                }
                else
                {
                    elementProxy = documentViewLine.ElementProxy;
                }


                // Unlimited width lets the element report its full natural width, which feeds the
                // horizontal extent and the longest-line cache.
                Size lineSize = elementProxy.GetElementSize(new Size(double.PositiveInfinity, availableSize.Height));

                heightProcessed += lineSize.Height;


                maxWidthProcessed = Math.Max(maxWidthProcessed, lineSize.Width);

                this.UpdateLongestLinesCacheWithNewLine(lineInfo, lineSize.Width);
                // Reads the final entry of the cache, which the update just above has left sorted
                // by width.
                visibleLinesReadOnly.WidthOfLongestLine = this.LongestLinesCache[this.LongestLinesCache.Count - 1].Item1;
                visibleLinesReadOnly.AverageVisibleLineHeight = Math.Max(keywordHeight, heightProcessed) / visibleLines.Count;
                visibleLinesReadOnly.TotalLength += lineInfo.Length;
                visibleLinesReadOnly.TotalTextLength += lineInfo.TextLength;

                // The width is kept at least 1 even when all lines are empty.
                desiredSize = new Size(Math.Max(1, maxWidthProcessed), heightProcessed);

                tagsForTokens.Clear();

                // Grab next line
                hasLine = linesEnumerator.MoveNext();
            }

            deletedLines = new List<DocumentViewLine>(previouslyVisibleLines.Count);

            foreach (DocumentViewLine line in previouslyVisibleLines)
            {
                // Previous lines that the new pass did not reach are detached from the adornment
                // layer and reported as Deleted with no offset.
                if (!newLines.ContainsKey(line.SnapshotLineInfo))
                {
                    deletedLines.Add(line);

                    textAdornmentLayer.RemoveChild(line.AssociatedElement);
                    line.AssociatedElement = null;
                    line.ElementProxy = null;

                    line.LayoutChangeType = EditorDocumentViewLayoutChangeType.Deleted;
                    line.LayoutTranslationOffset = 0;
                }
            }

            translatedLines = new List<DocumentViewLine>(visibleLines.Count);

            double newLineTop = 0;
            for(int i = 0; i < visibleLines.Count; i++)
            {
                DocumentViewLine line = visibleLines[i];
                if (existingLines.ContainsKey(line.SnapshotLineInfo))
                {
                    // Only lines reused from the last pass whose position in the list changed
                    // count as translated; a reused line at the same index falls through to the
                    // new-or-reformatted group.
                    if (i != previouslyVisibleLines.IndexOf(line))
                    {
                        translatedLines.Add(line);

                        line.LayoutChangeType = EditorDocumentViewLayoutChangeType.Translated;
                        // The offset is the new top minus the old top. A line that was at index 3
                        // with top 48 and is now first with top 0 gets -48.
                        line.LayoutTranslationOffset = (newLineTop - existingLines[line.SnapshotLineInfo].Bounds.Top);
                    }
                }
                // The next line's top is the running sum of the rendered heights, margins
                // included, of the lines above it.
                newLineTop += line.AssociatedVisual.HeightWithMargins;
            }

            newOrReformattedLines = new List<DocumentViewLine>(visibleLines.Count);
            
            for (int i = 0; i < visibleLines.Count; i++)
            {
                DocumentViewLine line = visibleLines[i];
                // Every line not translated, including reused lines that kept their index, is
                // marked NewOrReformatted.
                if (translatedLines.Contains(line) == false)
                {
                    newOrReformattedLines.Add(line);

                    line.LayoutChangeType = EditorDocumentViewLayoutChangeType.NewOrReformatted;
                    line.LayoutTranslationOffset = 0;
                }
            }


            visibleLines.EndUpdate();
            linesEnumerator = null;

            // Ranges are updated only after the totals and the longest-line width for this pass
            // are final.
            view.ScrollManager.UpdateScrollBarRanges();

            // Now perform top level parsing with the parser corresponding to the root language of the current document.
            SyntaxEditor.ParseDocumentAsync();


            return desiredSize;
        }

        /// <summary>
        /// After this, the widest line is found again only from the lines measured in later passes.
        /// </summary>
        internal void ResetLongestLinesCache()
        {
            this.LongestLinesCache.Clear();
        }
        #endregion

        #region Private

        private List<Tuple<double, SnapshotPoint>> _longestLinesCache;
        private const int MAX_LONGESTLINESTOCACHE = 10;
        /// <summary>
        /// Pairs of line width and line start point, created on first use with room for
        /// MAX_LONGESTLINESTOCACHE entries.
        /// </summary>
        private List<Tuple<double, SnapshotPoint>> LongestLinesCache
        {
            get
            {
                if (_longestLinesCache == null)
                {
                    _longestLinesCache = new List<Tuple<double, SnapshotPoint>>(MAX_LONGESTLINESTOCACHE);
                }

                return _longestLinesCache;
            }
        }


        /// <summary>
        /// Keyed by IsSameAs, matching the newLines dictionary built during the pass.
        /// </summary>
        private Dictionary<SnapshotLineInfo, DocumentViewLine> GetDictionaryOfLinesFromCollection(ObservableCollectionExtended<DocumentViewLine> lines)
        {
            var dictionary = new Dictionary<SnapshotLineInfo, DocumentViewLine>(lines.Count, new SnapshotLineInfoComparer());
            foreach (var line in lines)
            {
                dictionary.Add(line.SnapshotLineInfo, line);
            }
            return dictionary;
        }

        /// <summary>
        /// Clamps to the range 0 to lineCount - 1: with 100 lines, 120 becomes 99 and -5 becomes 0.
        /// Without a snapshot the value is returned unchanged.
        /// </summary>
        private int GetValidLineNumber(int line)
        {
            var textDocumentSnapshot = DocumentView.CurrentSnapshot;
            if (textDocumentSnapshot == null)
                return line;

            if (line > 0)
            {
                var lineCount = textDocumentSnapshot.LineCount;

                if (line >= lineCount)
                    return lineCount - 1;
                return line;
            }
            return 0;
        }


        /// <summary>
        /// An explicit type on the tag wins; otherwise its key is looked up in the given map, and
        /// Undefined is the result when neither gives a type.
        /// </summary>
        private ClassificationType ResolveClassificationType(IClassificationTag tag, ClassificationAppearanceMap resolvedMap)
        {
            var classificationType = tag.ClassificationType;
            if (classificationType != null)
            {
                return classificationType;
            }
            var classificationTypeKey = tag.ClassificationTypeKey;
            if (classificationTypeKey != null)
            {
                classificationType = resolvedMap.GetClassificationType(classificationTypeKey);
            }
            // Default to undefined if one is not specified.
            return (classificationType != null) ? classificationType : ClassificationType.Undefined;
        }

        private void SyncLongestLinesCacheWithCurrentSnapshot()
        {
            var cache = this.LongestLinesCache;

            var count = cache.Count;
            var currentSnaphot = this.DocumentView.CurrentSnapshot;

            for (int i = 0; i < count; i++)
            {
                var theTuple = cache[i];
                // EndOfLine tracking moves each cached start point through the edits made since it
                // was recorded.
                var updatedPoint = theTuple.Item2.TranslateTo(currentSnaphot, PointTrackingMode.EndOfLine);
                currentSnaphot.LineFromOffset(updatedPoint.Position);
                cache[i] = new Tuple<double, SnapshotPoint>(theTuple.Item1, updatedPoint);
                
            }
            // Ordering by position (ties by width, smallest first) puts entries that now share a
            // point next to each other.
            cache.Sort(new LongestLinesPositionComparer());
            
            for (int i = 0; i < (count - 1); i++)
            {
                var thisTuple = cache[i];
                var nextTuple = cache[i + 1];
                if (thisTuple.Item2.Position == nextTuple.Item2.Position)
                {
                    // Of two entries at the same point, the first, with the smaller width, is
                    // kept. count and i step back so the same index is compared with its new
                    // neighbour.
                    cache.RemoveAt(i+1);
                    count--;
                    i--;
                }

            }
        }

        private void UpdateLongestLinesCacheWithNewLine(SnapshotLineInfo lineInfo, double lineWidth)
        {
            var cache = this.LongestLinesCache;
            var lastPoint = new SnapshotPoint(lineInfo.Snapshot, lineInfo.OverallOffset);
            // Sorted by ascending width, so the widest entry is last and index 0 is the narrowest.
            cache.Sort(new LongestLinesLengthComparer());

            Tuple<double, SnapshotPoint> possibleEntry = new Tuple<double, SnapshotPoint>(lineWidth, lastPoint);

            var count = cache.Count;

            var added = false;
            // Scans from the widest down. An entry at the same start point takes the new width;
            // otherwise the new entry goes just after the first narrower one. With widths 100,
            // 200, 300, a width of 250 is placed between 200 and 300.
            for (int i = count - 1; i > -1; i--)
            {
                var t = cache[i];
                if (possibleEntry.Item2.Position == t.Item2.Position)
                {
                    cache[i] = new Tuple<double, SnapshotPoint>(possibleEntry.Item1, t.Item2);
                    added = true;
                    break;
                }
                else if (possibleEntry.Item1 > t.Item1)
                {
                    cache.Insert(i + 1, possibleEntry);
                    added = true;
                    break;
                }

            }

            // A width narrower than every entry is kept only while the cache has room, and then
            // goes first.
            if (!added && cache.Count < MAX_LONGESTLINESTOCACHE)
            {
                cache.Insert(0, possibleEntry);
            }

            // Going over the limit drops the narrowest entry at index 0.
            if (cache.Count > MAX_LONGESTLINESTOCACHE)
            {
                cache.RemoveAt(0);
            }
        }
        #endregion
    }
    /// <summary>
    /// Orders cache entries by width, smallest first.
    /// </summary>
    internal class LongestLinesLengthComparer : IComparer<Tuple<double, SnapshotPoint>>
    {
        int IComparer<Tuple<double, SnapshotPoint>>.Compare(Tuple<double, SnapshotPoint> x, Tuple<double, SnapshotPoint> y)
        {
            return x.Item1.CompareTo(y.Item1);
        }
    }

    /// <summary>
    /// Orders cache entries by start position, with width breaking ties.
    /// </summary>
    internal class LongestLinesPositionComparer : IComparer<Tuple<double, SnapshotPoint>>
    {
        int IComparer<Tuple<double, SnapshotPoint>>.Compare(Tuple<double, SnapshotPoint> x, Tuple<double, SnapshotPoint> y)
        {
            if(x.Item2.Position == y.Item2.Position)
                return x.Item1.CompareTo(y.Item1);
            return x.Item2.Position - y.Item2.Position;
        }
    }
}
