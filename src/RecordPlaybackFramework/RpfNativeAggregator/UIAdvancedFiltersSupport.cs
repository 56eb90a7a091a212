using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Forms;
using MS.RecordPlaybackFramework.RpfNativeCollector;

namespace MS.RecordPlaybackFramework.RpfNativeAggregator
{
    /// <summary>
    /// Helper class that stores all the aspects of advanced filtering. This is used
    /// by RpfNativeAggregator to store and handle advanced filtering suppport
    /// </summary>
    [Serializable]
    internal class UIAdvancedFiltersSupport
    {
        #region Variables

        /// <summary>
        /// Array of possible term step names.
        /// </summary>
        private string[] _termStepNames;

        /// <summary>
        /// Array of possible recorded step fields
        /// </summary>
        private string[] _recordedStepFieldNames;

        /// <summary>
        /// Collection of all possible actions that can be stored inside a RecordedStep
        /// </summary>
        private StringCollection _allActionStrings;

        /// <summary>
        /// String representing the parent property for a TermStep
        /// </summary>
        private string _stringParent;

        /// <summary>
        /// Collection of AdvanceFilters that is displayed by the UI
        /// </summary>
        private AdvancedFilterCollection _advancedFilters;

        /// <summary>
        /// A control to use for helping the user to create a query
        /// </summary>
        [NonSerialized()]
        private ListBox _listBoxFilteringQueryCodeSense;

        /// <summary>
        /// A control to use for helping the user to create a query
        /// </summary>
        [NonSerialized()]
        private ListBox _listBoxOutputQueryCodeSense;

        /// <summary>
        /// The control containing the list of advanced filters
        /// </summary>
        [NonSerialized()]
        private ListView _listViewFilterNames;
        
        /// <summary>
        /// The text box that will be filled with the filtering query of the selected filter.
        /// </summary>
        [NonSerialized()]
        private TextBox _textBoxFilteringQuery;

        /// <summary>
        /// The text box that will be filled with the output query of the selected filter.
        /// </summary>
        [NonSerialized()]
        private TextBox _textBoxOutputQuery;

        /// <summary>
        /// Array of possible relation conditions
        /// </summary>
        private string[] _relationConditionNames;
        #endregion

        /// <summary>
        /// Sole constructor. This will use all the controls needed for advanced filtering such as
        /// display of and editing of filtering query, output query, controls hinting the user the
        /// properties that should be used for queries.
        /// </summary>
        /// <param name="listBoxFilteringQueryCodeSense"></param>
        /// <param name="listBoxOutputQueryCodeSense"></param>
        /// <param name="listViewFilterNames"></param>
        /// <param name="textBoxFilteringQuery"></param>
        /// <param name="textBoxOutputQuery"></param>
        internal UIAdvancedFiltersSupport(ListBox listBoxFilteringQueryCodeSense, 
            ListBox listBoxOutputQueryCodeSense, ListView listViewFilterNames, 
            TextBox textBoxFilteringQuery, TextBox textBoxOutputQuery)
        {
            _listBoxFilteringQueryCodeSense = listBoxFilteringQueryCodeSense;
            _listBoxOutputQueryCodeSense = listBoxOutputQueryCodeSense;
            _listViewFilterNames = listViewFilterNames;
            _textBoxFilteringQuery = textBoxFilteringQuery;
            _textBoxOutputQuery = textBoxOutputQuery;

            _termStepNames = Enum.GetNames(typeof(TermStepName));
            _recordedStepFieldNames = Enum.GetNames(typeof(RecordedStepFields));
            _allActionStrings = new StringCollection();

            //Adding recorded step actions:
            ActionString.LoadActionStrings();
            _allActionStrings.Add("\""+ActionString.LeftButtonDown+"\"");
            _allActionStrings.Add("\""+ActionString.LeftButtonUp+"\"");
            _allActionStrings.Add("\""+ActionString.LeftButtonDoubleClick + "\"");
            _allActionStrings.Add("\"" + ActionString.MouseMove + "\"");
            _allActionStrings.Add("\"" + ActionString.MouseWheel + "\"");
            _allActionStrings.Add("\"" + ActionString.RightButtonDown + "\"");
            _allActionStrings.Add("\"" + ActionString.RightButtonUp + "\"");
            _allActionStrings.Add("\"" + ActionString.KeyDown + "\"");
            _allActionStrings.Add("\"" + ActionString.KeyUp + "\"");
            _allActionStrings.Add("\"" + ActionString.FocusChange + "\"");
            _allActionStrings.Add("\"" + ActionString.AcquireFocus + "\"");
            _allActionStrings.Add("\"" + ActionString.Expand + "\"");
            _allActionStrings.Add("\"" + ActionString.Collapse + "\"");
            _allActionStrings.Add("\"" + ActionString.Select + "\"");
            _allActionStrings.Add("\"" + ActionString.ChangeValue + "\"");


            _allActionStrings.Add("\"" + ActionString.WindowOpened + "\"");


            _relationConditionNames = new string[4] { "!=", "<=","=>","="  };
            _stringParent = "Parent";

        }

