using System;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using MS.RecordPlaybackFramework.Extensions;
using Point = MS.RecordPlaybackFramework.Extensions.Point;

namespace MS.RecordPlaybackFramework.RpfNativeCollector
{
    /// <summary>
    /// Drives the inspector: follows the cursor on a thread of its own and shows the element under it, with
    /// its QueryIds, in the inspector window.
    /// </summary>
    internal class UIElementLocator
    {
        #region Member data

        private const int LocatingInterval = 100;
        private const int CursorDistance = 16;

        /// <summary>The options the QueryIds are made with; the inspector's menu switches their AccTechnology.</summary>
        internal NativeCollectorRecordingOptions _recordingOptions;

        /// <summary>The partial QueryId of the element under the cursor.</summary>
        internal string _currentQueryId;

        /// <summary>The element's window QueryId with the cursor's coordinates in the window it names last.</summary>
        internal string _windowQueryId;

        /// <summary>The content the inspector shows.</summary>
        internal string _actualName;

        /// <summary>The inspector window, owned by the thread that started the locator.</summary>
        internal InspectorForm _inspectorForm;

        /// <summary>The thread following the cursor; it ends when the inspector closes.</summary>
        internal Thread _locatingThread;

        private volatile bool _isInspectorOpen;
        private string _framedRect;

        #endregion

        #region Constructor

        /// <summary>
        /// A locator whose QueryIds follow the given options; the inspector's technology choice is kept in them.
        /// </summary>
        internal UIElementLocator(NativeCollectorRecordingOptions recordingOptions)
        {
            _recordingOptions = recordingOptions;
        }

        #endregion

        #region Inspector

        /// <summary>
        /// Shows the inspector, owned by the calling thread, and starts following the cursor until it closes.
        /// </summary>
        internal void Start()
        {
            _inspectorForm = new InspectorForm(this);
            _inspectorForm.Text = string.Format(InspectorForm.captionString, _recordingOptions.AccTechnology);
            _inspectorForm.mSAAToolStripMenuItem.Checked = AccTechnology.MSAA == _recordingOptions.AccTechnology;
            _inspectorForm.uIAToolStripMenuItem.Checked = AccTechnology.UIA == _recordingOptions.AccTechnology;
            _inspectorForm.FormClosed += new FormClosedEventHandler(OnInspectorFormClosed);
            _inspectorForm.Show();

            _isInspectorOpen = true;
            _locatingThread = new Thread(LocatingThread);
            _locatingThread.SetApartmentState(ApartmentState.STA);
            _locatingThread.IsBackground = true;
            _locatingThread.Start();
        }

        /// <summary>
        /// However the inspector closed (its menu or its close box), the locating thread ends, and so does the
        /// monitoring thread that holds its hooks.
        /// </summary>
        private void OnInspectorFormClosed(object sender, FormClosedEventArgs e)
        {
            _isInspectorOpen = false;
            NativeMethods.PostThreadMessage(_inspectorForm._inspectorMonitoringThreadId, NativeMethods.WM_QUIT, IntPtr.Zero, IntPtr.Zero);
        }

        #endregion

        #region Locating

        private void LocatingThread()
        {
            while (_isInspectorOpen)
            {
                if (!_inspectorForm._isFromPointPaused && !Locate())
                {
                    break;
                }
                Thread.Sleep(LocatingInterval);
            }

            if (null != _framedRect)
            {
                UIAutomationExtensions.DismissCurrentRect();
            }
        }

        /// <summary>
        /// Shows the element under the cursor; false when the inspector closed meanwhile.
        /// </summary>
        private bool Locate()
        {
            NativeMethods.POINT cursor;
            NativeMethods.GetCursorPos(out cursor);
            try
            {
                if (!_inspectorForm._wasResized)
                {
                    KeepBesideCursor(cursor);
                }

                MsaaElementInfo element = MsaaElementInfo.FromPoint(cursor.x, cursor.y, _recordingOptions.AccTechnology);
                if (null != element)
                {
                    ShowElement(element, cursor);
                }
            }
            catch (Exception exception) when (!_isInspectorOpen
                && (exception is InvalidOperationException || exception is TargetInvocationException))
            {
                // the inspector closed while it was written to (Mono's Invoke wraps what the call threw)
                return false;
            }
            return true;
        }

