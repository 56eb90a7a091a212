using System;

namespace MS.RecordPlaybackFramework.RpfNativeCollector
{
    [Serializable]
    internal class AdvancedFilter
    {
        bool _isEnabled = false;
        string _filterName = null;
        string _filteringQuery = null;
        string _outputQuery = null;
        AdvancedFilterTypes _filterType;
        string _groupName = null;
        string _elementType = null;

        internal bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; }
        }

        internal string FilterName
        {
            get { return _filterName; }
            set { _filterName = value; }
        }

        internal string FilteringQuery
        {
            get { return _filteringQuery; }
            set { _filteringQuery = value; }
        }

        internal string OutputQuery
        {
            get { return _outputQuery; }
            set { _outputQuery = value; }
        }

        internal AdvancedFilterTypes FilterType
        {
            get { return _filterType; }
            set { _filterType = value; }
        }

        internal string GroupName
        {
            get { return _groupName; }
            set { _groupName = value; }
        }

        internal string ElementType
        {
            get { return _elementType; }
            set { _elementType = value; }
        }

        internal AdvancedFilter(string filterName, string filteringQuery, string outputQuery, AdvancedFilterTypes filterType)
        {
            _filterName = filterName;
            _filteringQuery = filteringQuery;
            _outputQuery = outputQuery;
            _filterType = filterType;
        }
    }
}