        #region Properties

        /// <summary>
        /// A copy of the collection of AdvanceFilters that is displayed in RpfNativeAggregator's 
        /// it will return the collection previously set by InitAdvancedFilters
        /// </summary>
        internal AdvancedFilterCollection AdvancedFilters
        {
            get { return _advancedFilters; }
        }

        #endregion

        #region Methods

        #region Initialization

        /// <summary>
        /// The collection of advanced filters that will be candidates for filtering. 
        /// A copy of the given collection is stored; a null collection clears the stored filters.
        /// </summary>
        /// <param name="advancedFilters">Collection with advanced filters</param>
        internal void InitAdvancedFilters(AdvancedFilterCollection advancedFilters)
        {
            if (advancedFilters == null)
                _advancedFilters = null;
            else
            {
                _advancedFilters = new AdvancedFilterCollection(advancedFilters);
            }
        }

        #endregion

        #region Methods used for code-sense

        /// <summary>
        /// Dependent on where we're at with the filtering query, update the usefull info in
        /// the _listBoxFilteringQueryCodeSense control.
        /// </summary>
        /// <param name="filteringQuery">The string representing the filtering query</param>
        internal void UpdateFilteringQueryCodeSense(string filteringQuery)
        {
            UpdateQueryCodeSense(filteringQuery, _listBoxFilteringQueryCodeSense, QueryType.Filtering);
        }

        /// <summary>
        /// Dependent on where we're at with the output query, update the usefull info in
        /// the _listBoxOutputQueryCodeSense control.
        /// </summary>
        /// <param name="outputQuery">The string representing the output query</param>
        internal void UpdateOutputQueryCodeSense(string outputQuery)
        {
            UpdateQueryCodeSense(outputQuery, _listBoxOutputQueryCodeSense, QueryType.Output);
        }

