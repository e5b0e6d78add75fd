using System.Collections.Generic;
using Infragistics.Documents.Lexing;

namespace Infragistics.Documents.Parsing
{
    #region DiagnosticSeverity

    /// <summary>
    /// The severity of a <see cref="NodeDiagnostic"/>.
    /// </summary>
    public enum DiagnosticSeverity
    {
        /// <summary>An error.</summary>
        Error,

        /// <summary>A warning.</summary>
        Warning,

        /// <summary>Information only.</summary>
        Information,
    }

    #endregion //DiagnosticSeverity

    #region NodeDiagnostic

    /// <summary>
    /// A message reported by a language about a span of a snapshot.
    /// </summary>
    public struct NodeDiagnostic
    {
        #region Member Variables

        private readonly DiagnosticSeverity _severity;
        private readonly TextSpan _span;
        private readonly string _message;

        #endregion //Member Variables

        #region Constructor

        /// <summary>
        /// Creates a new <see cref="NodeDiagnostic"/>.
        /// </summary>
        /// <param name="severity">The severity.</param>
        /// <param name="span">The span of the parsed snapshot the message is about.</param>
        /// <param name="message">The message.</param>
        public NodeDiagnostic(DiagnosticSeverity severity, TextSpan span, string message)
        {
            _severity = severity;
            _span = span;
            _message = message;
        }

        #endregion //Constructor

        #region Properties

        /// <summary>
        /// Returns the severity.
        /// </summary>
        public DiagnosticSeverity Severity { get { return _severity; } }

        /// <summary>
        /// Returns the span of the parsed snapshot the message is about.
        /// </summary>
        public TextSpan Span { get { return _span; } }

        #endregion //Properties

        #region ToString

        /// <summary>
        /// Returns the message.
        /// </summary>
        public override string ToString()
        {
            return _message;
        }

        #endregion //ToString
    }

    #endregion //NodeDiagnostic

    #region LanguageBase

    /// <summary>
    /// A language of a <see cref="TextDocument"/>: it splits lines into tokens and reports diagnostics.
    /// </summary>
    public abstract class LanguageBase
    {
        /// <summary>
        /// Splits the text of one line (without its line break) into tokens that cover it from start to end.
        /// </summary>
        /// <param name="lineText">The text of the line without its line break characters.</param>
        public abstract IEnumerable<LexerToken> Tokenize(string lineText);

        /// <summary>
        /// Returns the diagnostics of a snapshot. Called on a background thread; the default reports none.
        /// </summary>
        /// <param name="snapshot">The snapshot to parse.</param>
        public virtual IEnumerable<NodeDiagnostic> Parse(TextDocumentSnapshot snapshot)
        {
            return new NodeDiagnostic[0];
        }
    }

    #endregion //LanguageBase

    #region PlainTextLanguage

    /// <summary>
    /// The default language: runs of whitespace, words and other characters; no diagnostics.
    /// </summary>
    public class PlainTextLanguage : LanguageBase
    {
        #region Member Variables

        private static readonly TerminalSymbol s_whitespaceSymbol = new TerminalSymbol(LanguageElement.LineWhitespace, ClassificationType.Whitespace);
        private static readonly TerminalSymbol s_textSymbol = new TerminalSymbol(LanguageElement.Text, ClassificationType.PlainText);

        #endregion //Member Variables

        #region Tokenize

        /// <summary>
        /// Splits a line into runs of whitespace, runs of word characters and runs of other characters.
        /// </summary>
        public override IEnumerable<LexerToken> Tokenize(string lineText)
        {
            int i = 0;
            while (i < lineText.Length)
            {
                int start = i;
                int kind = GetCharKind(lineText[i]);

                while (i < lineText.Length && GetCharKind(lineText[i]) == kind)
                    i++;

                yield return new LexerToken(kind == 0 ? s_whitespaceSymbol : s_textSymbol, i - start);
            }
        }

        // 0: whitespace, 1: word character, 2: other
        private static int GetCharKind(char c)
        {
            return char.IsWhiteSpace(c) ? 0 : TextDocumentSnapshotScanner.IsWordChar(c) ? 1 : 2;
        }

        #endregion //Tokenize
    }

    #endregion //PlainTextLanguage
}
