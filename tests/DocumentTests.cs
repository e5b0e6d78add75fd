/*
 * Tests a text document's line splitting, offset and location conversion, edits, point and span
 * tracking, read-only refusal and indentation. Each test builds a document through Create and
 * reads CurrentSnapshot. It then edits through Insert, Replace or IndentLines and checks the new
 * current snapshot, while snapshots taken earlier keep their old text.
 */
using System.Collections.Generic;
using Infragistics.Documents;
using Infragistics.Documents.Parsing;
using Xunit;

public class DocumentTests
{
    /// <summary>
    /// InitializeText sets the starting text; DocumentEditUndoneAndRedone shows it leaves nothing
    /// to undo, so setup here never enters the undo history.
    /// </summary>
    private static TextDocument Create(string text)
    {
        TextDocument document = new TextDocument();
        document.InitializeText(text);
        return document;
    }

    [Fact]
    public void LinesBreakAtEachKindOfLineBreak()
    {
        // "\r\n", "\n" and a lone "\r" each end a line, so this text has four lines.
        TextDocumentSnapshot snapshot = Create("a\r\nbb\ncc\rd").CurrentSnapshot;

        Assert.Equal(4, snapshot.LineCount);
        string[] texts = { "a", "bb", "cc", "d" };
        // Length counts the line break and TextLength does not: "a\r\n" is 3 and "a" is 1, "bb\n"
        // is 3 and 2, "cc\r" is 3 and 2. The last line "d" has no break, so both are 1.
        int[] lengths = { 3, 3, 3, 1 };
        for (int i = 0; i < 4; i++)
        {
            SnapshotLineInfo line = snapshot.LineFromIndex(i);
            Assert.Equal(texts[i], line.GetText(false));
            Assert.Equal(lengths[i], line.Length);
            Assert.Equal(texts[i].Length, line.TextLength);
            // LineFromIndex takes a zero-based index, while LineNumber is one-based.
            Assert.Equal(i + 1, line.LineNumber);
        }

        // A trailing break opens an empty last line, so "a\n" has two lines and the second is ""
        // even when the break is asked for.
        Assert.Equal(2, Create("a\n").CurrentSnapshot.LineCount);
        Assert.Equal("", Create("a\n").CurrentSnapshot.LineFromIndex(1).GetText(true));
    }

    [Fact]
    public void OffsetsAndLocationsConvertBothWays()
    {
        // Offsets are a0 b1 \r2 \n3 \n4 c5 d6 \r7 e8, and Length is 9. The lines are "ab\r\n"
        // (0-3), "\n" (4), "cd\r" (5-7) and "e" (8).
        TextDocumentSnapshot snapshot = Create("ab\r\n\ncd\re").CurrentSnapshot;

        Assert.Equal(new TextLocation(0, 3), snapshot.LocationFromOffset(3)); // between \r and \n
        Assert.Equal(new TextLocation(1, 0), snapshot.LocationFromOffset(4));
        Assert.Equal(new TextLocation(3, 1), snapshot.LocationFromOffset(snapshot.Length));

        // Every offset from 0 through Length converts to a location and back unchanged, including
        // offset 3 inside "\r\n".
        for (int offset = 0; offset <= snapshot.Length; offset++)
            Assert.Equal(offset, snapshot.OffsetFromLocation(snapshot.LocationFromOffset(offset)));
    }

    [Fact]
    public void EditsMakeNewSnapshotsAndRaiseTextChanged()
    {
        TextDocument document = Create("hello\nworld");
        TextDocumentSnapshot first = document.CurrentSnapshot;
        List<TextChangedEventArgs> changes = new List<TextChangedEventArgs>();
        document.TextChanged += (s, e) => changes.Add(e);

        // Trace: inserting at 5 gives "hello,\r\nnew\nworld", with the old 'w' now at 12. Replace
        // takes text, offset and length, so 'w' becomes 'W' and then the 'h' at 0 is removed.
        Assert.True(document.Insert(5, ",\r\nnew"));
        Assert.True(document.Replace("W", 12, 1));
        Assert.True(document.Replace("", 0, 1));

        Assert.Equal("ello,\r\nnew\nWorld", document.CurrentSnapshot.GetText());
        // The first snapshot is unchanged, since each edit produces a new snapshot instead of
        // changing the old one.
        Assert.Equal("hello\nworld", first.GetText());
        Assert.Equal(3, document.CurrentSnapshot.LineCount);
        // Each successful edit raises the version number by one, so three edits add 3 and raise
        // one TextChanged each.
        Assert.Equal(first.Version.VersionNumber + 3, document.CurrentSnapshot.Version.VersionNumber);
        Assert.Equal(3, changes.Count);
        Assert.Same(first, changes[0].BeforeSnapshot);
        Assert.Same(document.CurrentSnapshot, changes[2].AfterSnapshot);
    }

