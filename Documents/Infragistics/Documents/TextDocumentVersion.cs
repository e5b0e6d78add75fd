/*
 * Links versions of a document by the one edit that produced each, so a position can be carried
 * forward or backward across any number of edits. Each version stores the offset, old length and
 * new length of its change; CreateNext appends a version, and Translate walks the chain, applying
 * Map once per change and swapping the lengths when going backward.
 */
namespace Infragistics.Documents
{
    /// <summary>
    /// A version of a <see cref="TextDocument"/>; versions are chained by the changes between them.
    /// </summary>
    public class TextDocumentVersion
    {
        #region Member Variables

        private readonly TextDocument _document;
        private readonly int _versionNumber;
        private readonly TextDocumentVersion _previous;
        private TextDocumentVersion _next;

        // the change that led from _previous to this version
        private readonly int _changeOffset;
        private readonly int _changeOldLength;
        private readonly int _changeNewLength;

        #endregion //Member Variables

        #region Constructor

        /// <summary>
        /// The first version has number zero and an empty change.
        /// </summary>
        internal TextDocumentVersion(TextDocument document)
        {
            _document = document;
        }

        private TextDocumentVersion(TextDocumentVersion previous, int offset, int oldLength, int newLength)
        {
            _document = previous._document;
            _versionNumber = previous._versionNumber + 1;
            _previous = previous;
            _changeOffset = offset;
            _changeOldLength = oldLength;
            _changeNewLength = newLength;
        }

        #endregion //Constructor

        #region Properties

        /// <summary>
        /// Returns the number of the version, one more than that of the version before it.
        /// </summary>
        public int VersionNumber { get { return _versionNumber; } }

        internal TextDocument Document { get { return _document; } }

        #endregion //Properties

        #region Methods

        internal TextDocumentVersion CreateNext(int offset, int oldLength, int newLength)
        {
            // Only the most recent version created from this one is reachable forward.
            _next = new TextDocumentVersion(this, offset, oldLength, newLength);
            return _next;
        }

        // translates a position of version 'from' to version 'to' through the changes between them
        internal static int Translate(TextDocumentVersion from, TextDocumentVersion to, int position, bool negative)
        {
            if (from._versionNumber < to._versionNumber)
            {
                // Starts after 'from', whose own change is already in its text, and includes the
                // change of 'to'.
                for (TextDocumentVersion v = from._next; v != null; v = v._next)
                {
                    position = Map(position, v._changeOffset, v._changeOldLength, v._changeNewLength, negative);
                    if (v == to)
                        break;
                }
            }
            else
            {
                // Undoes each version's change by mapping with new and old lengths swapped,
                // stopping before 'to' so its change stays applied.
                for (TextDocumentVersion v = from; v != to && v != null; v = v._previous)
                    position = Map(position, v._changeOffset, v._changeNewLength, v._changeOldLength, negative);
            }

            return position;
        }

        private static int Map(int position, int offset, int oldLength, int newLength, bool negative)
        {
            if (position < offset)
                return position;

            // Example: offset 10, old length 2, new length 5: position 12 (the replaced range's
            // end) becomes 15 and position 20 becomes 23.
            if (position > offset + oldLength || (position == offset + oldLength && oldLength > 0))
                return position + newLength - oldLength;

            // Positions inside the replaced range, or at a pure insertion, go to its start if
            // negative, else its end: position 11 becomes 10 or 15.
            return negative ? offset : offset + newLength;
        }

        #endregion //Methods
    }
}
