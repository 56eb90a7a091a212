using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace MS.RecordPlaybackFramework.Extensions
{
    /// <summary>
    /// Frames a rectangle of the screen with four topmost borderless strips, drawn on a thread of their own.
    /// </summary>
    internal class ScreenRect
    {
        private const int FrameWidth = 3;

        private HiddenForm[] _edges;
        private Thread _drawingThread;

        /// <summary>
        /// Starts the drawing thread and creates the frame, hidden.
        /// </summary>
        internal void InitializeDrawing()
        {
            if (null != _drawingThread)
            {
                return;
            }

            ManualResetEvent ready = new ManualResetEvent(false);
            _drawingThread = new Thread(delegate()
            {
                _edges = new HiddenForm[4];
                for (int i = 0; i < _edges.Length; i++)
                {
                    _edges[i] = new HiddenForm();
                    _edges[i].FormBorderStyle = FormBorderStyle.None;
                    _edges[i].ShowInTaskbar = false;
                    _edges[i].StartPosition = FormStartPosition.Manual;
                    _edges[i].TopMost = true;
                    // the handle Invoke needs: CreateControl makes none for a form not shown
                    IntPtr handle = _edges[i].Handle;
                }
                ready.Set();
                Application.Run();
            });
            _drawingThread.SetApartmentState(ApartmentState.STA);
            _drawingThread.IsBackground = true;
            _drawingThread.Start();
            ready.WaitOne();
        }

        /// <summary>
        /// Frames the rectangle in the given color.
        /// </summary>
        internal void DrawRect(Rect rect, Color color)
        {
            OnDrawingThread(delegate()
            {
                Rectangle[] bounds = new Rectangle[]
                {
                    new Rectangle(rect.Left, rect.Top, rect.Width, FrameWidth),
                    new Rectangle(rect.Left, rect.Bottom - FrameWidth, rect.Width, FrameWidth),
                    new Rectangle(rect.Left, rect.Top, FrameWidth, rect.Height),
                    new Rectangle(rect.Right - FrameWidth, rect.Top, FrameWidth, rect.Height)
                };
                for (int i = 0; i < _edges.Length; i++)
                {
                    _edges[i].BackColor = color;
                    _edges[i].Bounds = bounds[i];
                    _edges[i].Show();
                }
            });
        }

        /// <summary>
        /// Hides the frame.
        /// </summary>
        internal void DismissCurrentRect()
        {
            OnDrawingThread(delegate()
            {
                foreach (HiddenForm edge in _edges)
                {
                    edge.Hide();
                }
            });
        }

        /// <summary>
        /// Closes the frame and ends the drawing thread.
        /// </summary>
        internal void StopDrawing()
        {
            OnDrawingThread(delegate()
            {
                foreach (HiddenForm edge in _edges)
                {
                    edge.Close();
                }
                Application.ExitThread();
            });
            _drawingThread = null;
            _edges = null;
        }

        private void OnDrawingThread(MethodInvoker action)
        {
            HiddenForm[] edges = _edges;
            if (null != edges)
            {
                edges[0].Invoke(action);
            }
        }
    }
}
