using System.Collections.Generic;
using Infragistics.Documents.Parsing;

namespace Infragistics.Documents
{
    #region PointTrackingMode

    /// <summary>
    /// How a <see cref="SnapshotPoint"/> moves when it is translated across a change at its position.
    /// </summary>
    public enum PointTrackingMode
    {
        /// <summary>A point at an insertion position moves after the inserted text; a point in replaced text moves to its end.</summary>
        Positive,

        /// <summary>A point at an insertion position stays before the inserted text; a point in replaced text moves to its start.</summary>
        Negative,

        /// <summary>Same translation as <see cref="Positive"/>.</summary>
        OnOrAfter,

        /// <summary>Same translation as <see cref="Negative"/>.</summary>
        OnOrBefore,

        /// <summary>The point follows its line (tracking the end of the line's text) and becomes the start of that line in the target snapshot.</summary>
        EndOfLine,

        /// <summary>Same translation as <see cref="Positive"/>, the default; used by callers that keep the caret's position preference.</summary>
        ToPreviousSnapshot,
    }

    #endregion //PointTrackingMode

    #region SpanTrackingMode

    /// <summary>
    /// How a <see cref="SnapshotSpan"/> changes when it is translated across a change at its edges.
    /// </summary>
    public enum SpanTrackingMode
    {
        /// <summary>The span does not grow when text is inserted at its start or end.</summary>
        EdgeExclusive,
    }

    #endregion //SpanTrackingMode

    #region SnapshotPoint

    /// <summary>
    /// A character offset in a specific <see cref="TextDocumentSnapshot"/>.
    /// </summary>
    public struct SnapshotPoint
    {
        #region Member Variables

        private readonly TextDocumentSnapshot _snapshot;
        private readonly int _position;

        #endregion //Member Variables

        #region Constructor

        /// <summary>
        /// Creates a new <see cref="SnapshotPoint"/>.
        /// </summary>
        /// <param name="snapshot">The snapshot.</param>
        /// <param name="position">The character offset in the snapshot.</param>
        public SnapshotPoint(TextDocumentSnapshot snapshot, int position)
        {
            _snapshot = snapshot;
            _position = position;
        }

        #endregion //Constructor

        #region Properties

        /// <summary>
        /// Returns the character offset in the snapshot.
        /// </summary>
        public int Position { get { return _position; } }

        /// <summary>
        /// Returns the snapshot.
        /// </summary>
        public TextDocumentSnapshot Snapshot { get { return _snapshot; } }

        #endregion //Properties

        #region Methods

        /// <summary>
        /// Returns true if <paramref name="obj"/> is a <see cref="SnapshotPoint"/> with the same snapshot and position.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is SnapshotPoint && this == (SnapshotPoint)obj;
        }

        /// <summary>
        /// Returns the point of <paramref name="associatedSnapshot"/> at <paramref name="textLocation"/>.
        /// </summary>
        public static SnapshotPoint FromTextLocation(TextLocation textLocation, TextDocumentSnapshot associatedSnapshot)
        {
            return new SnapshotPoint(associatedSnapshot, associatedSnapshot.OffsetFromLocation(textLocation));
        }

        /// <summary>
        /// Returns a hash code for the point.
        /// </summary>
        public override int GetHashCode()
        {
            return _position;
        }

        /// <summary>
        /// Returns the line and character of the point.
        /// </summary>
        public TextLocation GetTextLocation()
        {
            return _snapshot.LocationFromOffset(_position);
        }

        /// <summary>
        /// Translates the point to another snapshot of the same document with <see cref="PointTrackingMode.Positive"/>.
        /// </summary>
        public SnapshotPoint TranslateTo(TextDocumentSnapshot targetSnapshot)
        {
            return this.TranslateTo(targetSnapshot, PointTrackingMode.Positive);
        }

        /// <summary>
        /// Translates the point to another (later or earlier) snapshot of the same document.
        /// </summary>
        public SnapshotPoint TranslateTo(TextDocumentSnapshot targetSnapshot, PointTrackingMode trackingMode)
        {
            if (trackingMode != PointTrackingMode.EndOfLine)
                return new SnapshotPoint(targetSnapshot, TextDocumentVersion.Translate(_snapshot.Version, targetSnapshot.Version, _position, trackingMode == PointTrackingMode.Negative || trackingMode == PointTrackingMode.OnOrBefore));

            SnapshotLineInfo line = _snapshot.LineFromOffset(_position);
            int position = TextDocumentVersion.Translate(_snapshot.Version, targetSnapshot.Version, line.OverallOffset + line.TextLength, true);
            return new SnapshotPoint(targetSnapshot, targetSnapshot.LineFromOffset(position).OverallOffset);
        }

        #endregion //Methods

        #region Operators

        /// <summary>
        /// Returns the point moved by <paramref name="offset"/> characters.
        /// </summary>
        public static SnapshotPoint operator +(SnapshotPoint point, int offset)
        {
            return new SnapshotPoint(point._snapshot, point._position + offset);
        }

