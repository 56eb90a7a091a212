using System;

namespace MS.RecordPlaybackFramework.RpfNativeCollector
{
    [System.Serializable]
    internal class InvalidAdvancedFilterException : Exception
    {
        internal InvalidAdvancedFilterException()
        { }

        internal InvalidAdvancedFilterException(string message)
            : base(message)
        { }

        internal InvalidAdvancedFilterException(string message, Exception innerException)
            : base(message, innerException)
        { }

        [System.Security.Permissions.SecurityPermission(
               System.Security.Permissions.SecurityAction.Demand,
               SerializationFormatter = true)]
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        protected InvalidAdvancedFilterException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) :
            base(info, context)
        { }
    }

    [System.Serializable]
    internal class InvalidTermDepthException : Exception
    {
        internal InvalidTermDepthException()
        { }

        internal InvalidTermDepthException(string message)
            : base(message)
        { }

        internal InvalidTermDepthException(string message, Exception innerException)
            : base(message, innerException)
        { }

        [System.Security.Permissions.SecurityPermission(
               System.Security.Permissions.SecurityAction.Demand,
               SerializationFormatter = true)]
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        protected InvalidTermDepthException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) :
            base(info, context)
        { }
    }
}
