/*
 * Formats IME window messages as trace lines and writes them to the debug output, but only after
 * SetImeDebugOn has run; until then GetWinMessageAsString returns null and WriteImeDebugMessage
 * does nothing. SetImeDebugOn is conditional on DEBUG, so calls to it from code built without that
 * symbol are dropped, and the shared static flag stays false.
 */
using System;
using System.Diagnostics;

namespace Infragistics.Windows.Ime
{
	/// <summary>
	/// Tracing of IME message processing, written to <see cref="Debug"/> once switched on.
	/// </summary>
	internal static class ImeDebugHelpers
	{
		#region Member Variables

		/// <summary>
		/// Set only by SetImeDebugOn and never cleared here.
		/// </summary>
		private static bool s_isImeDebugOn;

		#endregion //Member Variables

		#region Methods

		internal static string GetWinMessageAsString(IntPtr hwnd, int message, IntPtr wParam, IntPtr lParam)
		{
			if (!s_isImeDebugOn)
				return null;

			string name;

			switch (message)
			{
				case ImeEditorHelper.WM_IME_STARTCOMPOSITION: name = "WM_IME_STARTCOMPOSITION"; break;
				case ImeEditorHelper.WM_IME_ENDCOMPOSITION: name = "WM_IME_ENDCOMPOSITION"; break;
				case ImeEditorHelper.WM_IME_COMPOSITION: name = "WM_IME_COMPOSITION"; break;
				case ImeEditorHelper.WM_IME_SETCONTEXT: name = "WM_IME_SETCONTEXT"; break;
				case ImeEditorHelper.WM_IME_NOTIFY: name = "WM_IME_NOTIFY"; break;
				case ImeEditorHelper.WM_IME_CONTROL: name = "WM_IME_CONTROL"; break;
				case ImeEditorHelper.WM_IME_COMPOSITIONFULL: name = "WM_IME_COMPOSITIONFULL"; break;
				case ImeEditorHelper.WM_IME_SELECT: name = "WM_IME_SELECT"; break;
				case ImeEditorHelper.WM_IME_CHAR: name = "WM_IME_CHAR"; break;
				case ImeEditorHelper.WM_IME_KEYDOWN: name = "WM_IME_KEYDOWN"; break;
				case ImeEditorHelper.WM_IME_KEYUP: name = "WM_IME_KEYUP"; break;
				// Other messages print as hex padded to four digits, e.g. 26 gives "0x001A".
				default: name = "0x" + message.ToString("X4"); break;
			}

			// Handles and parameters print as unpadded hex without a prefix.
			return "++++   " + name + " (hwnd: " + hwnd.ToString("X") + ", wParam: " + wParam.ToString("X") + ", lParam: " + lParam.ToString("X") + ")";
		}

		// the tracing is switched on in debug builds only
		[Conditional("DEBUG")]
		internal static void SetImeDebugOn()
		{
			s_isImeDebugOn = true;
		}

		internal static void WriteImeDebugMessage(string message, string debugId)
		{
			// debugId is passed as the category of the written line.
			if (s_isImeDebugOn)
				Debug.WriteLine(message, debugId);
		}

		#endregion //Methods
	}
}
