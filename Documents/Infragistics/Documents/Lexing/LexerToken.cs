using Infragistics.Documents.Parsing;

namespace Infragistics.Documents.Lexing
{
    /// <summary>
    /// A token produced by a language's lexer: a terminal symbol and the number of characters it spans.
    /// </summary>
    public struct LexerToken
    {
        #region Member Variables

        private readonly TerminalSymbol _terminalSymbol;
        private readonly int _length;
        private readonly int _newLineCharCount;

        #endregion //Member Variables

        #region Constructor

        /// <summary>
        /// Creates a new <see cref="LexerToken"/>.
        /// </summary>
        /// <param name="terminalSymbol">The symbol of the token.</param>
        /// <param name="length">The number of characters of the token.</param>
        public LexerToken(TerminalSymbol terminalSymbol, int length)
            : this(terminalSymbol, length, 0)
        {
        }

        internal LexerToken(TerminalSymbol terminalSymbol, int length, int newLineCharCount)
        {
            _terminalSymbol = terminalSymbol;
            _length = length;
            _newLineCharCount = newLineCharCount;
        }

        #endregion //Constructor

        #region Properties

        /// <summary>
        /// Returns the number of characters of the token, including its trailing line break characters.
        /// </summary>
        public int Length { get { return _length; } }

        /// <summary>
        /// Returns the number of line break characters at the end of the token (only a line's last token has any).
        /// </summary>
        public int NewLineCharCount { get { return _newLineCharCount; } }

        /// <summary>
        /// Returns the symbol of the token.
        /// </summary>
        public TerminalSymbol TerminalSymbol { get { return _terminalSymbol; } }

        #endregion //Properties
    }
}
