using System.Diagnostics;
using System.Text.RegularExpressions;

namespace Infragistics
{
	/// <summary>
	/// Shared helper methods.
	/// </summary>
	public static class Utilities
	{
		#region CreateRegexCompiled

		/// <summary>
		/// Creates a compiled <see cref="Regex"/>.
		/// </summary>
		public static Regex CreateRegexCompiled(string pattern, RegexOptions options)
		{
			return new Regex(pattern, options | RegexOptions.Compiled);
		}

		#endregion //CreateRegexCompiled

		#region DebugFail

		/// <summary>
		/// Reports a failed assertion in debug builds.
		/// </summary>
		[Conditional("DEBUG")]
		public static void DebugFail(string message)
		{
			Debug.Fail(message);
		}

		#endregion //DebugFail
	}
}