        /// <summary>
        /// Dependent on where we're at with the query, update the code sense control
        /// to provide the user with usefull info regarding query creation
        /// </summary>
        /// <param name="queryString">Query for which code sense info is needed</param>
        /// <param name="listBoxQueryCodeSense">Control that lists the code sense options available</param>
        /// <param name="queryType">Type of query for which the code sense is needed</param>
        internal void UpdateQueryCodeSense(string queryString, ListBox listBoxQueryCodeSense, QueryType queryType)
        {            
            string queryLine = queryString;
            //also, prepare combo of usefull info
            listBoxQueryCodeSense.Items.Clear();
            if (_listViewFilterNames.SelectedIndices.Count > 0)
                listBoxQueryCodeSense.Enabled = true;
            else
            {
                listBoxQueryCodeSense.Enabled = false;
                return;
            }
            //if not first line, get last line and work with that one
            int indexOfLineFeed;
            if (-1 != (indexOfLineFeed = queryString.LastIndexOf("&\r\n", StringComparison.Ordinal)))
            {
                queryLine = queryLine.Substring(indexOfLineFeed + 3, queryLine.Length - indexOfLineFeed - 3);
            }
            //We've reached the empty string until here - just add step names and parent
            if (queryLine.Length == 0)
            {
                foreach (string item in _termStepNames)
                {
                    listBoxQueryCodeSense.Items.Add(item);
                }
                return;
            }
            #region update QueryBuilder

            //first, check if we're at a step name
            foreach (string stepName in _termStepNames)
            {
                if (queryLine.EndsWith(stepName + '.', StringComparison.Ordinal) 
                    || queryLine.EndsWith(_stringParent + '.', StringComparison.Ordinal))
                {
                    if (queryType == QueryType.Filtering)
                        listBoxQueryCodeSense.Items.Add(_stringParent);
                    if (queryLine.Contains(_recordedStepFieldNames[_recordedStepFieldNames.Length - 1]))
                    {
                        listBoxQueryCodeSense.Items.Add(_recordedStepFieldNames[_recordedStepFieldNames.Length - 1]);
                        return;
                    }
                    else
                    {
                    foreach (string fieldName in _recordedStepFieldNames)
                    {
                        listBoxQueryCodeSense.Items.Add(fieldName);
                    }
                    if (queryType == QueryType.Filtering )
                        listBoxQueryCodeSense.Items.Remove(_recordedStepFieldNames[_recordedStepFieldNames.Length - 1]);

                    return;
                }
            }
            }

            //next, check if we're at a stepField Name
            foreach (string stepFieldName in _recordedStepFieldNames)
            {
                if (queryLine.EndsWith(stepFieldName, StringComparison.Ordinal) || queryLine.EndsWith("\"", StringComparison.Ordinal))
                {
                    //we might have the relation here, provide '&' option there
                    foreach (string relationName in _relationConditionNames)
                    {
                        if (queryLine.Contains(relationName))                        
                        {
                        listBoxQueryCodeSense.Items.Add("&");
                            if (queryType == QueryType.Output && !queryLine.Contains(_recordedStepFieldNames[_recordedStepFieldNames.Length - 1]))
                            listBoxQueryCodeSense.Items.Add("+");
                        return;                            
                    }
                }
                    if (queryType == QueryType.Output)
                    {
                        listBoxQueryCodeSense.Items.Add(_relationConditionNames[_relationConditionNames.Length - 1]);
                    }
                    else
                    {
                foreach (string relationName in _relationConditionNames)
                {
                            listBoxQueryCodeSense.Items.Add(relationName);
                        }
                    }
                    return;
                }
            }
            //next, check if we're at a property value
            foreach (string actionName in _allActionStrings)
            {
                if(queryLine.EndsWith(actionName, StringComparison.Ordinal))
                {
                    listBoxQueryCodeSense.Items.Add("&");
                    return;
                }
            }            
            //and at last - if we're at the relation - provide us with relation candidates.
            foreach (string relationName in _relationConditionNames)
            {
                if (queryLine.EndsWith(relationName, StringComparison.Ordinal))
                {
                    int indexOfDot = queryLine.LastIndexOf(".", StringComparison.Ordinal);
                    if (indexOfDot != -1)
                    {
                        string relationFieldName = queryLine.Substring(indexOfDot+1);
                        relationFieldName = relationFieldName.Substring(0, relationFieldName.Length - relationName.Length);
                        if (relationFieldName == RecordedStepFields.ActionName.ToString())
                        {
                            foreach (string actionName in _allActionStrings)
                            {
                                listBoxQueryCodeSense.Items.Add(actionName);
                            }
                        }
                    }
                    foreach (string item in _termStepNames)
                    {
                        listBoxQueryCodeSense.Items.Add(item);
                    }
                    return;
                }
            }
            // else just give name of ctrl and type
            if(queryLine.EndsWith("+", StringComparison.Ordinal))
            {
                    foreach (string item in _termStepNames)
                {
                        listBoxQueryCodeSense.Items.Add(item);
                    }
            }
            #endregion

        }

        /// <summary>
        /// Take what's selected in the code sense control (listBoxQueryCodeSense)
        /// and update the text box used in writing the query
        /// </summary>
        /// <param name="queryTextBox">TextBox containing the query being build</param>
        /// <param name="listBoxQueryCodeSense">TextBox containg the code sense options</param>
        internal void UpdateQueryTextBox(TextBox queryTextBox, ListBox listBoxQueryCodeSense)
        {
            //Figure out what's the option that is selected in the code sense combo
            //and update the query that's shown in _textBoxFilteringQuery
            if ((listBoxQueryCodeSense == null) || (listBoxQueryCodeSense.SelectedItem == null))
                return;
            string codeSenseItem = listBoxQueryCodeSense.SelectedItem.ToString();
            string newQuery = queryTextBox.Text + codeSenseItem;

            if (newQuery.EndsWith("&", StringComparison.Ordinal))
            {
                queryTextBox.Text = newQuery + "\r\n";
            }
            else
            {
                foreach (string stepName in _termStepNames)
                {
                    if (newQuery.EndsWith(stepName, StringComparison.Ordinal) || newQuery.EndsWith(_stringParent, StringComparison.Ordinal))
                    {
                        queryTextBox.Text = newQuery + '.';
                        return;
                    }
                }
            queryTextBox.Text = newQuery;
        }
        }

