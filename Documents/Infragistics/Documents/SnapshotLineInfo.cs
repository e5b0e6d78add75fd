using Infragistics.Documents.Lexing;
using Infragistics.Documents.Parsing;

namespace Infragistics.Documents
{
    /// <summary>
    /// A line of a <see cref="TextDocumentSnapshot"/>.
    /// </summary>
    public class SnapshotLineInfo
    {
        #region Member Variables

        private readonly LineInfo _lineInfo;

        #endregion //Member Variables

        #region Constructor

        internal SnapshotLineInfo(LineInfo lineInfo)
        {
            _lineInfo = lineInfo;
        }

        #endregion //Constructor

        #region Properties

        /// <summary>
        /// Returns the number of characters of the line including its line break.
        /// </summary>
        public int Length { get { return _lineInfo.Length; } }

        /// <summary>
        /// Returns the zero-based index of the line.
        /// </summary>
        public int LineIndex { get { return _lineInfo.LineIndex; } }

        internal LineInfo LineInfo { get { return _lineInfo; } }

        /// <summary>
        /// Returns the one-based number of the line.
        /// </summary>
        public int LineNumber { get { return _lineInfo.LineIndex + 1; } }

        /// <summary>
        /// Returns the offset of the line's first character in the snapshot.
        /// </summary>
        public int OverallOffset { get { return _lineInfo.Offset; } }

        /// <summary>
        /// Returns the snapshot of the line.
        /// </summary>
        public TextDocumentSnapshot Snapshot { get { return _lineInfo.Snapshot; } }

        /// <summary>
        /// Returns the number of characters of the line without its line break.
        /// </summary>
        public int TextLength { get { return _lineInfo.TextLength; } }

        /// <summary>
        /// Returns the number of tokens of the line (at least one).
        /// </summary>
        public int TokenCount { get { return _lineInfo.LineInfoInternal.TokenCount; } }

        #endregion //Properties

        #region Methods

        /// <summary>
        /// Returns the character at <paramref name="index"/> within the line.
        /// </summary>
        public char GetCharacter(int index)
        {
            return _lineInfo.Snapshot.Text[_lineInfo.Offset + index];
        }

        /// <summary>
        /// Returns a hash code that is the same for lines that <see cref="IsSameAs"/> considers the same.
        /// </summary>
        public override int GetHashCode()
        {
            return (_lineInfo.LineIndex << 10) ^ _lineInfo.Length;
        }

        /// <summary>
        /// Returns the text of the line, with or without its line break.
        /// </summary>
        public string GetText(bool includeNewLineCharacters)
        {
            return _lineInfo.Snapshot.GetText(_lineInfo.Offset, includeNewLineCharacters ? _lineInfo.Length : _lineInfo.TextLength);
        }

        /// <summary>
        /// Returns the token with the given index within the line.
        /// </summary>
        /// <param name="tokenIndex">The zero-based index of the token.</param>
        /// <param name="splitMultilineTokens">Tokens never span lines here, so this is ignored.</param>
        public Token GetTokenAtIndex(int tokenIndex, bool splitMultilineTokens)
        {
            int offsetInLine;
            LexerToken token = _lineInfo.LineInfoInternal.GetToken(tokenIndex, out offsetInLine);
            return new Token(_lineInfo.Snapshot, token, _lineInfo.Offset + offsetInLine);
        }

        /// <summary>
        /// Returns the token holding the character at <paramref name="offsetInLine"/> (the last token for the end of the line).
        /// </summary>
        /// <param name="offsetInLine">The offset from the start of the line.</param>
        /// <param name="splitMultilineTokens">Tokens never span lines here, so this is ignored.</param>
        public Token GetTokenAtOffset(int offsetInLine, bool splitMultilineTokens)
        {
            int start, end;
            LexerToken token = _lineInfo.LineInfoInternal.GetTokenAtOffset(offsetInLine, out start, out end);
            return new Token(_lineInfo.Snapshot, token, _lineInfo.Offset + start);
        }

        /// <summary>
        /// Returns true if <paramref name="other"/> is the line with the same index and text in a snapshot of the same document.
        /// </summary>
        public bool IsSameAs(SnapshotLineInfo other)
        {
            if (other == null || other._lineInfo.LineIndex != _lineInfo.LineIndex || other._lineInfo.Length != _lineInfo.Length
                || !other.Snapshot.IsCompatibleWith(this.Snapshot))
                return false;

            return other._lineInfo == _lineInfo || string.CompareOrdinal(this.Snapshot.Text, this.OverallOffset, other.Snapshot.Text, other.OverallOffset, this.Length) == 0;
        }

        /// <summary>
        /// Returns the line number and text.
        /// </summary>
        public override string ToString()
        {
            return this.LineNumber + ": " + this.GetText(false);
        }

        #endregion //Methods
    }
}
