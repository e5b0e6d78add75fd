/*
 * Connects a WPF editor to the Windows IMM32 input method. It hooks the window messages of the
 * editor's HwndSource and creates its own input context for that window. It turns composition and
 * result strings from WM_IME_COMPOSITION and WM_IME_CHAR into InsertText, DeleteRange and
 * SetSelection calls on an IImeEditor. In automatic hook mode, keyboard focus starts and stops
 * message processing; otherwise callers drive StartProcessingImeMessages and
 * StopProcessingImeMessages. The composition's start offset and length are kept here so each
 * update can delete the previous composition text before inserting the new one, while
 * IsInComposition and the current clauses live in the editor's ImeEditorHelperState.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Text;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;

namespace Infragistics.Windows.Ime
{
    /// <summary>
    /// One instance serves one IImeEditor, and that editor owns the ImeEditorHelperState this class
    /// reads and writes, so the two stay paired for the helper's lifetime.
    /// </summary>
    internal class ImeEditorHelper
    {
        /// <summary>
        /// Created lazily by the HwndSourceHelper property with WndProc as its hook; stays null
        /// after a SecurityException.
        /// </summary>
        private HwndSourceHelper _hwndSourceHelper;
        /// <summary>
        /// Set once creation has thrown a SecurityException so the property never retries; while it
        /// is set, starting and stopping message processing return at once.
        /// </summary>
        private bool _avoidHwndSourceHelper = false;
        /// <summary>
        /// Set when TF_CreateThreadMgr yields no thread manager, so later starts skip TSF entirely.
        /// </summary>
        private bool _avoidTsfThreadManager = false;

        /// <summary>
        /// True between a successful StartProcessingImeMessages and the next
        /// StopProcessingImeMessages; this makes repeated calls to either one do nothing.
        /// </summary>
        private bool _imeMessageProcessingActive = false;

        /// <summary>
        /// Obtained on the first start; each later start only passes a null pointer to its
        /// SetFocus.
        /// </summary>
        [System.Security.SecurityCritical]
        private ImeNativeWindowMethods.ITfThreadMgr _tsfThreadManager;
        /// <summary>
        /// Editor offset where the current composition text begins, or -1 when no composition is
        /// placed; read through CompositionStartOffset, which substitutes the selection start for
        /// -1.
        /// </summary>
        private int _compositionStartOffset;
        /// <summary>
        /// Number of composition characters currently inserted in the editor, deleted before the
        /// next update; 0 when none.
        /// </summary>
        private int _compositionLength;
        /// <summary>
        /// Context created by GetInputContext and associated with the editor's window;
        /// _previousInputContext keeps the one it replaced so ClearInputContext can restore it.
        /// </summary>
        private IntPtr _inputContext;
        private IntPtr _previousInputContext;
        /// <summary>
        /// Caret position inside the composition, relative to its start, computed by
        /// ResolveCaretOffset or set to 1 for a single IME character.
        /// </summary>
        private int _caretOffsetResolved;
        /// <summary>
        /// Re-entry guard shared by ProcessCompositionAndResultStrings and ProcessWmImeChar; a call
        /// that arrives while it is set does no editing.
        /// </summary>
        private bool _imeMessageBeingProcessed;
        /// <summary>
        /// Set by WM_IME_ENDCOMPOSITION and cleared at the end of every composition update, so for
        /// Korean input it tells whether an end message arrived since the last update.
        /// </summary>
        private bool _endCompositionMessageReceived;

        /// <summary>
        /// Compared by exact string equality with the current input language name, so other Korean
        /// culture names do not match.
        /// </summary>
        internal const string CULTURE_KOREAN = "ko-KR";

        /// <summary>
        /// Created only in automatic hook mode when the editor is a UIElement; it watches the
        /// editor element's IsKeyboardFocused value.
        /// </summary>
        private Infragistics.Windows.Internal.PropertyValueTracker _isKeyBoardFocusedTracker = null;

        #region Win32 constants

        /// <summary>
        /// Standard Win32 window message IDs that WndProc handles or logs.
        /// </summary>
        private const int WM_KILLFOCUS = 0x0008;
        private const int WM_INPUTLANGCHANGE = 0x0051;
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_KEYUP = 0x0101;
        internal const int WM_IME_STARTCOMPOSITION = 0x010D;
        internal const int WM_IME_ENDCOMPOSITION = 0x010E;
        internal const int WM_IME_COMPOSITION = 0x010F;
        private const int WM_LBUTTONDOWN = 0x0201;
        internal const int WM_IME_SETCONTEXT = 0x0281;
        internal const int WM_IME_NOTIFY = 0x0282;
        internal const int WM_IME_CONTROL = 0x0283;
        internal const int WM_IME_COMPOSITIONFULL = 0x0284;
        internal const int WM_IME_SELECT = 0x0285;
        internal const int WM_IME_CHAR = 0x0286;
        internal const int WM_IME_KEYDOWN = 0x0290;
        internal const int WM_IME_KEYUP = 0x0291;

        /// <summary>
        /// IMM notification, action and form-style values passed to IMM32 calls or compared with
        /// their results.
        /// </summary>
        private const int IMN_OPENCANDIDATE = 0x0005;

        private const int NI_COMPOSITIONSTR = 0x0015;
        private const int CPS_COMPLETE = 0x0001;

        private const int CFS_RECT = 0x0001;
        private const int CFS_EXCLUDE = 0x0080;

        /// <summary>
        /// Flags in the lParam of WM_IME_COMPOSITION that say which parts changed; the same values
        /// select the part that ImmGetCompositionString reads.
        /// </summary>
        private const int GCS_COMPSTR = 0x0008;
        private const int GCS_COMPATTR = 0x0010;
        private const int GCS_COMPCLAUSE = 0x0020;
        private const int GCS_CURSORPOS = 0x0080;
        private const int GCS_DELTASTART = 0x0100;
        private const int GCS_RESULTSTR = 0x0800;

        /// <summary>
        /// Per-character composition attribute codes; the clause loop maps them to adornment
        /// styles, and ResolveCaretOffset treats the first four as positions inside editable text.
        /// </summary>
        private const int ATTR_INPUT = 0x00;
        private const int ATTR_TARGET_CONVERTED = 0x01;
        private const int ATTR_CONVERTED = 0x02;
        private const int ATTR_TARGET_NOTCONVERTED = 0x03;
        private const int ATTR_INPUT_ERROR = 0x04;
        private const int ATTR_FIXEDCONVERTED = 0x05;

        /// <summary>
        /// Index for ImmGetProperty and the property bits tested by GetIsLegacyChineseIME.
        /// </summary>
        private const int IGP_PROPERTY = 0x0004;
        private const int IME_PROP_AT_CARET = 0x00010000;
        private const int IME_PROP_SPECIAL_UI = 0x00020000;

        #endregion //Win32 constants

        /// <summary>
        /// Runs once per type, before the first instance is built, to switch on the IME debug
        /// output used throughout.
        /// </summary>
        static ImeEditorHelper()
        {
			ImeDebugHelpers.SetImeDebugOn();
        }

        #region Constructor/Dispose

        /// <summary>
        /// Suspends WPF's input method on the element right away and marks that no composition is
        /// placed. In automatic mode, gaining keyboard focus starts message processing, and the
        /// tracker stops it when the element's IsKeyboardFocused turns false; the other focus
        /// events only log. The handlers are attached to the editor itself, while the tracker
        /// watches EditorElement.
        /// </summary>
        internal ImeEditorHelper(IImeEditor imeEditor)
        {
            CoreUtilities.ValidateNotNull(imeEditor, "imeEditor");

            ImeEditor = imeEditor;
            SetInputMethodProperties();
            _compositionStartOffset = -1;

            if (imeEditor.ImeMessageHookMode == ImeMessageHookMode.ImeMessageHookModeAutomaticOnKeyboardFocus)
            {
                if (imeEditor is UIElement)
                {
                    _isKeyBoardFocusedTracker = new Infragistics.Windows.Internal.PropertyValueTracker(
                        imeEditor.EditorElement, UIElement.IsKeyboardFocusedProperty, OnImeEditorElementIsKeyboardFocusedChanged);

                    ((UIElement)imeEditor).GotKeyboardFocus += OnImeEditorElementGotKeyboardFocus;
                    ((UIElement)imeEditor).LostKeyboardFocus += OnImeEditorElementLostKeyboardFocus;
                    ((UIElement)imeEditor).GotFocus += OnImeEditorElementGotFocus;
                    ((UIElement)imeEditor).LostFocus += OnImeEditorElementLostFocus;
                }
            }
        }

        /// <summary>
        /// Returns the recorded start of the composition, or the editor's current selection start
        /// when none is recorded; with no composition and the caret at 7, for example, the next
        /// composition is placed from 7.
        /// </summary>
        private int CompositionStartOffset
        {
            get
            {
                if (_compositionStartOffset == -1)
                {
                    return this.ImeEditor.SelectionStart;
                }

                return _compositionStartOffset;
            }
        }

        #region OnImeEditorIsKeyboardFocusedChanged
        /// <summary>
        /// Losing keyboard focus ends the hook here, and StopProcessingImeMessages also commits any
        /// open composition.
        /// </summary>
        private void OnImeEditorElementIsKeyboardFocusedChanged()
        {
            // if we're no longer keyboard focused, go ahead and stop processing the ime
            // messages - we will re-initialize them when we regain focus

            if (!this.ImeEditor.EditorElement.IsKeyboardFocused)
                this.StopProcessingImeMessages();
        }
        #endregion //OnImeEditorIsKeyboardFocusedChanged


        /// <summary>
        /// The open composition's text is deleted before CompleteComposition runs, because
        /// CompleteComposition resets the start offset to -1 and the length to 0, after which
        /// ClearCompositionInEditor would delete nothing. The hook is then removed and the original
        /// input context restored, and the shared state is reset without raising change
        /// notifications.
        /// </summary>
        internal void Dispose()
        {
            if (this.ImeEditor.ImeMessageHookMode == ImeMessageHookMode.ImeMessageHookModeAutomaticOnKeyboardFocus)
            {
                UIElement imeEditor = this.ImeEditor as UIElement;

                if (imeEditor != null)
                {
                    imeEditor.GotKeyboardFocus -= new KeyboardFocusChangedEventHandler(OnImeEditorElementGotKeyboardFocus);
                    imeEditor.LostKeyboardFocus -= new KeyboardFocusChangedEventHandler(OnImeEditorElementLostKeyboardFocus);
                    imeEditor.GotFocus -= new RoutedEventHandler(OnImeEditorElementGotFocus);
                    imeEditor.LostFocus -= new RoutedEventHandler(OnImeEditorElementLostFocus);
                }
            }

            ClearCompositionInEditor();
            CompleteComposition();
            StopProcessingImeMessages();
            ClearInputContext();

            this.ImeEditor.ImeEditorHelperState.ResetState();
        }


        #endregion //Constructor/Dispose

        #region PropertiesPrivate

        /// <summary>
        /// Returns null, and keeps returning null, when the helper cannot be created because of a
        /// SecurityException; Start and Stop treat null as no hooking possible.
        /// </summary>
        private HwndSourceHelper HwndSourceHelper
        {
            get
            {
                if (_hwndSourceHelper == null && !_avoidHwndSourceHelper)
                {
                    try
                    {
                        _hwndSourceHelper = new HwndSourceHelper(new HwndSourceHook(WndProc));
                    }
                    catch (System.Security.SecurityException)
                    {
                        _avoidHwndSourceHelper = true;
                    }
                }

                return _hwndSourceHelper;
            }
        }

        private IImeEditor ImeEditor { get; set; }

        /// <summary>
        /// State object owned by the editor and shared with anything bound to its notifications.
        /// </summary>
        private ImeEditorHelperState ImeState
        {
            get
            {
                return this.ImeEditor.ImeEditorHelperState;
            }
        }

        /// <summary>
        /// Reading this also has an effect: GetInputContext creates and associates a context when
        /// none exists, so the result is false only when creation returned zero.
        /// </summary>
        private bool IsInputContextValid
        {
            get
            {
                return IntPtr.Zero != GetInputContext();
            }
        }

        #endregion //Properties

        #region Methods internal

        /// <summary>
        /// Hooks the editor element into window message processing and prepares the IME; a second
        /// call while active, or a call with no HwndSourceHelper, returns at once. The steps run in
        /// this order: suspend WPF's input method, create and associate the input context, add the
        /// element to the hook, set up TSF, then position the candidate window once the context
        /// exists.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void StartProcessingImeMessages()
        {
            ImeDebugHelpers.WriteImeDebugMessage("====   In StartProcessingImeMessages", this.ImeEditor.DebugId);

            if (this.HwndSourceHelper == null || _imeMessageProcessingActive)
            {
                return;
            }

            SetInputMethodProperties();

            GetInputContext();
            this.HwndSourceHelper.AddElement(this.ImeEditor.EditorElement);
            ImeDebugHelpers.WriteImeDebugMessage("====       Added Message Hook", this.ImeEditor.DebugId);

            _imeMessageProcessingActive = true;

            // An existing thread manager is only refocused; the first start creates one, and a
            // failed creation sets _avoidTsfThreadManager so it is not tried again.
            if (_tsfThreadManager != null)
            {
                if (_avoidTsfThreadManager == false)
                {
                    _tsfThreadManager.SetFocus(IntPtr.Zero);
                }
            }
            else
            {
                InitializeTsfThreadManager();
            }

            PositionCandidateWindow();
        }

        /// <summary>
        /// Commits any open composition while the hook is still installed, then removes the element
        /// from the hook and restores the window's previous input context; does nothing when not
        /// active.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void StopProcessingImeMessages()
        {
            ImeDebugHelpers.WriteImeDebugMessage("====   In StopProcessingImeMessages", this.ImeEditor.DebugId);

            if (this.HwndSourceHelper == null || _imeMessageProcessingActive == false)
            {
                return;
            }

            CompleteComposition();

            this.HwndSourceHelper.RemoveElement(this.ImeEditor.EditorElement);

            _imeMessageProcessingActive = false;
            ImeDebugHelpers.WriteImeDebugMessage("====       Removed Message Hook", this.ImeEditor.DebugId);

            ClearInputContext();
        }

        /// <summary>
        /// When a context exists, asks the IME through ImmNotifyIME to finish the current
        /// composition, then forgets where the composition sits and ends it in the shared state.
        /// The inserted composition text stays in the editor; callers that want it removed call
        /// ClearCompositionInEditor first, as Dispose does. OnCompositionEnding is raised on every
        /// call, even when no composition was open, with compositionDiscarded passed through.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void CompleteComposition(bool compositionDiscarded = false)
        {
            IntPtr inputContext = GetInputContext();

            if (inputContext != IntPtr.Zero)
            {
                ImeNativeWindowMethods.ImmNotifyIME(inputContext, NI_COMPOSITIONSTR, CPS_COMPLETE, 0);
            }

            _compositionStartOffset = -1;
            _compositionLength = 0;
            this.ImeEditor.ImeEditorHelperState.IsInComposition = false;
            this.ImeEditor.OnCompositionEnding(compositionDiscarded);
        }
        #endregion //Methods internal

        #region Methods private

        /// <summary>
        /// Only writes the previous and new language names to the debug output.
        /// </summary>
        private void OnCurrentInputLanguageChanging(object sender, InputLanguageEventArgs e)
        {
            ImeDebugHelpers.WriteImeDebugMessage("&&&&&&&  >>>>>  InputLanguage Changing from '" + e.PreviousLanguage.Name + "' to '" + e.NewLanguage.Name + "' !!!", this.ImeEditor.DebugId);
        }

        private void OnCurrentInputLanguageChanged(object sender, InputLanguageEventArgs e)
        {
            ImeDebugHelpers.WriteImeDebugMessage("&&&&&&&  >>>>>  InputLanguage Changed from '" + e.PreviousLanguage.Name + "' to '" + e.NewLanguage.Name + "' !!!", this.ImeEditor.DebugId);
        }

        /// <summary>
        /// Starts message processing on every keyboard focus gain; StartProcessingImeMessages
        /// ignores repeat calls.
        /// </summary>
        private void OnImeEditorElementGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            ImeDebugHelpers.WriteImeDebugMessage("====   OnGotKeyboardFocus", this.ImeEditor.DebugId);
            this.StartProcessingImeMessages();
        }

        /// <summary>
        /// Stopping on focus loss is done by the IsKeyboardFocused tracker, so this handler only
        /// logs.
        /// </summary>
        private void OnImeEditorElementLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            ImeDebugHelpers.WriteImeDebugMessage("====   OnLostKeyboardFocus", this.ImeEditor.DebugId);
        }

        private void ImeEditorElement_LostFocus(object sender, RoutedEventArgs e)
        {
            ImeDebugHelpers.WriteImeDebugMessage("====   OnLostFocus", this.ImeEditor.DebugId);
        }

        private void OnImeEditorElementGotFocus(object sender, RoutedEventArgs e)
        {
            ImeDebugHelpers.WriteImeDebugMessage("====   OnGotFocus", this.ImeEditor.DebugId);
        }

        private void OnImeEditorElementLostFocus(object sender, RoutedEventArgs e)
        {
            ImeDebugHelpers.WriteImeDebugMessage("====   OnLostFocus", this.ImeEditor.DebugId);
        }

        /// <summary>
        /// Creates the TSF thread manager on first use and gives it a null focus; if creation
        /// produces null, TSF is disabled for the rest of this helper's life.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        private void InitializeTsfThreadManager()
        {
            if (_avoidTsfThreadManager)
            {
                return;
            }

            // Create thread manager if we don't already have one
            if (_tsfThreadManager == null)
            {
                ImeNativeWindowMethods.TF_CreateThreadMgr(out _tsfThreadManager);
                if (_tsfThreadManager == null)
                {
                    _avoidTsfThreadManager = true;
                    return;
                }
            }

            _tsfThreadManager.SetFocus(IntPtr.Zero);
        }

        /// <summary>
        /// Lazily creates one IMM input context, associates it with the editor's window and stores
        /// the context that was associated before; later calls return the same handle until
        /// ClearInputContext runs. If the element is not yet in an HwndSource, GetHwnd yields zero
        /// for the association.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        private IntPtr GetInputContext()
        {
            if (_inputContext == IntPtr.Zero)
            {
                _inputContext = ImeNativeWindowMethods.ImmCreateContext();
                _previousInputContext = ImeNativeWindowMethods.ImmAssociateContext(this.GetHwnd(), _inputContext);
                ImeDebugHelpers.WriteImeDebugMessage("====       Creating and associating InputContext", this.ImeEditor.DebugId);
            }

            return _inputContext;
        }

        /// <summary>
        /// Restores the previous context on the window before destroying the created one, then
        /// zeroes both fields so the next GetInputContext builds a fresh pair; with no context it
        /// does nothing.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        private void ClearInputContext()
        {
            if (_inputContext != IntPtr.Zero)
            {
                ImeNativeWindowMethods.ImmAssociateContext(this.GetHwnd(), _previousInputContext);
                ImeNativeWindowMethods.ImmDestroyContext(_inputContext);
                _inputContext = IntPtr.Zero;
                _previousInputContext = IntPtr.Zero;
                ImeDebugHelpers.WriteImeDebugMessage("====       Cleared InputContext", this.ImeEditor.DebugId);
            }
        }

        /// <summary>
        /// For legacy Chinese IMEs an all-zero form with style 0 is sent. Otherwise the editor
        /// supplies the area covered by the composition, from its start to start plus
        /// _compositionLength, and CFS_EXCLUDE asks the IME to keep the candidate list out of that
        /// area, anchored at its top-left. Convert.ToInt32 rounds halves to even, so a Left of 10.5
        /// becomes 10 and 11.5 becomes 12. A failed call is only logged.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public void PositionCandidateWindow()
        {
            // IsInputContextValid creates the context if needed, so this returns early only when
            // no context can be made.
            if ( !IsInputContextValid )
            {
                return;
            }

            ImeNativeWindowMethods.CANDIDATEFORM candidate = new ImeNativeWindowMethods.CANDIDATEFORM();
            if (GetIsLegacyChineseIME())
            {
                candidate.dwIndex = 0;
                candidate.dwStyle = 0;
                candidate.rcArea.left = 0;
                candidate.rcArea.right = 0;
                candidate.rcArea.top = 0;
                candidate.rcArea.bottom = 0;
                candidate.ptCurrentPos = new ImeNativeWindowMethods.POINT(0, 0);
            }
            else
            {
                Rect exclusionRect = this.ImeEditor.GetCandidateWindowExclusionRect(CompositionStartOffset, CompositionStartOffset + _compositionLength);

                candidate.dwIndex = 0;
                candidate.dwStyle = CFS_EXCLUDE;

                candidate.rcArea.left = Convert.ToInt32(exclusionRect.Left);
                candidate.rcArea.right = Convert.ToInt32(exclusionRect.Right);
                candidate.rcArea.top = Convert.ToInt32(exclusionRect.Top);
                candidate.rcArea.bottom = Convert.ToInt32(exclusionRect.Bottom);

                candidate.ptCurrentPos = new ImeNativeWindowMethods.POINT(Convert.ToInt32(exclusionRect.Left), Convert.ToInt32(exclusionRect.Top));

                ImeDebugHelpers.WriteImeDebugMessage("====       Setting CandidateWindowPosition rect: " + exclusionRect.ToString() + "'", this.ImeEditor.DebugId);
            }

            if (ImeNativeWindowMethods.ImmSetCandidateWindow(GetInputContext(), ref candidate) == false)
            {
                ImeDebugHelpers.WriteImeDebugMessage("XXXX       ImmSetCandidateWindow FAILED!! ", this.ImeEditor.DebugId);
            }
        }

        /// <summary>
        /// Places the composition window in the editor's preferred rectangle with CFS_RECT, and the
        /// int casts truncate the anchor point. Returns false when there is no input context,
        /// otherwise the result of ImmSetCompositionWindow. Only ProcessWmImeChar calls it, for
        /// legacy Chinese IMEs, and that caller ignores the result.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        private bool PositionCompositionWindow()
        {
            ImeNativeWindowMethods.COMPOSITIONFORM compositionForm = new ImeNativeWindowMethods.COMPOSITIONFORM();
            compositionForm.dwStyle = CFS_RECT;

            Rect preferredRect = this.ImeEditor.PreferredCompositionWindowRect;

            compositionForm.rcArea = ImeNativeWindowMethods.RECT.FromRectangle(preferredRect);
            compositionForm.ptCurrentPos = new ImeNativeWindowMethods.POINT( (int)preferredRect.Left, (int)preferredRect.Top);

            return this.IsInputContextValid ?
                ImeNativeWindowMethods.ImmSetCompositionWindow(GetInputContext(), ref compositionForm) :
                false;
        }

        /// <summary>
        /// Window handle of the editor's HwndSource, or IntPtr.Zero when the element is not shown
        /// in one.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        private IntPtr GetHwnd()
        {
            HwndSource hwndSource = GetHwndSource();
            if (hwndSource != null)
            {
                return hwndSource.Handle;
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Null when the element has no presentation source or its source is not an HwndSource.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        private HwndSource GetHwndSource()
        {
            return PresentationSource.FromVisual(this.ImeEditor.EditorElement) as HwndSource;
        }

        // This method takes two string arguments - one corresponding to an ImeMessageResultString and the other corresponding to ImeMessageCompositionString
        // The method returns a string which is a combination of the above two strings, and returns the length of the result string in an out param.
        private string GetCombinedResultAndCompositionString(char[] resultChars, char[] compositionChars, out int resultLength)
        {
            // The string constructor turns a null array into an empty string, which
            // ProcessWmImeChar relies on when it passes null as the result.
            string resultString = new string(resultChars);

            string compositionString = compositionChars != null ? new string(compositionChars) : string.Empty;

			// Counts only the committed result characters: result "ab" with composition "c" yields
			// "abc" and 2.
			resultLength = resultString.Length;

            string combinedString = null;
            if (string.IsNullOrEmpty(resultString))
            {
                combinedString = compositionString;
            }
            else if (string.IsNullOrEmpty(compositionString))
            {
                combinedString = resultString;
            }
            else
            {
                combinedString = resultString + compositionString;
            }

            // Null rather than an empty string tells callers there is nothing to show.
            if (!String.IsNullOrEmpty(combinedString) && combinedString.Length >= 1)
            {
                return combinedString;
            }

            return null;
        }

        /// <summary>
        /// Applies one WM_IME_COMPOSITION update to the editor. The previous update's text, found
        /// by start offset and length, is deleted, the new text is inserted at the same start, and
        /// the caret goes to the start plus the resolved caret offset. When a result arrives during
        /// an open composition, it is inserted first as committed text, the composition events are
        /// raised again, and the start moves past the result so the remaining composition follows
        /// it.
        /// </summary>
        private void ProcessCompositionAndResultStrings(char[] resultChars, char[] compositionChars, int caretOffset, int deltaStart, int[] clauseOffsets, byte[] clauseCharsAttributes)
        {
            // Nested calls return without editing; the finally block clears this guard and the
            // end-message flag.
            if (_imeMessageBeingProcessed)
            {
                return;
            }

            _imeMessageBeingProcessed = true;
            bool usedFirstStringAtBeginningOfComposition = false;

            try
            {
                int resultLength;
                string combinedString = GetCombinedResultAndCompositionString(resultChars, compositionChars, out resultLength);

                // Nothing to show: an open composition's text is removed, but IsInComposition
                // keeps its value.
                if (combinedString == null)
                {
                    if (this.ImeEditor.ImeEditorHelperState.IsInComposition)
                    {
                        ClearCompositionInEditor();
                    }

                    return;
                }

                // Resolved against the full combined length; it is resolved again below if the
                // result is split off.
                ResolveCaretOffset(caretOffset, clauseCharsAttributes, combinedString.Length);

                bool isEndCompositionString = false;

                // Begin composition
                IImeEditor editor = this.ImeEditor;

                // First update of a composition: raise the start event, mark the state and anchor
                // the composition at the current selection start.
                if (this.ImeEditor.ImeEditorHelperState.IsInComposition == false)
                {
                    editor.OnCompositionStarting();

                    this.ImeEditor.ImeEditorHelperState.IsInComposition = true;

                    _compositionStartOffset = editor.SelectionStart;
                }
                else if (resultChars != null)
                {
                    // Erase old composition with combined string
                    ImeDebugHelpers.WriteImeDebugMessage("====       ProcessCompositionAndResultStrings: About to clear composition in editor (1) (start: '" + this.CompositionStartOffset + "', length: '" + _compositionLength + "'", this.ImeEditor.DebugId);
                    // Remove the previous composition, put the result in its place as committed
                    // text and treat the rest as a new composition. With a start of 4 and result
                    // "ab", "ab" is inserted at 4 and the start moves to 6.
                    ClearCompositionInEditor();

                    usedFirstStringAtBeginningOfComposition = true;

                    string sResultString = new string(resultChars);

                    editor.InsertText(this.CompositionStartOffset, sResultString, false, ImeClauseAdornmentStyle.None);
                    this.ImeEditor.OnCompositionEnding(false);

                    this.ImeEditor.OnCompositionStarting();
                    _compositionStartOffset += sResultString.Length;

                    // From here only the composition part is handled, so the whitespace end test
                    // further down cannot fire on this path; a null composition becomes an empty
                    // string.
                    resultChars = null;
                    combinedString = new string(compositionChars);
                    ResolveCaretOffset(caretOffset, clauseCharsAttributes, combinedString.Length);

                    // A result with no composition after it ends the composition; the length is
                    // zeroed because its text was already removed.
                    if (compositionChars == null)
                    {
                        isEndCompositionString = true;
                        _compositionLength = 0;
                        ImeDebugHelpers.WriteImeDebugMessage("====       ProcessCompositionAndResultStrings: Composition is ending (1)!!  ('" + (resultChars == null).ToString() + "," + (compositionChars == null).ToString() + ", combinedstring: " + combinedString + "'", this.ImeEditor.DebugId);
                    }
                }

                // Erase old composition
                if (!usedFirstStringAtBeginningOfComposition && !isEndCompositionString)
                {
                    // Skipped when the clear above already ran or the composition is ending.
                    ImeDebugHelpers.WriteImeDebugMessage("====       ProcessCompositionAndResultStrings: About to clear composition in editor (2) (start: '" + this.CompositionStartOffset + "', length: '" + _compositionLength + "'", this.ImeEditor.DebugId);
                    ClearCompositionInEditor();
                }

                // Write new composition
                this.ImeEditor.ImeEditorHelperState.CurrentCompositionClauses = null;

                // Form is clause info
                if (clauseOffsets != null && clauseCharsAttributes != null)
                {
                    // Clause path: the GCS_COMPCLAUSE offsets hold one more entry than there are
                    // clauses, starting at 0 and ending at the composition length. Offsets [0,2,5]
                    // over "abcde" give the clause "ab" at the start and "cde" at start+2, each
                    // inserted with the style of its first character's attribute.
                    int stringOffset = 0;
                    int oldCompositionStartOffset = CompositionStartOffset;
                    string localCompositionString = new string(compositionChars);

                    ImeClauseInfo[] imeClauses = new ImeClauseInfo[clauseOffsets.Length - 1];
                    // Declared outside the loop, so an attribute code with no mapping (input
                    // error, fixed converted) keeps the previous clause's style, or None for the
                    // first clause.
                    ImeClauseAdornmentStyle clauseAdornmentStyle = ImeClauseAdornmentStyle.None;

                    for (int i = 0; i < clauseOffsets.Length - 1; i++)
                    {
                        switch (clauseCharsAttributes[clauseOffsets[i]])
                        {
                            case ATTR_INPUT:
                                clauseAdornmentStyle = ImeClauseAdornmentStyle.DottedLine;
                                break;
                            case ATTR_TARGET_CONVERTED:
                                clauseAdornmentStyle = ImeClauseAdornmentStyle.SolidThickLine;
                                break;
                            case ATTR_CONVERTED:
                                clauseAdornmentStyle = ImeClauseAdornmentStyle.SolidLine;
                                break;
                            case ATTR_TARGET_NOTCONVERTED:
                                clauseAdornmentStyle = ImeClauseAdornmentStyle.SolidLine;
                                break;
                            case ATTR_INPUT_ERROR:
                                break;
                            case ATTR_FIXEDCONVERTED:
                                break;
                        }

                        // Clause offsets index characters of the composition string, so the
                        // difference between neighbours is a clause length.
                        int clauseLength = clauseOffsets[i + 1] - clauseOffsets[i];
                        string clauseString = localCompositionString.Substring(stringOffset, clauseLength);

                        editor.InsertText(oldCompositionStartOffset, clauseString, false, clauseAdornmentStyle);
                        imeClauses[i] = new ImeClauseInfo(clauseString, clauseAdornmentStyle, oldCompositionStartOffset, clauseLength);

                        stringOffset += clauseLength;
                        oldCompositionStartOffset += clauseLength;
                    }

                    // Records the whole composition length so the next update deletes exactly what
                    // this loop inserted.
                    _compositionLength = localCompositionString.Length;
                    Int32 cursorOffsetToSet = this.CompositionStartOffset + _caretOffsetResolved;

                    editor.SetSelection(cursorOffsetToSet, 0);
                    ImeDebugHelpers.WriteImeDebugMessage("====       ProcessCompositionAndResultStrings: Set caret offset.  CompStart: '" + this.CompositionStartOffset + "', caretOffsetResolved: '" + _caretOffsetResolved + "'", this.ImeEditor.DebugId);

                    // Published after insertion, so listeners see clauses whose offsets match the
                    // editor text.
                    this.ImeEditor.ImeEditorHelperState.CurrentCompositionClauses = imeClauses;
                }
                else if (combinedString.Length > 0)
                {
                    // Plain path: with no clause data, the whole combined string is inserted
                    // without adornment.
                    editor.InsertText(this.CompositionStartOffset, combinedString, false, ImeClauseAdornmentStyle.None);
                    _compositionLength = combinedString.Length;

                    Int32 cursorOffsetToSet = this.CompositionStartOffset + _caretOffsetResolved;

                    editor.SetSelection(cursorOffsetToSet, 0);

                    // A whitespace-only result with no composition left ends the composition here.
                    if (combinedString.Trim().Length == 0 && resultChars != null && compositionChars == null)
                    {
                        isEndCompositionString = true;
                    }

                    ImeDebugHelpers.WriteImeDebugMessage("====       ProcessCompositionAndResultStrings: Set caret offset to '" + cursorOffsetToSet + "'", this.ImeEditor.DebugId);
                }
                else
                {
                    // Empty string: end only when a composition is open, otherwise just log.
                    if (this.ImeEditor.ImeEditorHelperState.IsInComposition)
                    {
                        isEndCompositionString = true;
                        ImeDebugHelpers.WriteImeDebugMessage("====       ProcessCompositionAndResultStrings: Composition is ending (2)!!  ('" + (resultChars == null).ToString() + "," + (compositionChars == null).ToString() + ", combinedstring: " + combinedString + "'", this.ImeEditor.DebugId);
                    }
                    else
                    {
                        ImeDebugHelpers.WriteImeDebugMessage("====       ProcessCompositionAndResultStrings: NO COMPOSITION STRINGS OR CLAUSES!", this.ImeEditor.DebugId);
                    }
                }

                // If last string, end composition
                // In Korean, need to assume the end has come if ImeMessageResultString happens
                if (GetIsKoreanIme())
                {
                    // Needs both the end condition from this update and a WM_IME_ENDCOMPOSITION
                    // seen since the previous update; the finally block clears that flag, so an
                    // end message followed by an update that does not end is forgotten.
                    if (isEndCompositionString && _endCompositionMessageReceived)
                    {
                        CompleteComposition();
                    }
                }
                else if (isEndCompositionString == true)
                {
                    CompleteComposition();
                }
            }
            finally
            {
                _imeMessageBeingProcessed = false;
                _endCompositionMessageReceived = false;
            }
        }

        /// <summary>
        /// Deletes the composition text placed by the last update; does nothing when no start is
        /// recorded or nothing was inserted.
        /// </summary>
        private void ClearCompositionInEditor()
        {
            if (_compositionStartOffset != -1 && _compositionLength > 0)
            {
                this.ImeEditor.DeleteRange(this.CompositionStartOffset, _compositionLength);
            }
        }

        /// <summary>
        /// Sets _caretOffsetResolved relative to the composition start. Without attributes the
        /// caret goes to the end. Otherwise the IME's caret offset is kept when the character at
        /// it, or the one before it, has an input or converted attribute, and the caret goes to the
        /// end in every other case. With attributes [1,1,0] and caret 3, index 3 is out of range
        /// and index 2 is ATTR_INPUT, so 3 is kept; caret -1 finds neither and gives the length.
        /// </summary>
        private void ResolveCaretOffset(int caretOffset, byte[] clauseCharsAttributes, int compositionLength)
        {
            if (clauseCharsAttributes == null)
            {
                _caretOffsetResolved = compositionLength;
            }
            else
            {
                // 0xFF stands for no character at that index and falls to the default cases.
                byte curAttribute = 0xFF;
                if (caretOffset >= 0 && caretOffset < clauseCharsAttributes.Length)
                {
                    curAttribute = clauseCharsAttributes[caretOffset];
                }


                byte prevAttribute = 0xFF;
                if (caretOffset > 0 && caretOffset - 1 < clauseCharsAttributes.Length)
                {
                    prevAttribute = clauseCharsAttributes[caretOffset - 1];
                }


                switch (curAttribute)
                {
                    case ATTR_INPUT:
                    case ATTR_CONVERTED:
                    case ATTR_TARGET_CONVERTED:
                    case ATTR_TARGET_NOTCONVERTED:
                        _caretOffsetResolved = caretOffset;
                        break;

                    default:
                        switch (prevAttribute)
                        {
                            case ATTR_INPUT:
                            case ATTR_CONVERTED:
                            case ATTR_TARGET_CONVERTED:
                            case ATTR_TARGET_NOTCONVERTED:
                                _caretOffsetResolved = caretOffset;
                                break;

                            default:
                                _caretOffsetResolved = compositionLength;
                                break;
                        }

                        break;
                }

            }

            ImeDebugHelpers.WriteImeDebugMessage("====       ResolveCaretOffset: '" + _caretOffsetResolved + "'", this.ImeEditor.DebugId);
        }

        /// <summary>
        /// Inserts the single character in wParam at the selection start and sets the caret offset
        /// to 1; the low 16 bits of wParam are taken as the character. Returns false while another
        /// update is running, which leaves the message unhandled; otherwise the message is marked
        /// handled.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        private bool ProcessWmImeChar(IntPtr wParam, IntPtr lParam)
        {
            if (_imeMessageBeingProcessed)
            {
                return false;
            }

            _imeMessageBeingProcessed = true;

            try
            {
                char[] charBuf = new char[1];
                charBuf[0] = (char)wParam.ToInt32();

                int resultLength;
                string combinedString = GetCombinedResultAndCompositionString(null, charBuf, out resultLength);

                if (combinedString != null)
                {
                    _caretOffsetResolved = 1;
                    this.ImeEditor.InsertText(this.ImeEditor.SelectionStart, combinedString, true, ImeClauseAdornmentStyle.None);
                }


            }
            finally
            {
                _imeMessageBeingProcessed = false;
            }


            // Legacy Chinese IMEs get the composition window position after each character.
            if (GetIsLegacyChineseIME())
            {
                PositionCompositionWindow();
            }

            return true;
        }

        /// <summary>
        /// Reads the parts named by the lParam flags from the input context and passes them to
        /// ProcessCompositionAndResultStrings. Sizes come back in bytes: a 6-byte result becomes 3
        /// chars, a 12-byte clause list becomes 3 ints, and attributes take one byte per character.
        /// Clause data, attributes and delta start are read only when a composition string exists.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        private bool ProcessWmImeComposition(IntPtr wParam, IntPtr lParam)
        {
            IntPtr inputContext = GetInputContext();

            int resultLength;
            int caretOffset = 0;
            int deltaStart = 0;
            char[] resultString = null;
            char[] compositionString = null;
            int[] clauseOffsets = null;
            byte[] clauseCharsAttributes = null;

            int flags = (int)lParam.ToInt64();

            // Runs before the checks below, so the candidate window is repositioned even when the
            // message is left unhandled.
            PositionCandidateWindow();

            // Returning false leaves the message unhandled, so default processing deals with these
            // IMEs.
            if (GetIsLegacyChineseIME())
            {
                return false;
            }

            if (IsInputContextValid == false)
            {
                return false;
            }

            if ((flags & GCS_CURSORPOS) != 0)
            {
                // For GCS_CURSORPOS the return value is the caret position itself, not a size.
                caretOffset = ImeNativeWindowMethods.ImmGetCompositionString(inputContext, GCS_CURSORPOS, IntPtr.Zero, 0);
            }

            if ((flags & GCS_RESULTSTR) != 0)
            {
                // The first call, with a null buffer, asks for the size; the second copies the
                // text into the array.
                resultLength = ImeNativeWindowMethods.ImmGetCompositionString(inputContext, GCS_RESULTSTR, IntPtr.Zero, 0);
                if (resultLength > 0)
                {
                    resultString = new char[resultLength / Marshal.SizeOf(typeof(Int16))];
                    ImeNativeWindowMethods.ImmGetCompositionString(inputContext, GCS_RESULTSTR, resultString, resultLength);

                }
            }

            if ((flags & GCS_COMPSTR) != 0)
            {
                int stringLength = ImeNativeWindowMethods.ImmGetCompositionString(inputContext, GCS_COMPSTR, IntPtr.Zero, 0);
                if (stringLength > 0)
                {
                    compositionString = new char[stringLength / Marshal.SizeOf(typeof(Int16))];
                    ImeNativeWindowMethods.ImmGetCompositionString(inputContext, GCS_COMPSTR, compositionString, stringLength);

                    if ((flags & GCS_DELTASTART) != 0)
                    {
                        deltaStart = ImeNativeWindowMethods.ImmGetCompositionString(inputContext, GCS_DELTASTART, IntPtr.Zero, 0);
                    }

                    if ((flags & GCS_COMPCLAUSE) != 0)
                    {
                        stringLength = ImeNativeWindowMethods.ImmGetCompositionString(inputContext, GCS_COMPCLAUSE, IntPtr.Zero, 0);
                        if (stringLength > 0)
                        {
                            clauseOffsets = new int[stringLength / Marshal.SizeOf(typeof(Int32))];
                            ImeNativeWindowMethods.ImmGetCompositionString(inputContext, GCS_COMPCLAUSE, clauseOffsets, stringLength);
                        }
                    }

                    if ((flags & GCS_COMPATTR) != 0)
                    {
                        stringLength = ImeNativeWindowMethods.ImmGetCompositionString(inputContext, GCS_COMPATTR, IntPtr.Zero, 0);
                        if (stringLength > 0)
                        {
                            clauseCharsAttributes = new byte[ stringLength / Marshal.SizeOf(typeof(byte)) ];
                            ImeNativeWindowMethods.ImmGetCompositionString(inputContext, GCS_COMPATTR, clauseCharsAttributes, stringLength);
                        }
                    }
                }
            }

            // Print out clause information
            StringBuilder clauseString = new StringBuilder();
            if (clauseOffsets != null)
            {
                foreach (int i in clauseOffsets)
                {
                    clauseString.Append(i);
                    clauseString.Append(",");
                }
            }

            StringBuilder attrString = new StringBuilder();
            if (clauseCharsAttributes != null)
            {
                foreach (byte b in clauseCharsAttributes)
                {
                    attrString.Append(b);
                    attrString.Append(",");
                }
            }

            // new String on a null array gives an empty string, so a missing part logs as empty.
            ImeDebugHelpers.WriteImeDebugMessage("====       ProcessWM_IME_COMPOSITION: about to call ProcessCompositionAndResultStrings result: '" + new String(resultString) + "', composition: '" + new String(compositionString) + "', clauseInfo: '" + clauseString.ToString() + "', attribs: '" + attrString.ToString() + "'", this.ImeEditor.DebugId);

            ProcessCompositionAndResultStrings(resultString, compositionString, caretOffset, deltaStart, clauseOffsets, clauseCharsAttributes);
            
            // Reported as handled even when the re-entry guard skipped the update.
            return true;
        }

        /// <summary>
        /// Hook for the editor's window. It always returns zero and reports through handled:
        /// messages it fully processes are marked handled, and the rest pass on. Legacy Chinese
        /// IMEs get start and end composition left unhandled. Key, select, control and kill-focus
        /// messages are only logged, except that key down repositions the candidate window.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        private IntPtr WndProc(IntPtr hwnd, int message, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            handled = false;
            string localMessageName = ImeDebugHelpers.GetWinMessageAsString(hwnd, message, wParam, lParam);

            switch (message)
            {
                case WM_KILLFOCUS:
                    ImeDebugHelpers.WriteImeDebugMessage(localMessageName, this.ImeEditor.DebugId);
                    break;
                case WM_INPUTLANGCHANGE:
                    ImeDebugHelpers.WriteImeDebugMessage(localMessageName, this.ImeEditor.DebugId);
                    break;
                case WM_IME_STARTCOMPOSITION:
                    {
                        ImeDebugHelpers.WriteImeDebugMessage(localMessageName, this.ImeEditor.DebugId);
                        // Records where the composition begins; the first composition update
                        // anchors it at the selection start again.
                        _compositionStartOffset = this.ImeEditor.SelectionStart;
                        PositionCandidateWindow();
                        if (GetIsLegacyChineseIME())
                        {
                            break;
                        }

                        handled = true;
                    }
                    break;
                case WM_IME_ENDCOMPOSITION:
                    {
                        ImeDebugHelpers.WriteImeDebugMessage(localMessageName, this.ImeEditor.DebugId);
                        // Kept for the Korean case, where ProcessCompositionAndResultStrings
                        // completes the composition once the result arrives.
                        _endCompositionMessageReceived = true;

                        // Korean IME sends ENDCOMP before RESULTSTR.
                        // Wait for the subsequent RESULTSTR message before actually ending composition.
                        if (GetIsKoreanIme() == false)
                        {
                            CompleteComposition();
                        }
                        PositionCandidateWindow();
                        if (GetIsLegacyChineseIME())
                        {
                            break;
                        }

                        handled = true;
                    }
                    break;
                case WM_IME_COMPOSITION:
                    {
                        ImeDebugHelpers.WriteImeDebugMessage(localMessageName, this.ImeEditor.DebugId);
                        handled = this.ProcessWmImeComposition(wParam, lParam);
                        break;
                    }
                case WM_LBUTTONDOWN:
                    {
                        // A mouse click commits the open composition, but the message is not
                        // handled, so the click still reaches the control.
                        this.CompleteComposition();
                        break;
                    }
                case WM_IME_COMPOSITIONFULL:
                    {
                        ImeDebugHelpers.WriteImeDebugMessage(localMessageName, this.ImeEditor.DebugId);
                        break;
                    }
                case WM_IME_SELECT:
                    {
                        ImeDebugHelpers.WriteImeDebugMessage(localMessageName, this.ImeEditor.DebugId);
                        break;
                    }
                case WM_IME_NOTIFY:
                    {
                        ImeDebugHelpers.WriteImeDebugMessage(localMessageName, this.ImeEditor.DebugId);
                        // Reposition whenever the IME opens its candidate list.
                        if (wParam.ToInt64() == IMN_OPENCANDIDATE)
                        {
                            this.PositionCandidateWindow();
                        }

                        break;
                    }
                case WM_IME_SETCONTEXT:
                    {
                        ImeDebugHelpers.WriteImeDebugMessage(localMessageName, this.ImeEditor.DebugId);

                        unchecked
                        {
                            // Clears the highest bit of the low 32 bits of lParam before the
                            // message is passed on; unchecked keeps the int and uint conversions
                            // from throwing.
                            uint newLParam = (uint)(int)lParam.ToInt64() & 0x7fffffff;
                            lParam = new System.IntPtr((int)newLParam);
                        }

                        // Passed with no IME window handle, and the message is marked handled so
                        // it does not reach default processing.
                        ImeNativeWindowMethods.ImmIsUIMessage(System.IntPtr.Zero, message, wParam, lParam);
                        handled = true;
                        break;
                    }
                case WM_KEYDOWN:
                    {
                        ImeDebugHelpers.WriteImeDebugMessage(localMessageName, this.ImeEditor.DebugId);
                        this.PositionCandidateWindow();
                        break;
                    }
                case WM_KEYUP:
                    {
                        ImeDebugHelpers.WriteImeDebugMessage(localMessageName, this.ImeEditor.DebugId);
                    }
                    break;
                case WM_IME_CHAR:
                    {
                        ImeDebugHelpers.WriteImeDebugMessage(localMessageName, this.ImeEditor.DebugId);
                        handled = this.ProcessWmImeChar(wParam, lParam);
                        break;
                    }
                case WM_IME_KEYDOWN:
                    {
                        ImeDebugHelpers.WriteImeDebugMessage(localMessageName, this.ImeEditor.DebugId);
                        break;
                    }
                case WM_IME_KEYUP:
                    {
                        ImeDebugHelpers.WriteImeDebugMessage(localMessageName, this.ImeEditor.DebugId);
                        break;
                    }
                case WM_IME_CONTROL:
                    {
                        ImeDebugHelpers.WriteImeDebugMessage(localMessageName, this.ImeEditor.DebugId);
                        break;
                    }
            }


            return IntPtr.Zero;
        }

        /// <summary>
        /// Compares the culture name of WPF's current input language with CULTURE_KOREAN.
        /// </summary>
        private bool GetIsKoreanIme()
        {
            return (InputLanguageManager.Current.CurrentInputLanguage.Name == CULTURE_KOREAN);
        }

        /// <summary>
        /// True when the IME of the current thread's keyboard layout lacks IME_PROP_AT_CARET or has
        /// IME_PROP_SPECIAL_UI; such IMEs get a zeroed candidate form, and their composition
        /// messages are left to default handling.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        private bool GetIsLegacyChineseIME()
        {
            IntPtr keyboardLayout = ImeNativeWindowMethods.GetKeyboardLayout(0);
            int dwProperty = ImeNativeWindowMethods.ImmGetProperty(new System.Runtime.InteropServices.HandleRef(this, keyboardLayout), IGP_PROPERTY);
            return (((dwProperty & IME_PROP_AT_CARET) == 0) || ((dwProperty & IME_PROP_SPECIAL_UI) != 0));
        }

        #endregion Methods private


        #region Ime Text Attributes

        /// <summary>
        /// Sets WPF's IsInputMethodSuspended on the editor element; called from the constructor and
        /// at every start of message processing.
        /// </summary>
        private void SetInputMethodProperties()
        {
            InputMethod.SetIsInputMethodSuspended(this.ImeEditor.EditorElement, true);
        }

        #endregion 


    } // end class ImeEditorHelper
} //end namespace
