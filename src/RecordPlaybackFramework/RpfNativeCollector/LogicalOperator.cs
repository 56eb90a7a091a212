using Accessibility;

// RPF Native Collector C# Implementation
namespace MS.RecordPlaybackFramework.RpfNativeCollector
{
    sealed class LogicalOperator
    {
        internal const string And = "&";

        private LogicalOperator()
        {
        }
    }
}