    [Fact]
    public void PointsTranslateByTrackingMode()
    {
        TextDocument document = Create("ab\ncd");
        TextDocumentSnapshot before = document.CurrentSnapshot;
        SnapshotPoint atInsert = new SnapshotPoint(before, 1);
        SnapshotPoint lineStart = new SnapshotPoint(before, 3);

        document.Insert(1, "XX");
        TextDocumentSnapshot after = document.CurrentSnapshot;

        // The point at 1 is exactly where "XX" goes in: Positive moves it past the inserted text
        // to 3, and Negative keeps it at 1.
        Assert.Equal(3, atInsert.TranslateTo(after, PointTrackingMode.Positive).Position);
        Assert.Equal(1, atInsert.TranslateTo(after, PointTrackingMode.Negative).Position);
        // A point after the insertion shifts by 2 in either mode, from 3 to 5.
        Assert.Equal(5, lineStart.TranslateTo(after, PointTrackingMode.Negative).Position);

        // back to the earlier snapshot: the inserted text collapses to its position
        Assert.Equal(1, new SnapshotPoint(after, 2).TranslateTo(before, PointTrackingMode.Negative).Position);

        // a deleted range collapses to its start
        document.Replace("", 0, 4);
        // The text "aXXb\ncd" loses offsets 0-4, so the point at 2, inside "XX", lands on 0 even
        // in Positive mode.
        Assert.Equal(0, new SnapshotPoint(after, 2).TranslateTo(document.CurrentSnapshot, PointTrackingMode.Positive).Position);
    }

    [Fact]
    public void EndOfLineKeepsThePointOnTheStartOfItsLine()
    {
        TextDocument document = Create("ab\ncd\nef");
        SnapshotPoint line1 = new SnapshotPoint(document.CurrentSnapshot, 3);

        // Trace: "ab\nnew\ncd\nef" puts "cd" at 7-8. The break at 9 comes after it, and the "x" at
        // 8 makes "cxd".
        document.Insert(3, "new\n");   // a line inserted before it
        document.Insert(9, "\n");      // a break at its end
        document.Insert(8, "x");       // text inside it

        // The text "new\n" went in exactly at the point's offset 3. EndOfLine moved the point to 7
        // so it stays at the start of "cd", not "new". Later edits after it leave it at 7.
        SnapshotPoint translated = line1.TranslateTo(document.CurrentSnapshot, PointTrackingMode.EndOfLine);
        Assert.Equal("cxd", document.CurrentSnapshot.LineFromOffset(translated.Position).GetText(false));
        Assert.Equal(7, translated.Position);
    }

    [Fact]
    public void EdgeExclusiveSpansDoNotGrowAtTheirEdges()
    {
        TextDocument document = Create("abcdef");
        SnapshotSpan span = new SnapshotSpan(document.CurrentSnapshot, 2, 2); // "cd"

        // The "X" at 4 touches the span's end edge and is excluded, so the span stays 2-3. The "Y"
        // at 2 touches its start and shifts it to 3-4. The "Z" at 4 is inside it, so it grows to 3
        // with length 3.
        document.Insert(4, "X");
        document.Insert(2, "Y");
        document.Insert(4, "Z");

        SnapshotSpan translated = span.TranslateTo(document.CurrentSnapshot, SpanTrackingMode.EdgeExclusive);
        Assert.Equal(new TextSpan(3, 3), translated.TextSpan);
        Assert.Equal("cZd", document.CurrentSnapshot.GetText(translated.Offset, translated.TextSpan.Length));
    }

    [Fact]
    public void ReadOnlyDocumentRefusesEdits()
    {
        TextDocument document = Create("  a\nb");
        List<string> properties = new List<string>();
        document.PropertyChanged += (s, e) => properties.Add(e.PropertyName);
        // The handler is attached first so the one notification from this setter is recorded.
        document.IsReadOnly = true;
        TextDocumentSnapshot snapshot = document.CurrentSnapshot;

        Assert.False(document.Insert(0, "x"));
        Assert.False(document.Replace("", 0, 1));
        // IndentLines and OutdentLines return nothing, so the unchanged current snapshot below is
        // the evidence that they were refused.
        document.IndentLines(0, 2);
        document.OutdentLines(0, 2);

        Assert.Same(snapshot, document.CurrentSnapshot);
        Assert.False(document.UndoManager.CanUndo);
        // The refused edits raise no PropertyChanged; only the IsReadOnly change is recorded.
        Assert.Equal(new string[] { "IsReadOnly" }, properties);
    }

    [Fact]
    public void IndentAndOutdentByOneLevel()
    {
        TextDocument document = Create("a\n\n  b\n\t c\n      d");
        document.IndentLines(0, 2);
        Assert.Equal("\ta\n\n  b\n\t c\n      d", document.CurrentSnapshot.GetText());

        document.TabEntryBehavior = TabEntryBehavior.InsertTabIntelligently;
        document.TabExtent = 2;
        // With InsertTabIntelligently and TabExtent 2, "  b" gets spaces instead of a tab, growing
        // from 2 to 4 spaces.
        document.IndentLines(2, 1);
        Assert.Equal("\ta\n\n    b\n\t c\n      d", document.CurrentSnapshot.GetText());

        document.TabExtent = 4;
        document.OutdentLines(0, 5);
        // With TabExtent 4, one level is one tab or four spaces. "\t c" keeps its space, "    b"
        // loses all four, and "      d" keeps 2.
        Assert.Equal("a\n\nb\n c\n  d", document.CurrentSnapshot.GetText());

        // One undo reverts the whole five-line outdent.
        document.UndoManager.Undo(1);
        Assert.Equal("\ta\n\n    b\n\t c\n      d", document.CurrentSnapshot.GetText());
    }
}
