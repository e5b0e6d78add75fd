using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Infragistics.Documents.Parsing;
using Infragistics.Documents.Tagging;
using Infragistics.Undo;

namespace Infragistics.Documents
{
    /// <summary>
    /// An editable text document: a chain of immutable snapshots, an undo history and the language that tokenizes and parses it.
    /// </summary>
    public class TextDocument : INotifyPropertyChanged
    {
        #region Member Variables

        private readonly UndoManager _undoManager = new UndoManager();
        private TextDocumentSnapshot _currentSnapshot;
        private LanguageBase _language = new PlainTextLanguage();
        private bool _isReadOnly;
        private NewLineSequence _newLineSequence;
        private TabEntryBehavior _tabEntryBehavior;
        private int _tabExtent = 4;
        private int _parsesInProgress;
        private Tuple<TextDocumentSnapshot, List<NodeDiagnostic>> _parseResult;

        #endregion //Member Variables

        #region Constructor

        /// <summary>
        /// Creates a new empty <see cref="TextDocument"/>.
        /// </summary>
        public TextDocument()
        {
            // Every document starts from one empty snapshot. It uses the default plain-text
            // language, so CurrentSnapshot is never null.
            _currentSnapshot = new TextDocumentSnapshot(new TextDocumentVersion(this), string.Empty, _language);
        }

        #endregion //Constructor

        #region Events

        /// <summary>
        /// Raised when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised after every change of the text.
        /// </summary>
        public event EventHandler<TextChangedEventArgs> TextChanged;

        #endregion //Events

        #region Properties

        /// <summary>
        /// Returns the snapshot of the current text.
        /// </summary>
        public TextDocumentSnapshot CurrentSnapshot { get { return _currentSnapshot; } }

        /// <summary>
        /// Gets or sets whether edits are refused.
        /// </summary>
        public bool IsReadOnly
        {
            get { return _isReadOnly; }
            set
            {
                if (_isReadOnly == value)
                    return;

                _isReadOnly = value;
                this.OnPropertyChanged("IsReadOnly");
            }
        }

        /// <summary>
        /// Gets or sets the language that tokenizes and parses the document (a <see cref="PlainTextLanguage"/> by default).
        /// Setting it makes a new snapshot with the same text and raises <see cref="TextChanged"/>.
        /// </summary>
        public LanguageBase Language
        {
            get { return _language; }
            set
            {
                if (_language == value)
                    return;

                // A null language falls back to plain text, so every snapshot always has a
                // language to tokenize with.
                _language = value ?? new PlainTextLanguage();
                // The stored diagnostics came from the previous language. Clearing them keeps them
                // from being shown against the new one.
                _parseResult = null;

                TextDocumentSnapshot before = _currentSnapshot;
                // This must come after _language is assigned, because SetSnapshot reads it. The
                // empty edit CreateNext(0, 0, 0) gives a new version with unchanged text, so the
                // new snapshot carries the new language.
                this.SetSnapshot(before.Version.CreateNext(0, 0, 0), before.Text);
                this.OnPropertyChanged("Language");
                // TextChanged is raised even though the text is the same, so listeners re-tokenize
                // with the new language.
                this.RaiseTextChanged(before);
            }
        }

        /// <summary>
        /// Gets or sets the line break the editor inserts for Enter.
        /// </summary>
        public NewLineSequence NewLineSequence
        {
            get { return _newLineSequence; }
            set { _newLineSequence = value; }
        }

        /// <summary>
        /// Returns true while a <see cref="ParseAsync"/> runs.
        /// </summary>
        public bool ParseInProgress { get { return _parsesInProgress > 0; } }

        /// <summary>
        /// Gets or sets what Tab inserts and what indenting inserts.
        /// </summary>
        public TabEntryBehavior TabEntryBehavior
        {
            get { return _tabEntryBehavior; }
            set { _tabEntryBehavior = value; }
        }

        /// <summary>
        /// Gets or sets the number of columns of a tab stop (4 by default).
        /// </summary>
        public int TabExtent
        {
            get { return _tabExtent; }
            set { _tabExtent = value; }
        }

        /// <summary>
        /// Returns the undo manager that records every edit.
        /// </summary>
        public UndoManager UndoManager { get { return _undoManager; } }

