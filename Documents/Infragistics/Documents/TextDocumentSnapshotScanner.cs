using System;
using Infragistics.Documents.Parsing;

namespace Infragistics.Documents
{
    #region TokenScanType

    /// <summary>
    /// Which tokens <see cref="TextDocumentSnapshotScanner.SeekToToken"/> considers.
    /// </summary>
    public enum TokenScanType
    {
        /// <summary>The tokens after the current one, up to the end of the snapshot.</summary>
        Valid,
    }

    #endregion //TokenScanType

    #region TextDocumentSnapshotScanner

    /// <summary>
    /// Moves through the tokens and words of a <see cref="TextDocumentSnapshot"/>.
    /// </summary>
    public class TextDocumentSnapshotScanner
    {
        #region Member Variables

        private readonly TextDocumentSnapshot _snapshot;
        private int _currentOffset;

        #endregion //Member Variables

        #region Constructor

        internal TextDocumentSnapshotScanner(TextDocumentSnapshot snapshot)
        {
            _snapshot = snapshot;
        }

        #endregion //Constructor

        #region Properties

        /// <summary>
        /// Gets or sets the offset of the scanner in the snapshot.
        /// </summary>
        public int CurrentOffset
        {
            get { return _currentOffset; }
            set { _currentOffset = value; }
        }

        /// <summary>
        /// Returns the token holding the character at <see cref="CurrentOffset"/>.
        /// </summary>
        public Token CurrentToken
        {
            get { return _snapshot.TokenLineBuffer.TokenFromOffset(_currentOffset, true); }
        }

        /// <summary>
        /// Returns the word (run of letters, digits and '_') holding the character at <see cref="CurrentOffset"/>; null if that character is not in a word.
        /// </summary>
        public Word? CurrentWord
        {
            get
            {
                string text = _snapshot.Text;
                int start = _currentOffset;
                int end = _currentOffset;

                while (end < text.Length && IsWordChar(text[end]))
                    end++;

                if (end == _currentOffset)
                    return null;

                while (start > 0 && IsWordChar(text[start - 1]))
                    start--;

                return new Word(new SnapshotSpan(_snapshot, start, end - start));
            }
        }

        #endregion //Properties

        #region Methods

        /// <summary>
        /// Moves <see cref="CurrentOffset"/> to the start of the next token that passes <paramref name="tokenFilter"/>.
        /// </summary>
        /// <returns>False if no later token passes the filter; the offset is then unchanged.</returns>
        public bool SeekToToken(TokenScanType scanType, Func<Token, bool> tokenFilter)
        {
            Token token = this.CurrentToken;
            while (!token.IsEndOfStream)
            {
                token = _snapshot.TokenLineBuffer.TokenFromOffset(token.OverallEnd, true);
                if (tokenFilter(token))
                {
                    _currentOffset = token.OverallOffset;
                    return true;
                }
            }

            return false;
        }

        internal static bool IsWordChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_';
        }

        #endregion //Methods
    }

    #endregion //TextDocumentSnapshotScanner
}