        /// <summary>
        /// Returns true if both points have the same snapshot and position.
        /// </summary>
        public static bool operator ==(SnapshotPoint left, SnapshotPoint right)
        {
            return left._snapshot == right._snapshot && left._position == right._position;
        }

        /// <summary>
        /// Returns true if the points differ in snapshot or position.
        /// </summary>
        public static bool operator !=(SnapshotPoint left, SnapshotPoint right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Returns the position of the point.
        /// </summary>
        public static implicit operator int(SnapshotPoint point)
        {
            return point._position;
        }

        #endregion //Operators
    }

    #endregion //SnapshotPoint

    #region SnapshotSpan

    /// <summary>
    /// A range of characters in a specific <see cref="TextDocumentSnapshot"/>.
    /// </summary>
    public struct SnapshotSpan
    {
        #region Member Variables

        private readonly TextDocumentSnapshot _snapshot;
        private readonly TextSpan _span;

        #endregion //Member Variables

        #region Constructor

        /// <summary>
        /// Creates a new <see cref="SnapshotSpan"/>.
        /// </summary>
        /// <param name="snapshot">The snapshot.</param>
        /// <param name="span">The range of characters.</param>
        public SnapshotSpan(TextDocumentSnapshot snapshot, TextSpan span)
        {
            _snapshot = snapshot;
            _span = span;
        }

        /// <summary>
        /// Creates a new <see cref="SnapshotSpan"/>.
        /// </summary>
        /// <param name="snapshot">The snapshot.</param>
        /// <param name="offset">The offset of the first character.</param>
        /// <param name="length">The number of characters.</param>
        public SnapshotSpan(TextDocumentSnapshot snapshot, int offset, int length)
            : this(snapshot, new TextSpan(offset, length))
        {
        }

        #endregion //Constructor

        #region Properties

        /// <summary>
        /// Returns the point just past the span.
        /// </summary>
        public SnapshotPoint End { get { return new SnapshotPoint(_snapshot, _span.End); } }

        /// <summary>
        /// Returns the offset of the first character.
        /// </summary>
        public int Offset { get { return _span.Offset; } }

        /// <summary>
        /// Returns the snapshot.
        /// </summary>
        public TextDocumentSnapshot Snapshot { get { return _snapshot; } }

        /// <summary>
        /// Returns the point of the first character.
        /// </summary>
        public SnapshotPoint Start { get { return new SnapshotPoint(_snapshot, _span.Offset); } }

        /// <summary>
        /// Returns the range of characters.
        /// </summary>
        public TextSpan TextSpan { get { return _span; } }

        #endregion //Properties

        #region Methods

        /// <summary>
        /// Translates the span to another (later or earlier) snapshot of the same document.
        /// </summary>
        public SnapshotSpan TranslateTo(TextDocumentSnapshot targetSnapshot, SpanTrackingMode trackingMode)
        {
            int start = TextDocumentVersion.Translate(_snapshot.Version, targetSnapshot.Version, _span.Offset, false);
            int end = TextDocumentVersion.Translate(_snapshot.Version, targetSnapshot.Version, _span.End, true);
            return new SnapshotSpan(targetSnapshot, start, System.Math.Max(0, end - start));
        }

        #endregion //Methods
    }

    #endregion //SnapshotSpan

    #region NormalizedSnapshotSpanCollection

    /// <summary>
    /// A read-only list of snapshot spans, sorted by offset, with overlapping and adjoining spans merged.
    /// </summary>
    public class NormalizedSnapshotSpanCollection : System.Collections.ObjectModel.ReadOnlyCollection<SnapshotSpan>
    {
        /// <summary>
        /// Creates a new <see cref="NormalizedSnapshotSpanCollection"/> from spans of one snapshot.
        /// </summary>
        public NormalizedSnapshotSpanCollection(IEnumerable<SnapshotSpan> spans)
            : base(Normalize(spans))
        {
        }

        private static IList<SnapshotSpan> Normalize(IEnumerable<SnapshotSpan> spans)
        {
            List<SnapshotSpan> sorted = new List<SnapshotSpan>(spans);
            sorted.Sort((a, b) => a.Offset.CompareTo(b.Offset));

            List<SnapshotSpan> result = new List<SnapshotSpan>(sorted.Count);
            foreach (SnapshotSpan span in sorted)
            {
                int last = result.Count - 1;
                if (last >= 0 && span.Offset <= result[last].TextSpan.End)
                {
                    int end = System.Math.Max(span.TextSpan.End, result[last].TextSpan.End);
                    result[last] = new SnapshotSpan(span.Snapshot, result[last].Offset, end - result[last].Offset);
                }
                else
                    result.Add(span);
            }

            return result;
        }
    }

    #endregion //NormalizedSnapshotSpanCollection
}