        internal Tuple<TextDocumentSnapshot, List<NodeDiagnostic>> ParseResult { get { return _parseResult; } }

        #endregion //Properties

        #region Methods

        #region Public Methods

        /// <summary>
        /// Creates an aggregator of the tags of type <typeparamref name="T"/> (<see cref="IClassificationTag"/> or <see cref="IDiagnosticTag"/>).
        /// </summary>
        public DocumentTagAggregator<T> CreateTagAggregator<T>()
        {
            return new DocumentTagAggregator<T>(this);
        }

        /// <summary>
        /// Indents each non-empty line of the range by one level (a tab, or <see cref="TabExtent"/> spaces for <see cref="TabEntryBehavior.InsertTabIntelligently"/>).
        /// </summary>
        public void IndentLines(int startLineIndex, int lineCount)
        {
            // With TabExtent 4 and InsertTabIntelligently the indent is four spaces; otherwise it
            // is one tab.
            string indent = _tabEntryBehavior == TabEntryBehavior.InsertTabIntelligently ? new string(' ', _tabExtent) : "\t";
            this.ChangeLines(startLineIndex, lineCount, line =>
            {
                // TextLength excludes the line break, so empty lines are left unchanged rather
                // than given trailing whitespace.
                if (line.TextLength > 0)
                    this.Insert(line.OverallOffset, indent);
            });
        }

        /// <summary>
        /// Loads <paramref name="text"/> as a new snapshot, clears the undo history and the diagnostics and raises <see cref="TextChanged"/>.
        /// </summary>
        public void InitializeText(string text)
        {
            TextDocumentSnapshot before = _currentSnapshot;
            _parseResult = null;
            // The whole old text, from 0 for before.Length characters, is replaced by text.Length
            // new characters. This raises no undo unit.
            this.SetSnapshot(before.Version.CreateNext(0, before.Length, text.Length), text);
            // The history is cleared after the swap, because any recorded offsets and removed text
            // refer to the old text.
            _undoManager.ClearHistory();
            this.RaiseTextChanged(before);
        }

        /// <summary>
        /// Inserts <paramref name="text"/> at <paramref name="offset"/>.
        /// </summary>
        /// <returns>False if the document is read-only or the text is empty.</returns>
        public bool Insert(int offset, string text)
        {
            // An empty or null text with zero length changes nothing, so this returns false and
            // records nothing.
            return this.Replace(text, offset, 0);
        }

        /// <summary>
        /// Removes one level of leading tab or spaces (up to <see cref="TabExtent"/>) from each line of the range.
        /// </summary>
        public void OutdentLines(int startLineIndex, int lineCount)
        {
            this.ChangeLines(startLineIndex, lineCount, line =>
            {
                int count = 0;
                // Up to TabExtent leading spaces are counted, then at most one tab within the same
                // limit. With TabExtent 4, "      d" loses 4 characters and "\t c" loses 1.
                while (count < line.TextLength && count < _tabExtent && line.GetCharacter(count) == ' ')
                    count++;

                if (count < line.TextLength && count < _tabExtent && line.GetCharacter(count) == '\t')
                    count++;

                // When count is 0, Replace returns false, so lines with nothing to remove add no
                // undo unit.
                this.Replace(string.Empty, line.OverallOffset, count);
            });
        }

        /// <summary>
        /// Parses the current snapshot with the <see cref="Language"/> in the background and keeps its diagnostics.
        /// </summary>
        public async Task ParseAsync()
        {
            // The snapshot is captured before the background run, and the language is taken from
            // it rather than from the document. The diagnostics then always match the text and
            // language that produced them, even if edits or a language change happen during the
            // parse.
            TextDocumentSnapshot snapshot = _currentSnapshot;
            LanguageBase language = snapshot.Language;

            // This is a counter rather than a flag, so overlapping parses keep ParseInProgress
            // true until the last one ends. It is incremented before the first await, so
            // ParseInProgress is already true when the caller gets the task.
            Interlocked.Increment(ref _parsesInProgress);
            try
            {
                // Copying into a list enumerates the lazy Parse sequence on the pool thread. After
                // ConfigureAwait(false) the rest may run on a pool thread, hence the interlocked
                // publish below.
                List<NodeDiagnostic> diagnostics = await Task.Run(() => new List<NodeDiagnostic>(language.Parse(snapshot))).ConfigureAwait(false);
                // The loop stops when a result for a newer snapshot is already stored, or when the
                // exchange succeeds. A result of the same version is replaced.
                Tuple<TextDocumentSnapshot, List<NodeDiagnostic>> result = _parseResult;
                Tuple<TextDocumentSnapshot, List<NodeDiagnostic>> parsed = Tuple.Create(snapshot, diagnostics);

                // keep the newest result even when another parse ends at the same time
                while ((result == null || result.Item1.Version.VersionNumber <= snapshot.Version.VersionNumber)
                    && Interlocked.CompareExchange(ref _parseResult, parsed, result) != result)
                    result = _parseResult;
            }
            finally
            {
                // Decrementing in finally keeps a throwing Parse from leaving ParseInProgress true
                // for good.
                Interlocked.Decrement(ref _parsesInProgress);
            }
        }

