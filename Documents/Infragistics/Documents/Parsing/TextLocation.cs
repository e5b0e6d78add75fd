namespace Infragistics.Documents.Parsing
{
    #region TextLocation

    /// <summary>
    /// A position in a document given as a zero-based line index and a zero-based character index within that line.
    /// </summary>
    public struct TextLocation
    {
        #region Member Variables

        private readonly int _line;
        private readonly int _character;

        #endregion //Member Variables

        #region Constructor

        /// <summary>
        /// Creates a new <see cref="TextLocation"/>.
        /// </summary>
        /// <param name="line">The zero-based line index.</param>
        /// <param name="character">The zero-based character index within the line.</param>
        public TextLocation(int line, int character)
        {
            _line = line;
            _character = character;
        }

        #endregion //Constructor

        #region Properties

        /// <summary>
        /// Returns the zero-based character index within the line.
        /// </summary>
        public int Character { get { return _character; } }

        /// <summary>
        /// Returns the zero-based line index.
        /// </summary>
        public int Line { get { return _line; } }

        #endregion //Properties

        #region Methods

        /// <summary>
        /// Returns true if <paramref name="obj"/> is a <see cref="TextLocation"/> with the same line and character.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is TextLocation && this == (TextLocation)obj;
        }

        /// <summary>
        /// Returns a hash code for the location.
        /// </summary>
        public override int GetHashCode()
        {
            return (_line << 16) ^ _character;
        }

        #endregion //Methods

        #region Operators

        /// <summary>
        /// Returns true if both locations have the same line and character.
        /// </summary>
        public static bool operator ==(TextLocation left, TextLocation right)
        {
            return left._line == right._line && left._character == right._character;
        }

        /// <summary>
        /// Returns true if the locations differ in line or character.
        /// </summary>
        public static bool operator !=(TextLocation left, TextLocation right)
        {
            return !(left == right);
        }

        #endregion //Operators
    }

    #endregion //TextLocation

    #region TextSpan

    /// <summary>
    /// A range of characters given by an offset and a length.
    /// </summary>
    public struct TextSpan
    {
        #region Member Variables

        /// <summary>
        /// An empty span at offset 0.
        /// </summary>
        public static readonly TextSpan Empty = new TextSpan(0, 0);

        private readonly int _offset;
        private readonly int _length;

        #endregion //Member Variables

        #region Constructor

        /// <summary>
        /// Creates a new <see cref="TextSpan"/>.
        /// </summary>
        /// <param name="offset">The offset of the first character.</param>
        /// <param name="length">The number of characters.</param>
        public TextSpan(int offset, int length)
        {
            _offset = offset;
            _length = length;
        }

        #endregion //Constructor

        #region Properties

        /// <summary>
        /// Returns the offset just past the last character of the span.
        /// </summary>
        public int End { get { return _offset + _length; } }

        /// <summary>
        /// Returns the number of characters in the span.
        /// </summary>
        public int Length { get { return _length; } }

        /// <summary>
        /// Returns the offset of the first character of the span.
        /// </summary>
        public int Offset { get { return _offset; } }

        /// <summary>
        /// Returns the offset of the first character of the span (same as <see cref="Offset"/>).
        /// </summary>
        public int Start { get { return _offset; } }

        #endregion //Properties

        #region Methods

        /// <summary>
        /// Returns true if <paramref name="span"/> lies entirely within this span.
        /// </summary>
        public bool Contains(TextSpan span)
        {
            return span._offset >= _offset && span.End <= this.End;
        }

        /// <summary>
        /// Returns true if <paramref name="obj"/> is a <see cref="TextSpan"/> with the same offset and length.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is TextSpan && this == (TextSpan)obj;
        }

        /// <summary>
        /// Returns a hash code for the span.
        /// </summary>
        public override int GetHashCode()
        {
            return (_offset << 12) ^ _length;
        }

        #endregion //Methods

        #region Operators

        /// <summary>
        /// Returns true if both spans have the same offset and length.
        /// </summary>
        public static bool operator ==(TextSpan left, TextSpan right)
        {
            return left._offset == right._offset && left._length == right._length;
        }

        /// <summary>
        /// Returns true if the spans differ in offset or length.
        /// </summary>
        public static bool operator !=(TextSpan left, TextSpan right)
        {
            return !(left == right);
        }

        #endregion //Operators
    }

    #endregion //TextSpan
}
