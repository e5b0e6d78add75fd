using System.Collections.Generic;

namespace Infragistics.Documents
{
    #region Classification

    /// <summary>
    /// The built-in classifications, each mapped to a <see cref="ClassificationType"/> by <see cref="ClassificationType.FromClassification"/>.
    /// </summary>
    public enum Classification
    {
        /// <summary><see cref="ClassificationType.Default"/></summary>
        Default,

        /// <summary><see cref="ClassificationType.DiagnosticError"/></summary>
        DiagnosticError,

        /// <summary><see cref="ClassificationType.DiagnosticInformation"/></summary>
        DiagnosticInformation,

        /// <summary><see cref="ClassificationType.DiagnosticWarning"/></summary>
        DiagnosticWarning,

        /// <summary><see cref="ClassificationType.Identifier"/></summary>
        Identifier,

        /// <summary><see cref="ClassificationType.Keyword"/></summary>
        Keyword,

        /// <summary><see cref="ClassificationType.PlainText"/></summary>
        PlainText,

        /// <summary><see cref="ClassificationType.Undefined"/></summary>
        Undefined,

        /// <summary><see cref="ClassificationType.Whitespace"/></summary>
        Whitespace,
    }

    #endregion //Classification

    #region ClassificationType

    /// <summary>
    /// Identifies how a span of text is classified (and so drawn).
    /// </summary>
    public class ClassificationType
    {
        #region Member Variables

        private static readonly Dictionary<Classification, ClassificationType> s_builtIn = new Dictionary<Classification, ClassificationType>();

        private readonly string _key;

        #endregion //Member Variables

        #region Constructor

        static ClassificationType()
        {
            foreach (Classification classification in System.Enum.GetValues(typeof(Classification)))
                s_builtIn[classification] = new ClassificationType(classification.ToString());
        }

        /// <summary>
        /// Creates a new <see cref="ClassificationType"/>.
        /// </summary>
        /// <param name="key">The unique key of the classification type.</param>
        public ClassificationType(string key)
        {
            _key = key;
        }

        #endregion //Constructor

        #region Properties

        /// <summary>Returns the default classification type.</summary>
        public static ClassificationType Default { get { return s_builtIn[Classification.Default]; } }

        /// <summary>Returns the classification type of error diagnostics.</summary>
        public static ClassificationType DiagnosticError { get { return s_builtIn[Classification.DiagnosticError]; } }

        /// <summary>Returns the classification type of information diagnostics.</summary>
        public static ClassificationType DiagnosticInformation { get { return s_builtIn[Classification.DiagnosticInformation]; } }

        /// <summary>Returns the classification type of warning diagnostics.</summary>
        public static ClassificationType DiagnosticWarning { get { return s_builtIn[Classification.DiagnosticWarning]; } }

        /// <summary>Returns the classification type of identifiers.</summary>
        public static ClassificationType Identifier { get { return s_builtIn[Classification.Identifier]; } }

        /// <summary>Returns the classification type of keywords.</summary>
        public static ClassificationType Keyword { get { return s_builtIn[Classification.Keyword]; } }

        /// <summary>Returns the classification type of the text of the <see cref="Parsing.PlainTextLanguage"/>.</summary>
        public static ClassificationType PlainText { get { return s_builtIn[Classification.PlainText]; } }

        /// <summary>Returns the classification type used when none is known.</summary>
        public static ClassificationType Undefined { get { return s_builtIn[Classification.Undefined]; } }

        /// <summary>Returns the classification type of whitespace.</summary>
        public static ClassificationType Whitespace { get { return s_builtIn[Classification.Whitespace]; } }

        /// <summary>
        /// Returns the unique key of the classification type.
        /// </summary>
        public string Key { get { return _key; } }

        #endregion //Properties

        #region Methods

        /// <summary>
        /// Returns the built-in classification type of <paramref name="classification"/>.
        /// </summary>
        public static ClassificationType FromClassification(Classification classification)
        {
            return s_builtIn[classification];
        }

        #endregion //Methods
    }

    #endregion //ClassificationType
}
