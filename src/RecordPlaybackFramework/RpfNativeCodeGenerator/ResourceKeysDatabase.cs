using System;
using System.Collections;

namespace MS.RecordPlaybackFramework.RpfNativeCodeGenerator
{
	#region ResourceKeysDatabase

	/// <summary>
    /// Resource keys database of the native code generator
    /// </summary>
    [System.Serializable]
    class ResourceKeysDatabase
	{

        #region Constructor

		/// <summary>
		/// Constructor - initializes the resource keys tables.
		/// </summary>
		internal ResourceKeysDatabase()
		{
			// resource keys tables
			_namesTable = new SortedList();
            // The tables are created once and only cleared in place later, so references taken
            // through the properties stay valid.
            _filesTable = new SortedList();
            _resourceKeys = new ArrayList();
		}

        #endregion // Constructor

        #region Internal Methods

		/// <summary>
		/// Empties the three tables but leaves MachineName, InitialDirectory and Date as they were.
		/// </summary>
		internal void ClearAllTables()
		{
            _namesTable.Clear();
			_filesTable.Clear();
			_resourceKeys.Clear();
		}

        #endregion // Internal Methods

        #region Internal Properties

		/// <summary>
		/// Gets or sets the machine name.
		/// </summary>
		internal string MachineName
		{
			get
			{
				return _machineName;
			}
			set
			{
				_machineName = value;
			}
		}

		/// <summary>
		/// Gets or sets the default directory when the app starts (directory where the application is).
		/// </summary>
		internal string InitialDirectory
		{
			get
			{
				return _initialDirectory;
			}
			set
			{
				_initialDirectory = value;
			}
		}

		/// <summary>
		/// Gets or sets the date when TabList.html was opened in IE and the resources where dumped
		/// </summary>
		internal DateTime Date
		{
			get
			{
				return _date;
			}
			set
			{
				_date = value;
			}
		}

		/// <summary>
		/// NamesTable contains all the names* of row elements from the resource RPF (such as table, tr, script).
		/// (* the name should contain a "-")
		/// </summary>
		internal SortedList NamesTable
		{
			get
			{
				return _namesTable;
			}
		}

		/// <summary>
		/// FilesTable contains all the files* that the resource RPF referes to (such as js or .html).
		/// (* the name should contain a "." and remember "~" means any character at the beginning of a file name)
		/// </summary>
		internal SortedList FilesTable
		{
			get
			{
				return _filesTable;
			}
		}

		/// <summary>
		/// ResourcesKeys is a list (contains all resource keys, sorted by resource keys sort)
		/// </summary>
		internal ArrayList ResourceKeys
		{
			// Returns the live list; ArrayList keeps insertion order, so the sort order depends on
			// whoever fills or sorts it.
			get
			{
				return _resourceKeys;
			}
		}

        #endregion // Internal Properties

        #region Data Members

		private string _machineName; // machine name _might_ not stay the same between two sessions
		private string _initialDirectory; // default directory MUST be initial directory
		private DateTime _date; // date changes between refreshes of tab.html

		#region Tables
        
        /// <summary>
        /// SortedList keeps entries in key order, and Add throws on a null or duplicate key.
        /// Because the class is serializable, stored keys and values must be serializable too.
        /// </summary>
        private SortedList _namesTable;
        private SortedList _filesTable;
        
		/// <summary>
		/// Contains all the resource keys in sortable form [name][(notempty?)][valueshouldnotbeempty]
		/// </summary>
		private ArrayList _resourceKeys;

		#endregion // Tables

        #endregion // Data Members
    }

	#endregion // ResourceKeysDatabase
}
