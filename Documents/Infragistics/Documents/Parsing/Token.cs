using Infragistics.Documents.Lexing;

namespace Infragistics.Documents.Parsing
{
    #region LanguageElement

    /// <summary>
    /// The kind of element a <see cref="TerminalSymbol"/> represents.
    /// </summary>
    public enum LanguageElement
    {
        /// <summary>Any text that is not whitespace or a line break.</summary>
        Text,

        /// <summary>A run of spaces or tabs within a line.</summary>
        LineWhitespace,

        /// <summary>Line break characters only.</summary>
        NewLine,

        /// <summary>The zero-length token at the end of the document.</summary>
        EndOfStream,
    }

    #endregion //LanguageElement

    #region TerminalSymbol

    /// <summary>
    /// Describes a kind of token: its language element and classification.
    /// </summary>
    public class TerminalSymbol
    {
        #region Member Variables

        internal static readonly TerminalSymbol NewLine = new TerminalSymbol(LanguageElement.NewLine, ClassificationType.Whitespace);
        internal static readonly TerminalSymbol EndOfStream = new TerminalSymbol(LanguageElement.EndOfStream, ClassificationType.Whitespace);

        private readonly LanguageElement _languageElement;
        private readonly ClassificationType _classificationType;

        #endregion //Member Variables

        #region Constructor

        /// <summary>
        /// Creates a new <see cref="TerminalSymbol"/>.
        /// </summary>
        /// <param name="languageElement">The kind of element.</param>
        /// <param name="classificationType">The classification used to draw tokens of this symbol.</param>
        public TerminalSymbol(LanguageElement languageElement, ClassificationType classificationType)
        {
            _languageElement = languageElement;
            _classificationType = classificationType;
        }

        #endregion //Constructor

        #region Properties

        /// <summary>
        /// Returns the classification used to draw tokens of this symbol.
        /// </summary>
        public ClassificationType ClassificationType { get { return _classificationType; } }

        /// <summary>
        /// Returns true for the symbol of the zero-length token at the end of the document.
        /// </summary>
        public bool IsEndOfStream { get { return _languageElement == LanguageElement.EndOfStream; } }

        /// <summary>
        /// Returns the kind of element the symbol represents.
        /// </summary>
        public LanguageElement LanguageElement { get { return _languageElement; } }

        #endregion //Properties
    }

    #endregion //TerminalSymbol

    #region Token

    /// <summary>
    /// A token of a snapshot: a <see cref="Lexing.LexerToken"/> at an offset.
    /// </summary>
    public struct Token
    {
        #region Member Variables

        private readonly TextDocumentSnapshot _snapshot;
        private readonly LexerToken _lexerToken;
        private readonly int _overallOffset;

        #endregion //Member Variables

        #region Constructor

        internal Token(TextDocumentSnapshot snapshot, LexerToken lexerToken, int overallOffset)
        {
            _snapshot = snapshot;
            _lexerToken = lexerToken;
            _overallOffset = overallOffset;
        }

        #endregion //Constructor

        #region Properties

        /// <summary>
        /// Returns true if this is the zero-length token at the end of the document.
        /// </summary>
        public bool IsEndOfStream { get { return _lexerToken.TerminalSymbol.IsEndOfStream; } }

        /// <summary>
        /// Returns the number of characters of the token, including trailing line break characters.
        /// </summary>
        public int Length { get { return _lexerToken.Length; } }

        /// <summary>
        /// Returns the lexer token.
        /// </summary>
        public LexerToken LexerToken { get { return _lexerToken; } }

        /// <summary>
        /// Returns the offset in the snapshot just past the token.
        /// </summary>
        public int OverallEnd { get { return _overallOffset + _lexerToken.Length; } }

        /// <summary>
        /// Returns the offset of the token in the snapshot.
        /// </summary>
        public int OverallOffset { get { return _overallOffset; } }

        /// <summary>
        /// Returns the span of the token in the snapshot.
        /// </summary>
        public TextSpan Span { get { return new TextSpan(_overallOffset, _lexerToken.Length); } }

        /// <summary>
        /// Returns the symbol of the token.
        /// </summary>
        public TerminalSymbol TerminalSymbol { get { return _lexerToken.TerminalSymbol; } }

        /// <summary>
        /// Returns the text of the token, including trailing line break characters.
        /// </summary>
        public string Text { get { return _snapshot.GetText(_overallOffset, _lexerToken.Length); } }

        #endregion //Properties

        #region Methods

        /// <summary>
        /// Returns true if <paramref name="obj"/> is the same token of the same snapshot.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is Token))
                return false;

            Token other = (Token)obj;
            return other._snapshot == _snapshot && other._overallOffset == _overallOffset
                && other._lexerToken.Length == _lexerToken.Length && other._lexerToken.TerminalSymbol == _lexerToken.TerminalSymbol;
        }

        /// <summary>
        /// Returns a hash code for the token.
        /// </summary>
        public override int GetHashCode()
        {
            return (_overallOffset << 8) ^ _lexerToken.Length;
        }

        #endregion //Methods
    }

    #endregion //Token

    #region Word

    /// <summary>
    /// A run of letters, digits and underscores in a snapshot.
    /// </summary>
    public struct Word
    {
        private readonly SnapshotSpan _span;

        internal Word(SnapshotSpan span)
        {
            _span = span;
        }

        /// <summary>
        /// Returns the span of the word.
        /// </summary>
        public SnapshotSpan Span { get { return _span; } }
    }

    #endregion //Word
}
