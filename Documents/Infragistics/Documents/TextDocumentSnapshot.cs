using System.Collections.Generic;
using Infragistics.Documents.Lexing;
using Infragistics.Documents.Parsing;

namespace Infragistics.Documents
{
    /// <summary>
    /// An immutable version of the text of a <see cref="TextDocument"/>, split into lines and tokens.
    /// </summary>
    public class TextDocumentSnapshot
    {
        #region Member Variables

        private readonly TextDocumentVersion _version;
        private readonly string _text;
        private readonly LanguageBase _language;
        private readonly int[] _lineStarts;
        private readonly LineInfo[] _lines;

        #endregion //Member Variables

        #region Constructor

        internal TextDocumentSnapshot(TextDocumentVersion version, string text, LanguageBase language)
        {
            _version = version;
            _text = text;
            _language = language;

            List<int> starts = new List<int>();
            starts.Add(0);
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                    i++;
                if (c == '\r' || c == '\n')
                    starts.Add(i + 1);
            }

            _lineStarts = starts.ToArray();
            _lines = new LineInfo[_lineStarts.Length];
        }

        #endregion //Constructor

        #region Properties

        /// <summary>
        /// Returns the number of characters of the snapshot.
        /// </summary>
        public int Length { get { return _text.Length; } }

        /// <summary>
        /// Returns the number of lines; a snapshot ending in a line break ends in an empty line.
        /// </summary>
        public int LineCount { get { return _lineStarts.Length; } }

        /// <summary>
        /// Returns the version of the document this snapshot holds.
        /// </summary>
        public TextDocumentVersion Version { get { return _version; } }

        internal LanguageBase Language { get { return _language; } }

        internal string Text { get { return _text; } }

        internal TokenLineBuffer TokenLineBuffer { get { return new TokenLineBuffer(this); } }

        #endregion //Properties

        #region Methods

        /// <summary>
        /// Creates a scanner over the tokens and words of the snapshot.
        /// </summary>
        /// <param name="splitMultilineTokensByLine">Tokens never span lines here, so this is ignored.</param>
        public TextDocumentSnapshotScanner CreateScanner(bool splitMultilineTokensByLine)
        {
            return new TextDocumentSnapshotScanner(this);
        }

        /// <summary>
        /// Returns the lines starting at <paramref name="startLineIndex"/>, going forward or, if <paramref name="reverse"/>, backward.
        /// </summary>
        public IEnumerable<SnapshotLineInfo> GetLines(int startLineIndex, bool reverse)
        {
            for (int i = startLineIndex; i >= 0 && i < _lineStarts.Length; i += reverse ? -1 : 1)
                yield return this.LineFromIndex(i);
        }

        /// <summary>
        /// Returns the whole text of the snapshot.
        /// </summary>
        public string GetText()
        {
            return _text;
        }

        /// <summary>
        /// Returns <paramref name="length"/> characters starting at <paramref name="offset"/>.
        /// </summary>
        public string GetText(int offset, int length)
        {
            return _text.Substring(offset, length);
        }

        /// <summary>
        /// Returns true if <paramref name="snapshot"/> is a snapshot of the same document.
        /// </summary>
        public bool IsCompatibleWith(TextDocumentSnapshot snapshot)
        {
            return snapshot != null && snapshot._version.Document == _version.Document;
        }

        /// <summary>
        /// Returns the line with the given zero-based index.
        /// </summary>
        public SnapshotLineInfo LineFromIndex(int lineIndex)
        {
            LineInfo line = _lines[lineIndex];
            if (line == null)
            {
                int start = _lineStarts[lineIndex];
                int end = lineIndex + 1 < _lineStarts.Length ? _lineStarts[lineIndex + 1] : _text.Length;
                int textEnd = end;
                while (textEnd > start && (_text[textEnd - 1] == '\n' || _text[textEnd - 1] == '\r') && end - textEnd < 2)
                    textEnd--;

                line = new LineInfo(this, lineIndex, start, end - start, textEnd - start);
                _lines[lineIndex] = line;
            }

            return new SnapshotLineInfo(line);
        }

        /// <summary>
        /// Returns the line holding the character at <paramref name="offset"/> (the last line for the end of the snapshot).
        /// </summary>
        public SnapshotLineInfo LineFromOffset(int offset)
        {
            int index = System.Array.BinarySearch(_lineStarts, offset);
            return this.LineFromIndex(index >= 0 ? index : ~index - 1);
        }

