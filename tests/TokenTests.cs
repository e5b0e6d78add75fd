/*
 * Tests token lines, the snapshot scanner, classification tags and diagnostic tags. Every line's
 * tokens end with one holding its line break, whose NewLineCharCount is the break's length. The
 * last line instead ends with an empty end-of-stream token. BangLanguage is a minimal language
 * whose Parse waits on Gate, so the diagnostics test can see a parse still running before
 * releasing it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Infragistics.Documents;
using Infragistics.Documents.Lexing;
using Infragistics.Documents.Parsing;
using Infragistics.Documents.Tagging;
using Xunit;

public class TokenTests
{
    // one token per line; an error on every '!'
    private class BangLanguage : LanguageBase
    {
        /// <summary>
        /// Parse waits here until the test calls Set, holding ParseInProgress true meanwhile.
        /// </summary>
        internal readonly System.Threading.ManualResetEventSlim Gate = new System.Threading.ManualResetEventSlim();
        private static readonly TerminalSymbol s_text = new TerminalSymbol(LanguageElement.Text, ClassificationType.Identifier);

        public override IEnumerable<LexerToken> Tokenize(string lineText)
        {
            // One token spans the whole line text.
            yield return new LexerToken(s_text, lineText.Length);
        }

        public override IEnumerable<NodeDiagnostic> Parse(TextDocumentSnapshot snapshot)
        {
            this.Gate.Wait();
            string text = snapshot.GetText();
            // Each '!' yields a one-character error at its offset in the whole snapshot text.
            for (int i = text.IndexOf('!'); i >= 0; i = text.IndexOf('!', i + 1))
                yield return new NodeDiagnostic(DiagnosticSeverity.Error, new TextSpan(i, 1), "bang");
        }
    }

    private static TextDocument Create(string text)
    {
        TextDocument document = new TextDocument();
        document.InitializeText(text);
        return document;
    }

    /// <summary>
    /// Describe writes each token as text/NewLineCharCount, adds "/eos" for the end of stream, and
    /// joins them with "|".
    /// </summary>
    private static string Describe(SnapshotLineInfo line)
    {
        return string.Join("|", Enumerable.Range(0, line.TokenCount).Select(i =>
        {
            Token token = line.GetTokenAtIndex(i, true);
            return token.Text + "/" + token.LexerToken.NewLineCharCount + (token.IsEndOfStream ? "/eos" : "");
        }));
    }

    [Fact]
    public void LinesFollowTheTokenContract()
    {
        TextDocumentSnapshot snapshot = Create("ab  c\r\n\r\n=+ x\ny").CurrentSnapshot;

        // Words and runs of spaces are separate tokens, and the "\r\n" break is a token of two
        // characters.
        Assert.Equal("ab/0|  /0|c/0|\r\n/2", Describe(snapshot.LineFromIndex(0)));
        Assert.Equal("\r\n/2", Describe(snapshot.LineFromIndex(1)));
        // The punctuation run "=+" is one token, and "\n" counts 1.
        Assert.Equal("=+/0| /0|x/0|\n/1", Describe(snapshot.LineFromIndex(2)));
        // Without a trailing break, the last line ends in an empty end-of-stream token.
        Assert.Equal("y/0|/0/eos", Describe(snapshot.LineFromIndex(3)));
        Assert.Equal("/0/eos", Describe(Create("a\n").CurrentSnapshot.LineFromIndex(1)));
        Assert.Equal(LanguageElement.LineWhitespace, snapshot.LineFromIndex(0).GetTokenAtIndex(1, true).TerminalSymbol.LanguageElement);

        // the token at an offset: inside the line break, and at the end of the document
        SnapshotLineInfo first = snapshot.LineFromIndex(0);
        // Offset 6 is the "\n" of the break at 5-6, so the token found there starts at 5.
        Assert.Equal(5, first.GetTokenAtOffset(6, true).OverallOffset);
        int start, end;
        // The lookup also gives the token's bounds, 5 to 7 exclusive, which cover both break
        // characters.
        Assert.Equal(2, first.LineInfo.LineInfoInternal.GetTokenAtOffset(6, out start, out end).NewLineCharCount);
        Assert.Equal(5, start);
        Assert.Equal(7, end);
        // Offset Length itself lands on the end-of-stream token.
        Assert.True(snapshot.TokenLineBuffer.TokenFromOffset(snapshot.Length, true).IsEndOfStream);
    }

    [Fact]
    public void ScannerFindsWordsAndSeeksPastWhitespace()
    {
        // Offsets: "foo_1" is 2-6, "(" is 8, "bar" is 9-11, "\n" is 13, "\t" is 14, "\n" is 15 and
        // "z" is 16.
        TextDocumentSnapshot snapshot = Create("  foo_1 (bar)\n\t\nz").CurrentSnapshot;
        TextDocumentSnapshotScanner scanner = snapshot.CreateScanner(true);

        Assert.Null(scanner.CurrentWord);
        Assert.True(scanner.SeekToToken(TokenScanType.Valid, t => t.TerminalSymbol.LanguageElement != LanguageElement.LineWhitespace));
        Assert.Equal(2, scanner.CurrentOffset);
        // The underscore and the digit belong to the word, so it spans 2 with length 5.
        Assert.Equal(new TextSpan(2, 5), scanner.CurrentWord.Value.Span.TextSpan);

        scanner.CurrentOffset = 7; // just after the word
        // An offset just past the word's last character does not count as on the word.
        Assert.Null(scanner.CurrentWord);
        scanner.CurrentOffset = 10;
        Assert.Equal("bar", scanner.CurrentWord.Value.Span.Snapshot.GetText(9, 3));
        Assert.Equal(new TextSpan(9, 3), scanner.CurrentWord.Value.Span.TextSpan);

        scanner.CurrentOffset = 14; // a line of whitespace only: its line break
        Assert.True(scanner.SeekToToken(TokenScanType.Valid, t => t.TerminalSymbol.LanguageElement != LanguageElement.LineWhitespace));
        // The tab at 14 is whitespace and is skipped, while the break at 15 is not LineWhitespace
        // and stops the seek.
        Assert.Equal(15, scanner.CurrentOffset);
    }

    [Fact]
    public void ClassificationTagsCoverEveryDrawnToken()
    {
        TextDocument document = Create("if  x;\r\n\r\nend");
        TextDocumentSnapshot snapshot = document.CurrentSnapshot;
        var tags = document.CreateTagAggregator<IClassificationTag>()
            .GetTags(new NormalizedSnapshotSpanCollection(new SnapshotSpan[] { new SnapshotSpan(snapshot, 0, snapshot.Length) })).ToList();

        // Line breaks and the empty end-of-stream token get no tag, so five tags remain.
        Assert.Equal(new string[] { "if", "  ", "x", ";", "end" }, tags.Select(t => snapshot.GetText(t.Span.Offset, t.Span.TextSpan.Length)));
        Assert.Equal(ClassificationType.Whitespace, tags[1].Tag.ClassificationType);
        // "if" is classified as plain text.
        Assert.Equal(ClassificationType.PlainText.Key, tags[0].Tag.ClassificationTypeKey);

        // only the tokens of a span of the second line's text
        SnapshotLineInfo line = snapshot.LineFromIndex(2);
        // Line index 2 is "end" at offset 10, and its TextLength of 3 covers exactly one token.
        Assert.Single(document.CreateTagAggregator<IClassificationTag>()
            .GetTags(new NormalizedSnapshotSpanCollection(new SnapshotSpan[] { new SnapshotSpan(snapshot, line.OverallOffset, line.TextLength) })));
    }

    [Fact]
    public async Task DiagnosticsOfTheLastParseMoveWithTheText()
    {
        TextDocument document = Create("ab!\ncd!");
        BangLanguage language = new BangLanguage();
        document.Language = language;

        Task parse = document.ParseAsync();
        // Parse is still blocked on Gate, so the parse reports itself in progress; without Set the
        // await below would never finish.
        Assert.True(document.ParseInProgress);
        language.Gate.Set();
        await parse;
        Assert.False(document.ParseInProgress);

        // In "xyzab!\ncd!" the '!' marks are at 5 and 9, and the second line spans 6-9 with its
        // length.
        document.Insert(0, "xyz");
        TextDocumentSnapshot snapshot = document.CurrentSnapshot;
        SnapshotLineInfo second = snapshot.LineFromIndex(1);
        var tags = document.CreateTagAggregator<IDiagnosticTag>()
            .GetTags(new NormalizedSnapshotSpanCollection(new SnapshotSpan[] { new SnapshotSpan(snapshot, second.OverallOffset, second.Length) })).ToList();

        ITagSpan<IDiagnosticTag> tag = Assert.Single(tags);
        // The second '!' was at 6 and is reported at 9, three characters later. The '!' at 5 lies
        // outside the queried line.
        Assert.Equal(new TextSpan(9, 1), tag.Span.TextSpan);
        Assert.Equal(DiagnosticSeverity.Error, tag.Tag.Diagnostic.Severity);
        Assert.Equal("bang", tag.Tag.Diagnostic.ToString());
    }
}