        /// <summary>
        /// Update the selected filter in the _actualFilters collection
        /// Usefull for updating it after the user edits the queries in the
        /// _textBoxFilteringQuery or _textBoxOutputQuery
        /// </summary>
        /// <param name="query">Text containing the new filtering query</param>
        /// <param name="queryType">Type of query to update</param>
        internal void UpdateQueryForCurrentFilter(string query, QueryType queryType)
        {
            if (_listViewFilterNames.SelectedIndices.Count > 0)
            {                
                query = query.Replace("&\r\n", "&");                
                if (queryType == QueryType.Filtering)
                    _advancedFilters.ActualFilters[_listViewFilterNames.SelectedIndices[0]].FilteringQuery = query;
                else if (queryType == QueryType.Output)
                    _advancedFilters.ActualFilters[_listViewFilterNames.SelectedIndices[0]].OutputQuery = query;
            }
        }

        #endregion

        #region Advanced Filters UI

        /// <summary>
        /// Updates the controls used for display and edit of advanced filters
        /// It also puts the focus on last selected index
        /// </summary>
        /// <param name="selectedIndex">The index to select after the update</param>
        internal void UpdateAdvancedFilters(int selectedIndex)
        {
            UpdateAdvancedFilters(selectedIndex, FilterArrangeType.InOrder);
        }

        /// <summary>
        /// Updates the controls used for display and edit of advanced filters
        /// It also puts the focus on last selected index
        /// </summary>
        /// <param name="selectedIndex">The index to select after the update</param>
        /// <param name="arrangeType">The property to group by in the list view control</param>
        internal void UpdateAdvancedFilters(int selectedIndex, FilterArrangeType arrangeType)
        {
            ArrayList groups = null;
            if(arrangeType == FilterArrangeType.InOrder)
            {
                while(_listViewFilterNames.Groups.Count > 0)
                {
                    _listViewFilterNames.Groups.RemoveAt(0);
                }
            }
            else
            {
                groups = new ArrayList();
            }
            if ((_advancedFilters != null) && (_advancedFilters.ActualFilters != null))
            {
                _listViewFilterNames.Items.Clear();
                foreach (AdvancedFilter tempAdvancedFilter in _advancedFilters.ActualFilters)
                {
                    bool enabled = tempAdvancedFilter.IsEnabled;
                    ListViewItem temp = _listViewFilterNames.Items.Add(tempAdvancedFilter.FilterName);
                    temp.SubItems.Add(tempAdvancedFilter.GroupName);
                    temp.SubItems.Add(tempAdvancedFilter.ElementType);
                    temp.Checked = enabled;

                    if (arrangeType != FilterArrangeType.InOrder && null != groups)
                    {
                        bool found = false;

                        string newHeader = (arrangeType == FilterArrangeType.ByGroup ?
                            tempAdvancedFilter.GroupName : tempAdvancedFilter.ElementType);
                        
                        foreach (ListViewGroup group in groups)
                        {
                            if (group.Header == newHeader)
                            {
                                temp.Group = group;
                                found = true;
                                break;
                            }
                        }

                        if (!found)
                        {
                            ListViewGroup group =  new ListViewGroup(newHeader, HorizontalAlignment.Left);
                            groups.Add(group);
                            _listViewFilterNames.Groups.Add(group);
                            temp.Group = group;
                        }
                    }
                }    
                _listViewFilterNames.Select();
                if (selectedIndex > -1)
                    _listViewFilterNames.Items[selectedIndex].Selected = true;
            }
        }

        /// <summary>
        /// Fills the text boxes showing the advanced filters queries with the queries of the filter we're
        /// right now at, also checks to see if code sense is needed for elements in these text boxes
        /// </summary>
        /// <param name="selectedIndex">The index of the item that is currently selected in a list view</param>
        internal void DisplayFilterQueries(int selectedIndex)
        {
            if (_advancedFilters.ActualFilters[selectedIndex].FilteringQuery != null)
                _textBoxFilteringQuery.Text = _advancedFilters.ActualFilters[selectedIndex].FilteringQuery.Replace("&", "&\r\n");
            else
                _textBoxFilteringQuery.Text = "";
            if (_advancedFilters.ActualFilters[selectedIndex].OutputQuery != null)
                _textBoxOutputQuery.Text = _advancedFilters.ActualFilters[selectedIndex].OutputQuery.Replace("&", "&\r\n");
            else
                _textBoxOutputQuery.Text = "";
            UpdateFilteringQueryCodeSense(_textBoxFilteringQuery.Text);
            UpdateOutputQueryCodeSense(_textBoxOutputQuery.Text);
        }

