/*
 * Looks up named strings in the assembly's Strings resources for the current UI culture, and can
 * format them with arguments.
 */
using System.Globalization;
using System.Resources;

namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// Reads the localizable strings of the assembly (Strings.resx).
	/// </summary>
	internal static class SR
	{
		#region Member Variables

		private static readonly ResourceManager s_resourceManager = new ResourceManager("Infragistics.Controls.Editors.Strings", typeof(SR).Assembly);

		#endregion //Member Variables

		#region GetString

		internal static string GetString(string name)
		{
			return s_resourceManager.GetString(name, CultureInfo.CurrentUICulture);
		}

		/// <summary>
		/// Formatting uses CurrentCulture, so numbers follow the regional settings while the text
		/// follows the UI language. A name with no resource gives a null format, and string.Format
		/// then throws.
		/// </summary>
		internal static string GetString(string name, params object[] args)
		{
			return string.Format(CultureInfo.CurrentCulture, GetString(name), args);
		}

		#endregion //GetString
	}
}
