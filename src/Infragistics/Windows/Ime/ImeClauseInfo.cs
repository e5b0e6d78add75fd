/*
 * Holds one clause of an IME composition string: its text, the adornment style it is drawn with,
 * and its offset and length, and renders clauses as bracketed text.
 */
using System.Text;

namespace Infragistics.Windows.Ime
{
	/// <summary>
	/// Describes one clause of the current IME composition string.
	/// </summary>
	internal class ImeClauseInfo
	{
		#region Member Variables

		private string _clauseText;

		#endregion //Member Variables

		#region Constructor

		internal ImeClauseInfo(string clauseText, ImeClauseAdornmentStyle adornmentStyle, int offset, int length)
		{
			_clauseText = clauseText;
			this.AdornmentStyle = adornmentStyle;
			this.Offset = offset;
			this.Length = length;
		}

		#endregion //Constructor

		#region Properties

		internal ImeClauseAdornmentStyle AdornmentStyle { get; private set; }

		internal int Length { get; private set; }

		internal int Offset { get; private set; }

		#endregion //Properties

		#region Methods

		internal static string ArrayToString(ImeClauseInfo[] clauses)
		{
			// A null array yields the literal text "null", so it stays distinguishable from an
			// empty array, which yields an empty string.
			if (clauses == null)
				return "null";

			StringBuilder sb = new StringBuilder();

			// Clauses are appended with no separator, because each ToString brings its own
			// brackets: two clauses give "[...][...]".
			foreach (ImeClauseInfo clause in clauses)
				sb.Append(clause.ToString());

			return sb.ToString();
		}

		/// <summary>
		/// Returns the clause's text, style, offset and length.
		/// </summary>
		public override string ToString()
		{
			return "[" + _clauseText + ", " + this.AdornmentStyle + ", " + this.Offset + ", " + this.Length + "]";
		}

		#endregion //Methods
	}
}
