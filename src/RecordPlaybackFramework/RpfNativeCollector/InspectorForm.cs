/*
 * Shows a topmost, semi-transparent tool window with inspection results and a context menu for
 * copying query ids. The constructor starts a dedicated STA thread that installs global low-level
 * keyboard and mouse hooks and pumps messages so they get called. The hook callbacks run on that
 * thread, not the form's, and reach the form through UIHelper or Invoke. Keyboard shortcuts toggle
 * pause, snap the window to screen edges, or open the menu, and a middle-button-type mouse message
 * toggles the window between its place and the cursor. Menu actions read state from the shared
 * UIElementLocator and then close the form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.InteropServices;

using MS.RecordPlaybackFramework.Extensions;
using Point = System.Drawing.Point;

namespace MS.RecordPlaybackFramework.RpfNativeCollector
{
    internal class InspectorForm : HiddenForm
    {
        /// <summary>
        /// Words inserted into helpInfoString to show what pressing Pause will do next.
        /// </summary>
        internal const string PAUSE = "pause";
        internal const string CONTINUE = "continue";
        internal const string helpInfoString = "Press \"Pause\" button to {0} collecting the info. Ctrl-Win-Arrow to lock. Ctrl-Win-Home for context menu. Click wheel to move to cursor";
        internal const string captionString = "RPF Inspector [{0}]";

        /// <summary>
        /// Handles from SetWindowsHookEx, owned by the monitoring thread, which also unhooks them
        /// when its loop ends.
        /// </summary>
        private IntPtr _hookHandleInspectorKeyboard;
        private IntPtr _hookHandleInspectorMouse;
        /// <summary>
        /// Flipped by each Pause key release and cleared again when the form closes.
        /// </summary>
        internal bool _isFromPointPaused = false;
        /// <summary>
        /// Native id of the monitoring thread, recorded by the thread itself once it runs, so it
        /// reads zero for a moment after construction.
        /// </summary>
        internal uint _inspectorMonitoringThreadId;
        internal Thread _inspectorMonitoringThread;

        /// <summary>
        /// Toggle state for the mouse shortcut: whether the window sits at the cursor, and the
        /// top-left to return to.
        /// </summary>
        private bool _movedToCursor = false;
        private Point _originalPoint;
        /// <summary>
        /// Set when the window is placed by the user or a shortcut, and cleared when it is moved
        /// back from the cursor.
        /// </summary>
        internal bool _wasResized = false;

        internal RichTextBox textBoxResult;
        internal Label labelHelpInfo;
        internal ContextMenuStrip contextMenuStrip;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Shared locator whose current ids the menu copies and whose recording options the
        /// technology items change.
        /// </summary>
        private UIElementLocator _uiElementLocator;
        public InspectorForm(UIElementLocator uiElementLocator)
        {
            _uiElementLocator = uiElementLocator;
            this.InitializeComponent();

            // The hook thread runs its own message loop, since low-level hooks are called on the
            // installing thread only while it pumps messages.
            this._inspectorMonitoringThread = new Thread(KeyboardMonitoringThread);
            this._inspectorMonitoringThread.SetApartmentState(ApartmentState.STA);
            this._inspectorMonitoringThread.Start();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.textBoxResult = new System.Windows.Forms.RichTextBox();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItemClose = new System.Windows.Forms.ToolStripMenuItem();
            this.closeAndCopyContextToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.closeAndCopyPartialQueryIdToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.closeAndCopyWindowQueryIdToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.closeAndCopyPartialQueryIdWithSearchAttributesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.labelHelpInfo = new System.Windows.Forms.Label();
            this.buttonSeparator = new System.Windows.Forms.Button();
            this.accToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mSAAToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.uIAToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // textBoxResult
            // 
            this.textBoxResult.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxResult.BackColor = System.Drawing.SystemColors.WindowFrame;
            this.textBoxResult.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxResult.ContextMenuStrip = this.contextMenuStrip;
            this.textBoxResult.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.textBoxResult.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
            this.textBoxResult.Location = new System.Drawing.Point(0, 34);
            this.textBoxResult.Name = "textBoxResult";
            this.textBoxResult.ReadOnly = true;
            this.textBoxResult.Size = new System.Drawing.Size(349, 296);
            this.textBoxResult.TabIndex = 0;
            this.textBoxResult.Text = "";
            this.textBoxResult.WordWrap = false;
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemClose,
            this.closeAndCopyContextToolStripMenuItem,
            this.closeAndCopyPartialQueryIdToolStripMenuItem,
            this.closeAndCopyPartialQueryIdWithSearchAttributesToolStripMenuItem,
            this.closeAndCopyWindowQueryIdToolStripMenuItem,
            this.accToolStripMenuItem});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.Size = new System.Drawing.Size(343, 158);
            // 
            // toolStripMenuItemClose
            // 
            this.toolStripMenuItemClose.Name = "toolStripMenuItemClose";
            this.toolStripMenuItemClose.Size = new System.Drawing.Size(342, 22);
            this.toolStripMenuItemClose.Text = "Close";
            this.toolStripMenuItemClose.Click += new System.EventHandler(this.toolStripMenuItemClose_Click);
            // 
            // closeAndCopyContextToolStripMenuItem
            // 
            this.closeAndCopyContextToolStripMenuItem.Name = "closeAndCopyContextToolStripMenuItem";
            this.closeAndCopyContextToolStripMenuItem.Size = new System.Drawing.Size(342, 22);
            this.closeAndCopyContextToolStripMenuItem.Text = "Close and copy content";
            this.closeAndCopyContextToolStripMenuItem.Click += new System.EventHandler(this.closeAndCopyContextToolStripMenuItem_Click);
            // 
            // closeAndCopyPartialQueryIdToolStripMenuItem
            // 
            this.closeAndCopyPartialQueryIdToolStripMenuItem.Name = "closeAndCopyPartialQueryIdToolStripMenuItem";
            this.closeAndCopyPartialQueryIdToolStripMenuItem.Size = new System.Drawing.Size(342, 22);
            this.closeAndCopyPartialQueryIdToolStripMenuItem.Text = "Close and copy partial QueryId";
            this.closeAndCopyPartialQueryIdToolStripMenuItem.Click += new System.EventHandler(this.closeAndCopyPartialQueryIdToolStripMenuItem_Click);
            // 
            // closeAndCopyWindowQueryIdToolStripMenuItem
            // 
            this.closeAndCopyWindowQueryIdToolStripMenuItem.Name = "closeAndCopyWindowQueryIdToolStripMenuItem";
            this.closeAndCopyWindowQueryIdToolStripMenuItem.Size = new System.Drawing.Size(342, 22);
            this.closeAndCopyWindowQueryIdToolStripMenuItem.Text = "Close and copy window QueryId and coordinates";
            this.closeAndCopyWindowQueryIdToolStripMenuItem.Click += new System.EventHandler(this.closeAndCopyWindowQueryIdToolStripMenuItem_Click);
            // 
            // closeAndCopyPartialQueryIdWithSearchAttributesToolStripMenuItem
            // 
            this.closeAndCopyPartialQueryIdWithSearchAttributesToolStripMenuItem.Name = "closeAndCopyPartialQueryIdWithSearchAttributesToolStripMenuItem";
            this.closeAndCopyPartialQueryIdWithSearchAttributesToolStripMenuItem.Size = new System.Drawing.Size(342, 22);
            this.closeAndCopyPartialQueryIdWithSearchAttributesToolStripMenuItem.Text = "Close and copy partial QueryId with search attributes";
            this.closeAndCopyPartialQueryIdWithSearchAttributesToolStripMenuItem.Click += new System.EventHandler(this.closeAndCopyPartialQueryIdWithSearchAttributesToolStripMenuItem_Click);
            // 
            // labelHelpInfo
            // 
            this.labelHelpInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.labelHelpInfo.AutoSize = true;
            this.labelHelpInfo.BackColor = System.Drawing.SystemColors.WindowFrame;
            this.labelHelpInfo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.labelHelpInfo.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.labelHelpInfo.Location = new System.Drawing.Point(0, 9);
            this.labelHelpInfo.Name = "labelHelpInfo";
            this.labelHelpInfo.Size = new System.Drawing.Size(2, 15);
            this.labelHelpInfo.TabIndex = 1;
            this.labelHelpInfo.Text = string.Format(helpInfoString, PAUSE);
            this.labelHelpInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // buttonSeparator
            // 
            this.buttonSeparator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonSeparator.BackColor = System.Drawing.Color.Red;
            this.buttonSeparator.Location = new System.Drawing.Point(0, 31);
            this.buttonSeparator.Name = "buttonSeparator";
            this.buttonSeparator.Size = new System.Drawing.Size(349, 3);
            this.buttonSeparator.TabIndex = 2;
            this.buttonSeparator.UseVisualStyleBackColor = false;
            // 
            // accToolStripMenuItem
            // 
            this.accToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mSAAToolStripMenuItem,
            this.uIAToolStripMenuItem});
            this.accToolStripMenuItem.Name = "accToolStripMenuItem";
            this.accToolStripMenuItem.Size = new System.Drawing.Size(342, 22);
            this.accToolStripMenuItem.Text = "Accessibility technology";
            // 
            // mSAAToolStripMenuItem
            // 
            this.mSAAToolStripMenuItem.Name = "mSAAToolStripMenuItem";
            this.mSAAToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.mSAAToolStripMenuItem.Text = "MSAA";
            this.mSAAToolStripMenuItem.Click += new System.EventHandler(this.mSAAToolStripMenuItem_Click);
            // 
            // uIAToolStripMenuItem
            // 
            this.uIAToolStripMenuItem.Name = "uIAToolStripMenuItem";
            this.uIAToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.uIAToolStripMenuItem.Text = "UIA";
            this.uIAToolStripMenuItem.Click += new System.EventHandler(this.uIAToolStripMenuItem_Click);
            // 
            // InspectorForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.SystemColors.WindowFrame;
            this.ClientSize = new System.Drawing.Size(349, 330);
            this.Controls.Add(this.buttonSeparator);
            this.Controls.Add(this.labelHelpInfo);
            this.Controls.Add(this.textBoxResult);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "InspectorForm";
            this.Opacity = 0.85;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.TopMost = true;
            this.ResizeBegin += new System.EventHandler(this.OnResizeBegins);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnInspectorFormClosing);
            this.contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private IntPtr WinHookProcMouseInspector(int code, IntPtr wParam, IntPtr lParam)
        {
            // Negative codes must be passed on untouched, as the hook contract requires.
            if (code < 0)
            {
                return NativeMethods.CallNextHookEx(this._hookHandleInspectorMouse, code, wParam, lParam);
            }

            const int WM_MOUSEACTIVATE = 0x0021;
            const int WM_MBUTTONDOWN = 0x0207;
            const int WM_MOUSEHWHEEL = 0x020E;

            long msg = wParam.ToInt64();
            // Only these three messages act as the toggle; every other mouse message is passed on
            // at once.
            if (WM_MOUSEACTIVATE != msg
                && WM_MBUTTONDOWN != msg
                && WM_MOUSEHWHEEL != msg)
            {
                return NativeMethods.CallNextHookEx(this._hookHandleInspectorMouse, code, wParam, lParam);
            }

            // The low-level mouse data carries the cursor position in screen coordinates.
            NativeMethods.MSLLHOOKSTRUCT hookStruct = (NativeMethods.MSLLHOOKSTRUCT)
                Marshal.PtrToStructure(lParam, typeof(NativeMethods.MSLLHOOKSTRUCT));

            // The first trigger saves the current top-left and slides the window to the cursor;
            // the next one puts it back at the saved spot without resizing.
            if (!this._movedToCursor)
            {
                this._originalPoint.X = this.Left;
                this._originalPoint.Y = this.Top;
                UIHelper.MoveWindowFancy(this, hookStruct.pt.x, hookStruct.pt.y);
                this._wasResized = true;
                this._movedToCursor = true;
            }
            else
            {
                UIHelper.SetWindowPos(this, NativeMethods.HWND_TOPMOST, this._originalPoint.X, this._originalPoint.Y, 0, 0, NativeMethods.SWP_NOSIZE);
                this._wasResized = false;
                this._movedToCursor = false;
            }

            // The message is always forwarded, so the click still reaches other applications.
            return NativeMethods.CallNextHookEx(this._hookHandleInspectorMouse, code, wParam, lParam);
        }

        /// <summary>
        /// Three passes give an overshoot-and-settle effect: a fast run that backs off up to 30
        /// pixels, a slower one backing off 20, then one with no bounce that ends exactly on
        /// target.
        /// </summary>
        internal static void MoveWindowFancy(IntPtr hWnd, int nTargetX, int nTargetY)
        {
            MoveWindowFancyOnePass(hWnd, nTargetX, nTargetY, 30, 100, 5);
            MoveWindowFancyOnePass(hWnd, nTargetX, nTargetY, 20, 5, 5);
            MoveWindowFancyOnePass(hWnd, nTargetX, nTargetY, 0, 5, 5);
        }

        /// <summary>
        /// Moves the window, size unchanged, just far enough that the target point lies on its
        /// nearest edge, stepping along a straight line and then backing off by up to
        /// bouncingDistance; k advances by speed minus one, so speeds above 1 are needed for it to
        /// move.
        /// </summary>
        private static void MoveWindowFancyOnePass(IntPtr hWnd, int nTargetX, int nTargetY, int bouncingDistance, int forwardSpeed, int bouncingSpeed)
        {
            NativeMethods.RECT windowRect = new NativeMethods.RECT();
            NativeMethods.GetWindowRect(hWnd, ref windowRect);

            int numTargetX = windowRect.left;
            int numTargetY = windowRect.top;

            // Example: for a window from 100,100 to 300,200 and a target of 500,150, the point is
            // right of the window and within its rows, so the new top-left is 300,100 and the
            // distance is 200.
            if (nTargetX < windowRect.left)
            {
                if (nTargetY < windowRect.top)
                {
                    numTargetX = nTargetX;
                    numTargetY = nTargetY;
                }
                else if (nTargetY > windowRect.bottom)
                {
                    numTargetX = nTargetX;
                    numTargetY = nTargetY - (windowRect.bottom - windowRect.top);
                }
                else
                {
                    numTargetX = nTargetX;
                    numTargetY = windowRect.top;
                }
            }
            else if (nTargetX > windowRect.right)
            {
                if (nTargetY < windowRect.top)
                {
                    numTargetX = nTargetX - (windowRect.right - windowRect.left);
                    numTargetY = nTargetY;
                }
                else if (nTargetY > windowRect.bottom)
                {
                    numTargetX = nTargetX - (windowRect.right - windowRect.left);
                    numTargetY = nTargetY - (windowRect.bottom - windowRect.top);
                }
                else
                {
                    numTargetX = nTargetX - (windowRect.right - windowRect.left);
                    numTargetY = windowRect.top;
                }
            }
            else
            {
                // When the point is within the window's columns, only the vertical position
                // changes; a point inside the window leaves both unchanged.
                if (nTargetY < windowRect.top)
                {
                    numTargetX = windowRect.left;
                    numTargetY = nTargetY;
                }
                else if (nTargetY > windowRect.bottom)
                {
                    numTargetX = windowRect.left;
                    numTargetY = nTargetY - (windowRect.bottom - windowRect.top);
                }
            }

            int numY = windowRect.top;
            int numX = windowRect.left;
            int numYPace = numTargetY - numY;
            int numXPace = numTargetX - numX;
            int numDistance = (int)Math.Sqrt(numYPace * numYPace + numXPace * numXPace);
            // No move is needed, and returning here also avoids dividing by zero below.
            if (0 == numDistance)
            {
                return;
            }
            int k = 0;
            // Pass 0 walks k up from 0, and pass 1 walks it down from the full distance until it
            // is more than bouncingDistance short. With distance 200 and forwardSpeed 100, pass 0
            // draws at k 0, 99 and 198; with bouncingDistance 30 and bouncingSpeed 5, pass 1 draws
            // at 200, 196 and on down to 172.
            for (int pass = 0; pass < 2; pass++)
            {
                do
                {
                    // Integer math scales each offset by k over distance, multiplying first so
                    // small steps are not truncated to zero.
                    numY = (windowRect.top + numYPace * k / numDistance);
                    numX = windowRect.left + numXPace * k / numDistance;
                    NativeMethods.SetWindowPos(hWnd, NativeMethods.HWND_TOPMOST, numX, numY, 0, 0, NativeMethods.SWP_NOSIZE);
                    // A brief pause between steps keeps each position visible.
                    Thread.Sleep(1);
                    k = (0 == pass ? k + forwardSpeed - 1 : k - bouncingSpeed + 1);
                } while ((0 == pass && k <= numDistance) || (1 == pass && bouncingDistance >= numDistance - k));
                k = numDistance;
            }

            // Only the bounce-free pass snaps to the exact target, removing rounding left by the
            // steps.
            if (0 == bouncingDistance)
            {
                NativeMethods.SetWindowPos(hWnd, NativeMethods.HWND_TOPMOST, numTargetX, numTargetY, 0, 0, NativeMethods.SWP_NOSIZE);
            }
        }

        /// <summary>
        /// Watches global key traffic for the inspector shortcuts and always forwards each message,
        /// so keys are never swallowed.
        /// </summary>
        private IntPtr WinHookProcKeyboardInspector(int code, IntPtr wParam, IntPtr lParam)
        {
            if (code < 0)
            {
                return NativeMethods.CallNextHookEx(_hookHandleInspectorKeyboard, code, wParam, lParam);
            }


            NativeMethods.KBDLLHOOKCLASS hookStruct = (NativeMethods.KBDLLHOOKCLASS)
                    Marshal.PtrToStructure(lParam, typeof(NativeMethods.KBDLLHOOKCLASS));

            char virtualCode = (char)hookStruct.vkCode;

            long msg = wParam.ToInt64();

            // Pause acts on release only, so one press flips the state once.
            if (Keys.Pause == (Keys)virtualCode && NativeMethods.WM_KEYUP == msg)
            {
                this._isFromPointPaused = !this._isFromPointPaused;
                if (this._isFromPointPaused)
                {
                    UIHelper.SetControlText(this.labelHelpInfo, string.Format(helpInfoString, CONTINUE));
                }
                else
                {
                    UIHelper.SetControlText(this.labelHelpInfo, string.Format(helpInfoString, PAUSE));
                }
            }


            const char VK_LEFT = (char)Keys.Left;
            const char VK_RIGHT = (char)Keys.Right;
            const char VK_UP = (char)Keys.Up;
            const char VK_DOWN = (char)Keys.Down;
            // These checks look at the key alone, so both the press and the release of an arrow
            // with Ctrl and left Win held move the window.
            if (VK_LEFT == virtualCode || VK_RIGHT == virtualCode || VK_UP == virtualCode || VK_DOWN == virtualCode)
            {
                // A set high bit from GetKeyState means the key is held down.
                if ((0x8000 == (NativeMethods.GetKeyState((int)Keys.ControlKey) & 0x8000))
                    && (0x8000 == (NativeMethods.GetKeyState((int)Keys.LWin) & 0x8000))
                    )
                {
                    NativeMethods.RECT windowRect = UIHelper.GetControlRect(this);
                    int numScreenX = NativeMethods.GetSystemMetrics(NativeMethods.SM_CXVIRTUALSCREEN);
                    int numScreenY = NativeMethods.GetSystemMetrics(NativeMethods.SM_CYVIRTUALSCREEN);
                    int numTargetX = windowRect.left;
                    int numTargetY = windowRect.top;
                    if (VK_LEFT == virtualCode)
                    {
                        numTargetX = 0;
                    }
                    else if (VK_RIGHT == virtualCode)
                    {
                        // Example: a virtual screen 1920 wide and a window 349 wide give x 1571,
                        // flush with the right edge.
                        numTargetX = numScreenX - (windowRect.right - windowRect.left);
                    }
                    else if (VK_UP == virtualCode)
                    {
                        numTargetY = 0;
                    }
                    else if (VK_DOWN == virtualCode)
                    {
                        numTargetY = numScreenY - (windowRect.bottom - windowRect.top);
                    }
                    UIHelper.SetWindowPos(this, NativeMethods.HWND_TOPMOST, numTargetX, numTargetY, 0, 0, NativeMethods.SWP_NOSIZE);
                    this._wasResized = true;
                }
            }

            const char VK_HOME = (char)Keys.Home;
            if (VK_HOME == virtualCode)
            {
                if ((0x8000 == (NativeMethods.GetKeyState((int)Keys.ControlKey) & 0x8000))
                    && (0x8000 == (NativeMethods.GetKeyState((int)Keys.LWin) & 0x8000))
                    )
                {
                    NativeMethods.RECT windowRect = UIHelper.GetControlRect(this);
                    // Puts the cursor at the window's center and opens the menu there.
                    int numTargetX = (windowRect.left + windowRect.right) / 2;
                    int numTargetY = (windowRect.top + windowRect.bottom) / 2;
                    NativeMethods.SetAbsoluteCursorPos(numTargetX, numTargetY);
                    // The menu belongs to the form's thread, so it is shown through Invoke, which
                    // blocks this hook thread until the form has run the delegate.
                    this.Invoke(new MethodInvoker(delegate
                    {
                        this.contextMenuStrip.Show();
                        this.contextMenuStrip.SetBounds(numTargetX, numTargetY, 0, 0, BoundsSpecified.Location);
                        this.contextMenuStrip.BringToFront();
                    }));
                }
            }


            return NativeMethods.CallNextHookEx(_hookHandleInspectorKeyboard, code, wParam, lParam);
        }

        /// <summary>
        /// Body of the hook thread: installs both hooks, pumps messages until WM_QUIT, then removes
        /// them.
        /// </summary>
        private void KeyboardMonitoringThread()
        {
            this._inspectorMonitoringThreadId = NativeMethods.GetCurrentThreadId();
            NativeMethods.MSG message;
            message = new NativeMethods.MSG();

            NativeMethods.HookProc hookFilterMethodKeyboard = new NativeMethods.HookProc(this.WinHookProcKeyboardInspector);
            NativeMethods.HookProc hookFilterMethodMouse = new NativeMethods.HookProc(this.WinHookProcMouseInspector);

            // Step 1: get the executing assembly.
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            // Step 2: get the module instance from the Assembly instance
            Module firstModule = executingAssembly.GetModules()[0];
            // Step 3: Get the HINSTANCE corresponding to the module
            IntPtr hInstance = Marshal.GetHINSTANCE(firstModule);

            // A thread id of 0 makes both hooks global, registered with this assembly's module
            // handle.
            this._hookHandleInspectorKeyboard = NativeMethods.SetWindowsHookEx(
                NativeMethods.HookType.WH_KEYBOARD_LL, hookFilterMethodKeyboard, hInstance, 0);

            this._hookHandleInspectorMouse = NativeMethods.SetWindowsHookEx(
                NativeMethods.HookType.WH_MOUSE_LL, hookFilterMethodMouse, hInstance, 0);

            int bRet;
            while (0 != (bRet = NativeMethods.GetMessage(out message, IntPtr.Zero, 0, 0)))
            {
                // GetMessage returns -1 on error; the loop skips that and keeps waiting.
                if (-1 == bRet)
                {
                    continue;
                }

                if (NativeMethods.WM_QUIT == message.message)
                {
                    break;
                }

                NativeMethods.TranslateMessage(ref message);
                NativeMethods.DispatchMessage(ref message);
            }


            NativeMethods.UnhookWindowsHookEx(_hookHandleInspectorKeyboard);
            NativeMethods.UnhookWindowsHookEx(_hookHandleInspectorMouse);
            // Keeps the delegates reachable until after unhooking, so native code never calls into
            // a collected delegate.
            GC.KeepAlive(hookFilterMethodKeyboard);
            GC.KeepAlive(hookFilterMethodMouse);
        }

        private void OnInspectorFormClosing(object sender, FormClosingEventArgs e)
        {
            // Clears the pause state, then hides the window with a 200 ms collapse toward its
            // center.
            this._isFromPointPaused = false;
            NativeMethods.AnimateWindow(
                this.Handle,
                200,
                NativeMethods.AW_CENTER | NativeMethods.AW_HIDE
                );
        }

        private void OnResizeBegins(object sender, EventArgs e)
        {
            // ResizeBegin also fires when the user starts dragging the form, and requiring the
            // left button to be held marks only user-driven placement.
            if (0x8000 == (NativeMethods.GetKeyState((int)Keys.LButton) & 0x8000))
            {
                this._wasResized = true;
            }
        }

        private Button buttonSeparator;
        private ToolStripMenuItem toolStripMenuItemClose;
        private ToolStripMenuItem closeAndCopyContextToolStripMenuItem;
        private ToolStripMenuItem closeAndCopyPartialQueryIdToolStripMenuItem;
        private ToolStripMenuItem closeAndCopyWindowQueryIdToolStripMenuItem;
        private ToolStripMenuItem closeAndCopyPartialQueryIdWithSearchAttributesToolStripMenuItem;
        private ToolStripMenuItem accToolStripMenuItem;
        internal ToolStripMenuItem mSAAToolStripMenuItem;
        internal ToolStripMenuItem uIAToolStripMenuItem;


        private void toolStripMenuItemClose_Click(object sender, EventArgs e)
        {
            UIHelper.CloseInspetorForm(this);
        }

        private void closeAndCopyContextToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // SetDataObject with true keeps the text on the clipboard after this process ends; a
            // busy clipboard throws ExternalException, which is ignored, and the form closes
            // either way.
            try
            {
                Clipboard.SetDataObject(this._uiElementLocator._actualName, true);
            }
            catch (ExternalException)
            {
            }
            UIHelper.CloseInspetorForm(this);
        }

        private void closeAndCopyPartialQueryIdToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Clipboard.SetDataObject(this._uiElementLocator._currentQueryId, true);
            }
            catch (ExternalException)
            {
            }
            UIHelper.CloseInspetorForm(this);
        }

        private void closeAndCopyPartialQueryIdWithSearchAttributesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The first character of the query id is taken as the separator, so at least one more
            // character is needed; otherwise nothing is copied, but the form still closes.
            if (null != this._uiElementLocator._currentQueryId && 1 < this._uiElementLocator._currentQueryId.Length)
            {
                char divChar = this._uiElementLocator._currentQueryId[0];
                string[] splitValues = this._uiElementLocator._currentQueryId.Split(new char[] { divChar });
                string partialQueryIdContent = "";
                // Example: ";A;B" with UIA splits to an empty part, A and B, and becomes
                // ";[Window] A;[UIA] B"; the empty part before the first separator is skipped.
                for (int i = 1; i < splitValues.Length; i++)
                {
                    if (1 == i)
                    {
                        partialQueryIdContent += divChar + "[Window] " + splitValues[1];
                        continue;
                    }
                    partialQueryIdContent += divChar + "[" + this._uiElementLocator._recordingOptions.AccTechnology + "] " + splitValues[i];
                }
                try
                {
                    Clipboard.SetDataObject(partialQueryIdContent, true);
                }
                catch (ExternalException)
                {
                }
            }
            UIHelper.CloseInspetorForm(this);
        }

        private void closeAndCopyWindowQueryIdToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Clipboard.SetDataObject(this._uiElementLocator._windowQueryId, true);
            }
            catch (ExternalException)
            {
            }
            UIHelper.CloseInspetorForm(this);
        }

        /// <summary>
        /// Keeps the two technology items mutually exclusive, switches the shared recording
        /// options, and shows the choice in the caption, as in RPF Inspector [MSAA].
        /// </summary>
        private void mSAAToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.mSAAToolStripMenuItem.Checked = true;
            this.uIAToolStripMenuItem.Checked = false;
            this._uiElementLocator._recordingOptions.AccTechnology = AccTechnology.MSAA;
            UIHelper.SetControlText(this, string.Format(captionString, this._uiElementLocator._recordingOptions.AccTechnology));
        }

        private void uIAToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.mSAAToolStripMenuItem.Checked = false;
            this.uIAToolStripMenuItem.Checked = true;
            this._uiElementLocator._recordingOptions.AccTechnology = AccTechnology.UIA;
            UIHelper.SetControlText(this, string.Format(captionString, this._uiElementLocator._recordingOptions.AccTechnology));
        }
    }
}
