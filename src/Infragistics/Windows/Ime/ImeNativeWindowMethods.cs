/*
 * Declares the native structures, the COM interface and the imported functions through which the
 * IME support reaches the Input Method Manager (imm32.dll), user32.dll and the Text Services
 * Framework (msctf.dll). The structs use sequential layout, so their fields sit in memory in
 * declaration order, as the native side reads them. RECT.FromRectangle is the only managed logic;
 * everything else is a P/Invoke or COM declaration.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace Infragistics.Windows.Ime
{
	/// <summary>
	/// Win32 IMM32 and Text Services Framework declarations used by <see cref="ImeEditorHelper"/>.
	/// </summary>
	internal static class ImeNativeWindowMethods
	{
		#region Structs

		/// <summary>
		/// Two 32-bit ints in x, y order, matching the native POINT layout.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct POINT
		{
			public int x;
			public int y;

			public POINT(int x, int y)
			{
				this.x = x;
				this.y = y;
			}
		}

		[StructLayout(LayoutKind.Sequential)]
		internal struct RECT
		{
			public int left;
			public int top;
			public int right;
			public int bottom;

			/// <summary>
			/// Each double edge is cast to int, which truncates toward zero: a Rect from 10.7 to
			/// 20.9 becomes left 10 and right 20.
			/// </summary>
			public static RECT FromRectangle(Rect rect)
			{
				RECT result = new RECT();
				result.left = (int)rect.Left;
				result.top = (int)rect.Top;
				result.right = (int)rect.Right;
				result.bottom = (int)rect.Bottom;
				return result;
			}
		}

		/// <summary>
		/// The fields must keep this order, dwIndex and dwStyle and then the nested POINT and RECT,
		/// because the struct is passed by ref to ImmSetCandidateWindow.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct CANDIDATEFORM
		{
			public int dwIndex;
			public int dwStyle;
			public POINT ptCurrentPos;
			public RECT rcArea;
		}

		[StructLayout(LayoutKind.Sequential)]
		internal struct COMPOSITIONFORM
		{
			public int dwStyle;
			public POINT ptCurrentPos;
			public RECT rcArea;
		}

		#endregion //Structs

		#region ITfThreadMgr

		/// <summary>
		/// COM calls go through vtable slots in declaration order, so these methods must keep the
		/// order of the native interface.
		/// </summary>
		[ComImport, Guid("aa80e801-2021-11d2-93e0-0060b067b86e"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		internal interface ITfThreadMgr
		{
			void Activate(out int clientId);
			void Deactivate();
			void CreateDocumentMgr(out IntPtr documentManager);
			void EnumDocumentMgrs(out IntPtr enumDocumentManagers);
			void GetFocus(out IntPtr documentManager);
			void SetFocus(IntPtr documentManager);
		}

		#endregion //ITfThreadMgr

		#region Methods

		[DllImport("imm32.dll")]
		internal static extern bool ImmNotifyIME(IntPtr hIMC, int dwAction, int dwIndex, int dwValue);

		[DllImport("imm32.dll")]
		internal static extern IntPtr ImmCreateContext();

		[DllImport("imm32.dll")]
		internal static extern IntPtr ImmAssociateContext(IntPtr hWnd, IntPtr hIMC);

		[DllImport("imm32.dll")]
		internal static extern bool ImmDestroyContext(IntPtr hIMC);

		[DllImport("imm32.dll")]
		internal static extern bool ImmSetCandidateWindow(IntPtr hIMC, ref CANDIDATEFORM candidateForm);

		[DllImport("imm32.dll")]
		internal static extern bool ImmSetCompositionWindow(IntPtr hIMC, ref COMPOSITIONFORM compositionForm);

		/// <summary>
		/// These four overloads bind the same wide-character entry point and differ only in buffer
		/// type. dwBufLen counts bytes, not elements. A call with a zero length returns the size
		/// the buffer needs.
		/// </summary>
		[DllImport("imm32.dll", EntryPoint = "ImmGetCompositionStringW", CharSet = CharSet.Unicode)]
		internal static extern int ImmGetCompositionString(IntPtr hIMC, int dwIndex, IntPtr lpBuf, int dwBufLen);

		[DllImport("imm32.dll", EntryPoint = "ImmGetCompositionStringW", CharSet = CharSet.Unicode)]
		internal static extern int ImmGetCompositionString(IntPtr hIMC, int dwIndex, [Out] char[] lpBuf, int dwBufLen);

		[DllImport("imm32.dll", EntryPoint = "ImmGetCompositionStringW", CharSet = CharSet.Unicode)]
		internal static extern int ImmGetCompositionString(IntPtr hIMC, int dwIndex, [Out] int[] lpBuf, int dwBufLen);

		[DllImport("imm32.dll", EntryPoint = "ImmGetCompositionStringW", CharSet = CharSet.Unicode)]
		internal static extern int ImmGetCompositionString(IntPtr hIMC, int dwIndex, [Out] byte[] lpBuf, int dwBufLen);

		[DllImport("imm32.dll", EntryPoint = "ImmIsUIMessageW")]
		internal static extern bool ImmIsUIMessage(IntPtr hWndIME, int msg, IntPtr wParam, IntPtr lParam);

		/// <summary>
		/// HandleRef keeps its wrapper object alive until the native call returns.
		/// </summary>
		[DllImport("imm32.dll")]
		internal static extern int ImmGetProperty(HandleRef hKL, int fdwIndex);

		[DllImport("user32.dll")]
		internal static extern IntPtr GetKeyboardLayout(int idThread);

		/// <summary>
		/// Because PreserveSig defaults to true, a failure comes back as the returned HRESULT
		/// instead of an exception, and callers must check it.
		/// </summary>
		[DllImport("msctf.dll")]
		internal static extern int TF_CreateThreadMgr(out ITfThreadMgr threadMgr);

		#endregion //Methods
	}
}