        /// <summary>
        /// Returns the line and character of <paramref name="offset"/>.
        /// </summary>
        public TextLocation LocationFromOffset(int offset)
        {
            SnapshotLineInfo line = this.LineFromOffset(offset);
            return new TextLocation(line.LineIndex, offset - line.OverallOffset);
        }

        /// <summary>
        /// Returns the offset of <paramref name="location"/>; a line past the last one gives the end of the snapshot.
        /// </summary>
        public int OffsetFromLocation(TextLocation location)
        {
            if (location.Line >= _lineStarts.Length)
                return _text.Length;

            return _lineStarts[location.Line] + location.Character;
        }

        #endregion //Methods
    }

    #region LineInfo

    // the data of one line of a snapshot, shared by the SnapshotLineInfo instances of that line
    internal class LineInfo
    {
        private LineInfoInternal _lineInfoInternal;

        internal LineInfo(TextDocumentSnapshot snapshot, int lineIndex, int offset, int length, int textLength)
        {
            this.Snapshot = snapshot;
            this.LineIndex = lineIndex;
            this.Offset = offset;
            this.Length = length;
            this.TextLength = textLength;
        }

        internal TextDocumentSnapshot Snapshot { get; private set; }
        internal int LineIndex { get; private set; }
        internal int Offset { get; private set; }
        internal int Length { get; private set; }
        internal int TextLength { get; private set; }

        internal LineInfoInternal LineInfoInternal
        {
            get
            {
                if (_lineInfoInternal == null)
                    _lineInfoInternal = new LineInfoInternal(this);

                return _lineInfoInternal;
            }
        }
    }

    #endregion //LineInfo

    #region LineInfoInternal

    // the tokens of one line: the language's tokens, then a token of the line break, or of end of stream on the last line
    internal class LineInfoInternal
    {
        private readonly LexerToken[] _tokens;
        private readonly int[] _offsets;

        internal LineInfoInternal(LineInfo line)
        {
            TextDocumentSnapshot snapshot = line.Snapshot;
            List<LexerToken> tokens = new List<LexerToken>();
            foreach (LexerToken token in snapshot.Language.Tokenize(snapshot.GetText(line.Offset, line.TextLength)))
            {
                if (token.Length > 0)
                    tokens.Add(token);
            }

            int newLineCharCount = line.Length - line.TextLength;
            tokens.Add(newLineCharCount > 0 ? new LexerToken(TerminalSymbol.NewLine, newLineCharCount, newLineCharCount) : new LexerToken(TerminalSymbol.EndOfStream, 0, 0));

            _tokens = tokens.ToArray();
            _offsets = new int[_tokens.Length];
            for (int i = 1; i < _tokens.Length; i++)
                _offsets[i] = _offsets[i - 1] + _tokens[i - 1].Length;
        }

        internal int TokenCount { get { return _tokens.Length; } }

        internal LexerToken GetToken(int index, out int offsetInLine)
        {
            offsetInLine = _offsets[index];
            return _tokens[index];
        }

        internal LexerToken GetTokenAtOffset(int offsetInLine, out int tokenOffsetInLine, out int tokenEndOffsetInLine)
        {
            int i = 0;
            while (i < _tokens.Length - 1 && _offsets[i] + _tokens[i].Length <= offsetInLine)
                i++;

            tokenOffsetInLine = _offsets[i];
            tokenEndOffsetInLine = tokenOffsetInLine + _tokens[i].Length;
            return _tokens[i];
        }
    }

    #endregion //LineInfoInternal

    #region TokenLineBuffer

    // character and token access by overall offset
    internal class TokenLineBuffer
    {
        private readonly TextDocumentSnapshot _snapshot;

        internal TokenLineBuffer(TextDocumentSnapshot snapshot)
        {
            _snapshot = snapshot;
        }

        internal char GetCharacter(int offset)
        {
            return _snapshot.Text[offset];
        }

        internal Token TokenFromOffset(int offset, bool splitMultilineTokens)
        {
            SnapshotLineInfo line = _snapshot.LineFromOffset(offset);
            return line.GetTokenAtOffset(offset - line.OverallOffset, splitMultilineTokens);
        }
    }

    #endregion //TokenLineBuffer
}
