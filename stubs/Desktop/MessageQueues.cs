// Stand-in for Windows (thread message queues): each thread that installs a hook or asks for a message
// has its own queue; GetMessage runs the hook calls posted to its thread and returns posted messages.
using System;
using System.Collections.Generic;
using System.Threading;

namespace StandInDesktop
{
    /// <summary>
    /// A message posted to a thread.
    /// </summary>
    public struct PostedMessage
    {
        public int Message;
        public IntPtr WParam;
        public IntPtr LParam;
    }

    /// <summary>
    /// The message queues of the threads of this AppDomain.
    /// </summary>
    public static class MessageQueues
    {
        private const int WM_QUIT = 0x0012;
        private static readonly Dictionary<uint, Queue<object>> _queues = new Dictionary<uint, Queue<object>>();

        /// <summary>The id of the calling thread, as GetCurrentThreadId gives it.</summary>
        public static uint CurrentThreadId
        {
            get { return (uint)Thread.CurrentThread.ManagedThreadId; }
        }

        internal static void CreateQueue(uint threadId)
        {
            lock (_queues)
            {
                if (!_queues.ContainsKey(threadId))
                {
                    _queues[threadId] = new Queue<object>();
                }
            }
        }

        /// <summary>Posts a message to a thread; false when the thread has no queue.</summary>
        public static bool Post(uint threadId, int message, IntPtr wParam, IntPtr lParam)
        {
            PostedMessage posted = new PostedMessage();
            posted.Message = message;
            posted.WParam = wParam;
            posted.LParam = lParam;
            return Post(threadId, (object)posted);
        }

        internal static bool Post(uint threadId, Action call)
        {
            return Post(threadId, (object)call);
        }

        private static bool Post(uint threadId, object item)
        {
            lock (_queues)
            {
                Queue<object> queue;
                if (!_queues.TryGetValue(threadId, out queue))
                {
                    return false;
                }
                queue.Enqueue(item);
                Monitor.PulseAll(_queues);
                return true;
            }
        }

        /// <summary>
        /// Waits for the next message posted to the calling thread, running the hook calls posted before it.
        /// </summary>
        public static PostedMessage Get()
        {
            uint threadId = CurrentThreadId;
            CreateQueue(threadId);
            while (true)
            {
                object item;
                lock (_queues)
                {
                    Queue<object> queue = _queues[threadId];
                    while (0 == queue.Count)
                    {
                        Monitor.Wait(_queues);
                    }
                    item = queue.Dequeue();
                }

                if (item is PostedMessage)
                {
                    PostedMessage posted = (PostedMessage)item;
                    if (WM_QUIT == posted.Message)
                    {
                        // as a thread's queue ends with the thread
                        lock (_queues)
                        {
                            _queues.Remove(threadId);
                        }
                    }
                    return posted;
                }
                ((Action)item)();
            }
        }
    }
}
