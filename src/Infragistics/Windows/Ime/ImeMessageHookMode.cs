namespace Infragistics.Windows.Ime
{
	/// <summary>
	/// Enum value for ImeMessageHookMode
	/// </summary>
	internal enum ImeMessageHookMode
	{
		/// <summary>
		/// Indicates the user of ImeEditorHelper has to manually add WM message hooks to their own WndProc.
		/// </summary>
		ImeMessageHookModeManual,

		/// <summary>
		/// Indicates ImeEditorHelper adds its own message hook when editor gets keyboard focus.
		/// </summary>
		ImeMessageHookModeAutomaticOnKeyboardFocus
	}
}