        /// <summary>
        /// Places the inspector below and right of the cursor, or on the other side where the screen ends.
        /// </summary>
        private void KeepBesideCursor(NativeMethods.POINT cursor)
        {
            NativeMethods.RECT rect = UIHelper.GetControlRect(_inspectorForm);
            int width = rect.right - rect.left;
            int height = rect.bottom - rect.top;
            int left = cursor.x + CursorDistance;
            int top = cursor.y + CursorDistance;
            if (left + width > NativeMethods.GetSystemMetrics(NativeMethods.SM_CXVIRTUALSCREEN))
            {
                left = cursor.x - CursorDistance - width;
            }
            if (top + height > NativeMethods.GetSystemMetrics(NativeMethods.SM_CYVIRTUALSCREEN))
            {
                top = cursor.y - CursorDistance - height;
            }
            if (left != rect.left || top != rect.top)
            {
                UIHelper.SetWindowPos(_inspectorForm, NativeMethods.HWND_TOPMOST, left, top, 0, 0, NativeMethods.SWP_NOSIZE);
            }
        }

        /// <summary>
        /// Makes the element's QueryIds as a recorded step does and writes the content when it changed; in
        /// debug mode frames the element anew when its rectangle changed.
        /// </summary>
        private void ShowElement(MsaaElementInfo element, NativeMethods.POINT cursor)
        {
            RecordedStep step = new RecordedStep(element, string.Empty, new Point(), DateTime.Now);
            step.RecordingOptions = _recordingOptions;
            step.UpdateRecordedStep();
            step.GenerateFullQueryId();

            NativeMethods.RECT window = new NativeMethods.RECT();
            NativeMethods.GetWindowRect(element._hwndClosestWindowHandle, ref window);
            string windowQueryId = string.Format(CultureInfo.InvariantCulture, "{0} ({1}, {2})",
                element.QueryIdWindow, cursor.x - window.left, cursor.y - window.top);
            string content = Content(element, windowQueryId);

            string rect = element.BoundingRectangle.ToString(CultureInfo.InvariantCulture);
            if (UIAutomationExtensions.DebugMode && rect != _framedRect)
            {
                UIAutomationExtensions.DismissCurrentRect();
                UIAutomationExtensions.DrawRect(element.BoundingRectangle, Color.Red);
                _framedRect = rect;
            }

            if (content != _actualName)
            {
                _currentQueryId = element.QueryId;
                _windowQueryId = windowQueryId;
                _actualName = content;
                UIHelper.SetControlText(_inspectorForm.textBoxResult, content);
            }
        }

        /// <summary>
        /// The element's properties and QueryIds, one a line.
        /// </summary>
        private static string Content(MsaaElementInfo element, string windowQueryId)
        {
            StringBuilder content = new StringBuilder();
            content.AppendLine("Name: " + element.Name);
            content.AppendLine("Role: " + element.Role);
            content.AppendLine("State: " + element.State);
            content.AppendLine("Value: " + element.Value);
            content.AppendLine("ClassName: " + element.ClassName);
            content.AppendLine("ControlId: " + element.ControlId.ToString(CultureInfo.InvariantCulture));
            content.AppendLine("ControlName: " + element.ControlName);
            content.AppendLine("AutomationId: " + element.AutomationId);
            content.AppendLine("BoundingRectangle: " + element.BoundingRectangle.ToString(CultureInfo.InvariantCulture));
            content.AppendLine("Partial QueryId: " + element.QueryId);
            content.AppendLine("Full QueryId: " + element.FullQueryId);
            content.Append("Window QueryId: " + windowQueryId);
            return content.ToString();
        }

        #endregion
    }
}