        #endregion

        #region Advanced Filters transactions

        #region Sync with buttons

        /// <summary>
        /// Inserts a new filter at the end of the collection
        /// </summary>
        internal void AddNewFilter()
        {
            if ((_advancedFilters != null) && (_advancedFilters.ActualFilters != null))
            {
                foreach (AdvancedFilter tempAdvancedFilter in _advancedFilters.ActualFilters)
                {
                    if (tempAdvancedFilter.FilterName == "NewFilter")
                    {
                        MessageBox.Show("Filter with name \"" +
                            tempAdvancedFilter.FilterName + "\"already exists.\r\n" +
                            "Rename it before adding a new filter", "Creating new Advanced Filter",
                             MessageBoxButtons.OK, MessageBoxIcon.Error,
                             MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        return;
                    }
                }
            }
            else
                _advancedFilters = new AdvancedFilterCollection(1);
            AdvancedFilter newAdvancedFilter = new AdvancedFilter(
                "NewFilter", 
                null, 
                null, 
                AdvancedFilterTypes.Unary);
            newAdvancedFilter.GroupName = "Unknown";
            newAdvancedFilter.ElementType = "Unknown";
            _advancedFilters.Add(newAdvancedFilter);
            UpdateAdvancedFilters(_advancedFilters.Count - 1);
        }

        /// <summary>
        /// Delete selected filter. It tries to select the previous one.
        /// </summary>
        /// <param name="selectedIndex">Index of the selected filter</param>
        internal void DeleteFilter(int selectedIndex)
        {
            //first, we delete the filter from the actual filters
            _advancedFilters.RemoveAt(selectedIndex);
            UpdateAdvancedFilters(selectedIndex - 1);            
        }


        /// <summary>
        /// Advanced filters are applied in order. This method moves the filter
        /// we're at right now a slot up.
        /// </summary>
        /// <param name="selectedIndex">The index of the filter that should be moved up</param>
        internal void MoveSelectedFilterUp(int selectedIndex)
        {
            if ((_advancedFilters == null) || (selectedIndex < 1))
                return;
            AdvancedFilter previousFilter = _advancedFilters.ActualFilters[selectedIndex - 1];
            _advancedFilters.RemoveAt(selectedIndex - 1);
            _advancedFilters.Insert(selectedIndex, previousFilter);
            UpdateAdvancedFilters(selectedIndex - 1);                        
        }

        /// <summary>
        /// Advanced filters are applied in order. This method moves the filter
        /// we're at right now a slot down.
        /// </summary>
        /// <param name="selectedIndex">The index of the filter that should be moved down</param>
        internal void MoveSelectedFilterDown(int selectedIndex)
        {
            if ((_advancedFilters == null) || (selectedIndex >= _advancedFilters.ActualFilters.Count-1))
                return;
            AdvancedFilter selectedFilter = _advancedFilters.ActualFilters[selectedIndex];
            _advancedFilters.RemoveAt(selectedIndex);
            _advancedFilters.Insert(selectedIndex + 1, selectedFilter);
            UpdateAdvancedFilters(selectedIndex + 1);
        }

        /// <summary>
        /// Enable or disable the usage of the advanced filter
        /// </summary>
        /// <param name="enabled">Wether the filter is enabled or not</param>
        /// <param name="index">The index of the filter to be enabled or disabled</param>
        internal void EnableFilter(int index, bool enabled)
        {
            if (index < _advancedFilters.ActualFilters.Count)
                _advancedFilters.ActualFilters[index].IsEnabled = enabled;
        }

        /// <summary>
        /// Change the name of the selected filter. If the new name is null, do nothing.
        /// </summary>
        /// <param name="selectedIndex">The index of the filter to rename</param>
        /// <param name="newName">The new name</param>
        internal void UpdateFilterName(int selectedIndex, string newName)
        {
            if (newName != null)
            {
                _advancedFilters.ActualFilters[selectedIndex].FilterName = newName;
                UpdateAdvancedFilters(selectedIndex);
            }            
        }
        #endregion

        #region Menu selection handlers
        /// <summary>
        /// Opens a panel for selecting a raf file. Once a valid file is
        /// selected, it reads the advanced filters from it.
        /// </summary>
        internal void OpenAdvancedFiltersFile()
        {
            AdvancedFilterCollection previousFilters = _advancedFilters;
            try
            {
                OpenFileDialog filePanel = new OpenFileDialog();
                filePanel.Filter = "AdvancedFilters Files (*.raf)|*.raf";

                if (filePanel.ShowDialog() != DialogResult.OK)
                    return;
                _advancedFilters = AdvancedFilterCollection.ReadFromFile(filePanel.FileName);
            }
            catch(System.IO.FileNotFoundException)
            {
                _advancedFilters = previousFilters;
                MessageBox.Show("Can not load advanced filters - reading from file \"AdvancedFilters.raf\" failed",
                      "Load Advanced Filters error",
                      MessageBoxButtons.OK, MessageBoxIcon.Warning,
                      MessageBoxDefaultButton.Button1,
                      MessageBoxOptions.DefaultDesktopOnly);
            }
            if (_advancedFilters != null)
            {
                try
                {
                    _advancedFilters.VerifyAdvancedFilterCollectionValid();
            }
                catch(InvalidAdvancedFilterException ex)
            {
                    MessageBox.Show(ex.Message,
                        "Invalid Advanced Filter",
                        MessageBoxButtons.OK, MessageBoxIcon.Error,
                        MessageBoxDefaultButton.Button1,
                        MessageBoxOptions.DefaultDesktopOnly);                    
                    _advancedFilters = previousFilters;
                    return;
            }
            }
            UpdateAdvancedFilters(0);
                }

        /// <summary>
        /// Reads the advanced filters from the given file and verifies them.
        /// </summary>
        internal void OpenAdvancedFiltersFile(string fileName)
        {
            try
            {
                _advancedFilters = AdvancedFilterCollection.ReadFromFile(fileName);
            }
            catch(System.IO.FileNotFoundException)
            {
                _advancedFilters = null;
                MessageBox.Show("Can not load advanced filters - file \"AdvancedFilters.raf\" not found",
                      "Load Advanced Filters error",
                      MessageBoxButtons.OK, MessageBoxIcon.Warning,
                      MessageBoxDefaultButton.Button1,
                      MessageBoxOptions.DefaultDesktopOnly);
                return;
            }
            try
            {
                _advancedFilters.VerifyAdvancedFilterCollectionValid();
            }
            catch(InvalidAdvancedFilterException ex)
            {
                MessageBox.Show(ex.Message,
                    "Invalid Advanced Filter",
                    MessageBoxButtons.OK, MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1,
                    MessageBoxOptions.DefaultDesktopOnly);
                _advancedFilters = null;
                return;
            }
            UpdateAdvancedFilters(0);
        }

        /// <summary>
        /// Opens an panel for selecting a file where to write advanced filters.
        /// If no file is selected, nothing is written.
        /// </summary>
        internal void SaveAdvancedFiltersFileAs()
        {
            if ((_advancedFilters == null) || (_advancedFilters.ActualFilters.Count == 0))
            {
                MessageBox.Show("The collection of advanced filters is empty",
                    "UIRecorder - Can't save Advanced filters to file",
                    MessageBoxButtons.OK, MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1,
                    MessageBoxOptions.DefaultDesktopOnly);
                return;
            }
            //also, verify that the advanced filters can be saved.
            //This is done by evaluating all the filtering queries and output queries in the advanced filters collection
            //if this process produce any errors, then we don't attempt to save.
            try
            {
                _advancedFilters.VerifyAdvancedFilterCollectionValid();
            }
            catch (InvalidAdvancedFilterException ex)
            {
                MessageBox.Show(ex.Message,
                    "Invalid Advanced Filter",
                    MessageBoxButtons.OK, MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1,
                    MessageBoxOptions.DefaultDesktopOnly);
                return;
            }            
            try
            {
                SaveFileDialog filePanel = new SaveFileDialog();
                filePanel.DefaultExt = "raf";
                filePanel.Filter = "AdvancedFilters Files (*.raf)|*.raf";

                if (filePanel.ShowDialog() != DialogResult.OK)
                    return;
                _advancedFilters.WriteToFile(filePanel.FileName);
            }
            catch(System.Runtime.Serialization.SerializationException)
            {
                MessageBox.Show("Can not save advanced filters - writing to file failed",
                      "Save Advanced Filters error",
                      MessageBoxButtons.OK, MessageBoxIcon.Error,
                      MessageBoxDefaultButton.Button1,
                      MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        #endregion

        #endregion

        #endregion
    }
}
