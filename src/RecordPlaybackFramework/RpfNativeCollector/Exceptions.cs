/*
 * Defines the exception type for window hook failures, with the usual constructor set plus the
 * serialization constructor and GetObjectData override.
 */
using System;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;

namespace MS.RecordPlaybackFramework.RpfNativeCollector
{
    [Serializable]
    class WindowHookException
        : Exception
    {
        internal WindowHookException() { }
        internal WindowHookException(string message) : base(message) { }
        internal WindowHookException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// Adds no data of its own and only passes through to the base; callers must hold
        /// serialization-formatter permission.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        /// <summary>
        /// Called by the runtime when an instance is deserialized.
        /// </summary>
        protected WindowHookException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
