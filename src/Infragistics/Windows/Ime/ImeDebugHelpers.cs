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
				case 0x010D: name = "WM_IME_STARTCOMPOSITION"; break;
				case 0x010E: name = "WM_IME_ENDCOMPOSITION"; break;
				case 0x010F: name = "WM_IME_COMPOSITION"; break;
				case 0x0281: name = "WM_IME_SETCONTEXT"; break;
				case 0x0282: name = "WM_IME_NOTIFY"; break;
				case 0x0283: name = "WM_IME_CONTROL"; break;
				case 0x0284: name = "WM_IME_COMPOSITIONFULL"; break;
				case 0x0285: name = "WM_IME_SELECT"; break;
				case 0x0286: name = "WM_IME_CHAR"; break;
				case 0x0290: name = "WM_IME_KEYDOWN"; break;
				case 0x0291: name = "WM_IME_KEYUP"; break;
				default: name = "0x" + message.ToString("X4"); break;
			}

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
			if (s_isImeDebugOn)
				Debug.WriteLine(message, debugId);
		}

		#endregion //Methods
	}
}
