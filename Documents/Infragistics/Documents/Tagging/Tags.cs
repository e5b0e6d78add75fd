using System.Collections.Generic;
using Infragistics.Documents.Parsing;

namespace Infragistics.Documents.Tagging
{
    #region Interfaces

    /// <summary>
    /// A tag giving the classification of a span.
    /// </summary>
    public interface IClassificationTag
    {
        /// <summary>
        /// Returns the classification type, or null if <see cref="ClassificationTypeKey"/> names it.
        /// </summary>
        ClassificationType ClassificationType { get; }

        /// <summary>
        /// Returns the key of the classification type.
        /// </summary>
        string ClassificationTypeKey { get; }
    }

    /// <summary>
    /// A tag holding a diagnostic of the document's language.
    /// </summary>
    public interface IDiagnosticTag
    {
        /// <summary>
        /// Returns the diagnostic.
        /// </summary>
        NodeDiagnostic Diagnostic { get; }
    }

    /// <summary>
    /// A tag with the span it applies to.
    /// </summary>
    public interface ITagSpan<T>
    {
        /// <summary>
        /// Returns the span the tag applies to.
        /// </summary>
        SnapshotSpan Span { get; }

        /// <summary>
        /// Returns the tag.
        /// </summary>
        T Tag { get; }
    }

    #endregion //Interfaces

    #region ClassificationTag

    /// <summary>
    /// A tag giving the classification type of a span.
    /// </summary>
    public class ClassificationTag : IClassificationTag
    {
        /// <summary>
        /// Creates a new <see cref="ClassificationTag"/>.
        /// </summary>
        public ClassificationTag(ClassificationType classificationType)
        {
            this.ClassificationType = classificationType;
        }

        /// <summary>
        /// Returns the classification type.
        /// </summary>
        public ClassificationType ClassificationType { get; private set; }

        /// <summary>
        /// Returns the key of the classification type.
        /// </summary>
        public string ClassificationTypeKey
        {
            get { return this.ClassificationType != null ? this.ClassificationType.Key : null; }
        }
    }

    #endregion //ClassificationTag

    #region DocumentTagAggregator<T>

    /// <summary>
    /// Gives the tags of type <typeparamref name="T"/> of a <see cref="TextDocument"/>: <see cref="IClassificationTag"/> for every drawn token,
    /// <see cref="IDiagnosticTag"/> for the diagnostics of the last parse.
    /// </summary>
    public class DocumentTagAggregator<T>
    {
        #region Member Variables

        private readonly TextDocument _document;

        #endregion //Member Variables

        #region Constructor

        internal DocumentTagAggregator(TextDocument document)
        {
            _document = document;
        }

        #endregion //Constructor

        #region Methods

        /// <summary>
        /// Returns the tags that intersect <paramref name="spans"/>, in the spans' snapshot, ordered by offset.
        /// </summary>
        public IEnumerable<ITagSpan<T>> GetTags(NormalizedSnapshotSpanCollection spans)
        {
            if (typeof(T) == typeof(IClassificationTag))
                return (IEnumerable<ITagSpan<T>>)GetClassificationTags(spans);

            if (typeof(T) == typeof(IDiagnosticTag))
                return (IEnumerable<ITagSpan<T>>)GetDiagnosticTags(_document, spans);

            return new ITagSpan<T>[0];
        }

        // a tag for the text of every token that is not only a line break
        private static IEnumerable<ITagSpan<IClassificationTag>> GetClassificationTags(NormalizedSnapshotSpanCollection spans)
        {
            foreach (SnapshotSpan span in spans)
            {
                TextDocumentSnapshot snapshot = span.Snapshot;
                int lastLine = snapshot.LineFromOffset(span.TextSpan.End).LineIndex;

                foreach (SnapshotLineInfo line in snapshot.GetLines(snapshot.LineFromOffset(span.Offset).LineIndex, false))
                {
                    if (line.LineIndex > lastLine)
                        break;

                    for (int i = 0; i < line.TokenCount; i++)
                    {
                        Token token = line.GetTokenAtIndex(i, true);
                        int textLength = token.Length - token.LexerToken.NewLineCharCount;

                        if (textLength > 0 && token.OverallOffset < span.TextSpan.End && token.OverallOffset + textLength > span.Offset)
                            yield return new TagSpan<IClassificationTag>(new SnapshotSpan(snapshot, token.OverallOffset, textLength), new ClassificationTag(token.TerminalSymbol.ClassificationType));
                    }
                }
            }
        }

        // the diagnostics of the last parse, translated to the spans' snapshot
        private static IEnumerable<ITagSpan<IDiagnosticTag>> GetDiagnosticTags(TextDocument document, NormalizedSnapshotSpanCollection spans)
        {
            List<ITagSpan<IDiagnosticTag>> tags = new List<ITagSpan<IDiagnosticTag>>();
            var result = document.ParseResult;

            if (result == null || spans.Count == 0 || !result.Item1.IsCompatibleWith(spans[0].Snapshot))
                return tags;

            foreach (NodeDiagnostic diagnostic in result.Item2)
            {
                SnapshotSpan translated = new SnapshotSpan(result.Item1, diagnostic.Span).TranslateTo(spans[0].Snapshot, SpanTrackingMode.EdgeExclusive);

                foreach (SnapshotSpan span in spans)
                {
                    if (translated.Offset <= span.TextSpan.End && translated.TextSpan.End >= span.Offset)
                    {
                        tags.Add(new TagSpan<IDiagnosticTag>(translated, new DiagnosticTag(diagnostic)));
                        break;
                    }
                }
            }

            tags.Sort((a, b) => a.Span.Offset.CompareTo(b.Span.Offset));
            return tags;
        }

        #endregion //Methods
    }

    #endregion //DocumentTagAggregator<T>

    #region Private Classes

    internal class TagSpan<T> : ITagSpan<T>
    {
        internal TagSpan(SnapshotSpan span, T tag)
        {
            this.Span = span;
            this.Tag = tag;
        }

        public SnapshotSpan Span { get; private set; }

        public T Tag { get; private set; }
    }

    internal class DiagnosticTag : IDiagnosticTag
    {
        internal DiagnosticTag(NodeDiagnostic diagnostic)
        {
            this.Diagnostic = diagnostic;
        }

        public NodeDiagnostic Diagnostic { get; private set; }
    }

    #endregion //Private Classes
}