        /// <summary>
        /// Replaces <paramref name="length"/> characters at <paramref name="offset"/> with <paramref name="text"/>.
        /// </summary>
        /// <returns>False if the document is read-only or nothing would change.</returns>
        public bool Replace(string text, int offset, int length)
        {
            // A refused edit makes no snapshot, no undo unit and no event. A null text with a
            // nonzero length is a deletion.
            if (_isReadOnly || (length == 0 && string.IsNullOrEmpty(text)))
                return false;

            text = text ?? string.Empty;

            TextDocumentSnapshot before = _currentSnapshot;
            // The removed text is read from the old snapshot before it is replaced, because the
            // undo unit needs it to restore the text.
            string removed = before.GetText(offset, length);
            // The version records the edit as start, removed length and inserted length. For
            // example, Replace("W", 12, 1) gives CreateNext(12, 1, 1).
            this.SetSnapshot(before.Version.CreateNext(offset, length, text.Length), before.Text.Remove(offset, length).Insert(offset, text));
            // Offset, inserted length and removed text are enough to build the reverse Replace.
            _undoManager.AddChange(new TextDocumentUndoUnit(this, offset, text.Length, removed));
            // This is raised last, so handlers see the new snapshot and find the edit already in
            // the undo history.
            this.RaiseTextChanged(before);
            return true;
        }

        #endregion //Public Methods

        #region Internal Methods

        // SyntaxEditorUtilities calls this after an insert or replace it made; nothing more is needed here.
        internal void OnInsertReplaceCommitted(string text, int offset)
        {
        }

        #endregion //Internal Methods

        #region Private Methods

        // applies the edit to each line of the range as one undo transaction
        private void ChangeLines(int startLineIndex, int lineCount, Action<SnapshotLineInfo> edit)
        {
            if (_isReadOnly)
                return;

            // One transaction makes the whole range a single undo step.
            UndoTransaction transaction = _undoManager.StartTransaction(null, null);
            // The line is re-read from _currentSnapshot on each pass, because each edit replaces
            // the snapshot and shifts later offsets. Indexes past LineCount are skipped. Line
            // indexes stay valid because indenting and outdenting never add or remove line breaks.
            for (int i = startLineIndex; i < startLineIndex + lineCount && i < _currentSnapshot.LineCount; i++)
                edit(_currentSnapshot.LineFromIndex(i));

            transaction.Commit();
        }

        private void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local so an unsubscribe between the check and the call
            // cannot leave it null.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        private void RaiseTextChanged(TextDocumentSnapshot before)
        {
            EventHandler<TextChangedEventArgs> handler = this.TextChanged;
            if (handler != null)
                handler(this, new TextChangedEventArgs(before, _currentSnapshot));
        }

        private void SetSnapshot(TextDocumentVersion version, string text)
        {
            // The snapshot takes the document's current language; the Language setter relies on
            // this.
            _currentSnapshot = new TextDocumentSnapshot(version, text, _language);
            this.OnPropertyChanged("CurrentSnapshot");
        }

        #endregion //Private Methods

        #endregion //Methods
    }

    #region TextChangedEventArgs

    /// <summary>
    /// Event arguments of <see cref="TextDocument.TextChanged"/>.
    /// </summary>
    public class TextChangedEventArgs : EventArgs
    {
        internal TextChangedEventArgs(TextDocumentSnapshot beforeSnapshot, TextDocumentSnapshot afterSnapshot)
        {
            this.BeforeSnapshot = beforeSnapshot;
            this.AfterSnapshot = afterSnapshot;
        }

        /// <summary>
        /// Returns the snapshot after the change.
        /// </summary>
        public TextDocumentSnapshot AfterSnapshot { get; private set; }

        /// <summary>
        /// Returns the snapshot before the change.
        /// </summary>
        public TextDocumentSnapshot BeforeSnapshot { get; private set; }
    }

    #endregion //TextChangedEventArgs

    #region TextDocumentUndoUnit

    /// <summary>
    /// The undo unit of one edit of a <see cref="TextDocument"/>: executing it reverts the edit.
    /// </summary>
    public class TextDocumentUndoUnit : UndoUnit
    {
        #region Member Variables

        private readonly TextDocument _document;
        private readonly int _offset;
        private readonly int _insertedLength;
        private readonly string _removedText;

        #endregion //Member Variables

        #region Constructor

        /// <summary>
        /// The values describe the edit as it was made: where it was made, how many characters it
        /// inserted and the text it removed.
        /// </summary>
        internal TextDocumentUndoUnit(TextDocument document, int offset, int insertedLength, string removedText)
        {
            _document = document;
            _offset = offset;
            _insertedLength = insertedLength;
            _removedText = removedText;
        }

        #endregion //Constructor

        #region Properties

        /// <summary>
        /// Gets or sets an action called after the unit has reverted its edit.
        /// </summary>
        public Action<TextDocumentUndoUnit, UndoExecuteContext> ExecuteAction { get; set; }

        /// <summary>
        /// Returns the document.
        /// </summary>
        public override object Target { get { return _document; } }

        #endregion //Properties

        #region Methods

        /// <summary>
        /// Reverts the edit (which records the opposite unit) and then calls <see cref="ExecuteAction"/>.
        /// </summary>
        protected override bool Execute(UndoExecuteContext executeInfo)
        {
            // The inserted characters are replaced by the removed text. This fails, and
            // ExecuteAction is not called, when the document is read-only.
            if (!_document.Replace(_removedText, _offset, _insertedLength))
                return false;

            if (this.ExecuteAction != null)
                this.ExecuteAction(this, executeInfo);

            return true;
        }

        /// <summary>
        /// Returns a description of the edit.
        /// </summary>
        public override string GetDescription(UndoHistoryItemType itemType, bool detailed)
        {
            // No removed text means an insert, no inserted characters means a delete, and both
            // means a replace.
            return _removedText.Length == 0 ? "Insert" : _insertedLength == 0 ? "Delete" : "Replace";
        }

        #endregion //Methods
    }

    #endregion //TextDocumentUndoUnit

    #region NewLineSequence

    /// <summary>
    /// The characters of a line break.
    /// </summary>
    public enum NewLineSequence
    {
        /// <summary>"\r\n"</summary>
        CarriageReturnLineFeed,

        /// <summary>"\n"</summary>
        LineFeed,

        /// <summary>"\r"</summary>
        CarriageReturn,
    }

    #endregion //NewLineSequence

    #region TabEntryBehavior

    /// <summary>
    /// What Tab and indenting insert.
    /// </summary>
    public enum TabEntryBehavior
    {
        /// <summary>A tab character.</summary>
        InsertTab,

        /// <summary>Spaces up to the next tab stop (<see cref="TextDocument.TabExtent"/> spaces when indenting).</summary>
        InsertTabIntelligently,
    }

    #endregion //TabEntryBehavior

    #region TextDocumentUtilities

    /// <summary>
    /// Helpers for text documents.
    /// </summary>
    public static class TextDocumentUtilities
    {
        /// <summary>
        /// Returns the characters of <paramref name="newLineSequence"/>.
        /// </summary>
        public static string GetNewLineChars(NewLineSequence newLineSequence)
        {
            // Any value not listed falls to "\r\n", the same as CarriageReturnLineFeed.
            switch (newLineSequence)
            {
                case NewLineSequence.LineFeed:
                    return "\n";
                case NewLineSequence.CarriageReturn:
                    return "\r";
                default:
                    return "\r\n";
            }
        }
    }

    #endregion //TextDocumentUtilities
}
