/*
 * Provides a Windows Forms dialog for editing a list of advanced filters. Each filter has a
 * filtering query and an output query. The form only builds the controls and forwards every user
 * action to a UIAdvancedFiltersSupport object, which the constructor creates with the filter list
 * view, both code-sense list boxes and both query text boxes. Selecting a row loads that filter's
 * queries. Typing in a query box refreshes its code-sense list and writes the text back into the
 * current filter. Close returns OK only after the whole filter collection passes validation.
 * InitializeDialog is meant to be called after construction to fill the list and the code-sense
 * boxes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using MS.RecordPlaybackFramework.RpfNativeCollector;
using MS.RecordPlaybackFramework.Extensions;

namespace MS.RecordPlaybackFramework.RpfNativeAggregator
{
    /// <summary>
    /// Dialog used for editing, arranging, loading and saving advanced filters
    /// </summary>
    [Serializable]
    internal class UIAdvancedFilters : HiddenForm
    {
        /// <summary>
        /// Gets the advanced filter to be used
        /// </summary>
        internal UIAdvancedFiltersSupport UIAdvancedFiltersSupport
        {
            get
            {
                // Set once in the constructor; callers read the edited filter collection through
                // this object once the dialog has closed.
                return _uiAdvancedFiltersSupport;
            }
        }
        #region private members

        /// <summary>
        /// Support object that performs all the backend work. Event handlers are just redirected to this object to get the work done.
        /// </summary>
        private UIAdvancedFiltersSupport _uiAdvancedFiltersSupport;

        /// <summary>
        /// Every control field is excluded from serialization, so serializing this Serializable
        /// form stores only _uiAdvancedFiltersSupport among the fields declared here.
        /// </summary>
        [NonSerialized]
        private System.Windows.Forms.Label labelFilterName;
        [NonSerialized]
        private System.Windows.Forms.ListView listViewFilterNames;
        [NonSerialized]
        private System.Windows.Forms.Label labelCurrentFilterName;
        [NonSerialized]
        private System.Windows.Forms.GroupBox groupBoxFilteringQuery;
        [NonSerialized]
        private System.Windows.Forms.ListBox listBoxFilteringQueryCodeSense;
        [NonSerialized]
        private System.Windows.Forms.TextBox textBoxFilteringQuery;
        [NonSerialized]
        private System.Windows.Forms.GroupBox groupBoxOutputQuery;
        [NonSerialized]
        private System.Windows.Forms.ListBox listBoxOutputQueryCodeSense;
        [NonSerialized]
        private System.Windows.Forms.TextBox textBoxOutputQuery;
        [NonSerialized]
        private System.Windows.Forms.Button buttonFilterDown;
        [NonSerialized]
        private System.Windows.Forms.Button buttonFilterUp;
        [NonSerialized]
        private System.Windows.Forms.Button buttonAdvancedFiltersSave;
        [NonSerialized]
        private System.Windows.Forms.Button buttonAdvancedFiltersLoad;
        [NonSerialized]
        private System.Windows.Forms.Button buttonAdvancedFiltersSaveAs;
        [NonSerialized]
        private System.Windows.Forms.Button buttonClose;
        [NonSerialized]
        private System.Windows.Forms.Button buttonCancel;
        [NonSerialized]
        private System.Windows.Forms.ColumnHeader columnHeaderName;
        [NonSerialized]
        private System.Windows.Forms.ColumnHeader columnHeaderGroup;
        [NonSerialized]
        private System.Windows.Forms.ContextMenu contextMenuFilterNames;
        [NonSerialized]
        private System.Windows.Forms.MenuItem menuItemArrange;
        [NonSerialized]
        private System.Windows.Forms.MenuItem menuItemArrangeInOrder;
        [NonSerialized]
        private System.Windows.Forms.MenuItem menuItemArrangeByGroups;
        [NonSerialized]
        private System.Windows.Forms.MenuItem menuItemDeleteFilter;
        [NonSerialized]
        private System.Windows.Forms.MenuItem menuItemNewFilter;
        [NonSerialized]
        private System.Windows.Forms.ColumnHeader columnHeaderElementType;
        [NonSerialized]
        private System.Windows.Forms.MenuItem menuItemArrangeByType;
        [NonSerialized]
        private System.Windows.Forms.SplitContainer splitContainerAdvancedFilters;
        [NonSerialized]
        private System.Windows.Forms.SplitContainer splitContainerFilterQueries;
        [NonSerialized]
        private System.Windows.Forms.SplitContainer splitContainerFilteringQuery;
        [NonSerialized]
        private System.Windows.Forms.SplitContainer splitContainerOutputQuery;
        [NonSerialized]
        private System.Windows.Forms.GroupBox groupBoxFilteringQueryCodeSense;
        [NonSerialized]
        private System.Windows.Forms.GroupBox groupBoxOutputQueryCodeSense;

        #endregion

        #region constructor
        /// <summary>
        /// Creates the dialog and its support object
        /// </summary>
        internal UIAdvancedFilters()
        {
            // This must run before the next line, because the support object receives control
            // instances that only exist once InitializeComponent has created them; swapping the
            // two lines would hand it null references.
            InitializeComponent();
            _uiAdvancedFiltersSupport = new UIAdvancedFiltersSupport(this.listBoxFilteringQueryCodeSense, this.listBoxOutputQueryCodeSense, this.listViewFilterNames, this.textBoxFilteringQuery, this.textBoxOutputQuery);
        }
        #endregion

        // Dispose is overriden to dispose the components objects
        #region Dispose
        /// <summary>
        /// Clean up any resources being used
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The components container is disposed only on an explicit Dispose, not from a
            // finalizer, where managed objects may already be gone.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

            }
            // The base Form disposes its child controls, so they need no separate handling here.
            base.Dispose(disposing);
        }
        #endregion
        [NonSerialized]
        private System.ComponentModel.IContainer components = null;
        // Sets up the visual components
        #region InitializeComponent
        /// <summary>
        /// InitializeCompoent
        /// </summary>
        private void InitializeComponent()
        {

            this.labelFilterName = new System.Windows.Forms.Label();
            this.listViewFilterNames = new System.Windows.Forms.ListView();
            this.columnHeaderName = new System.Windows.Forms.ColumnHeader("");
            this.columnHeaderGroup = new System.Windows.Forms.ColumnHeader("");
            this.columnHeaderElementType = new System.Windows.Forms.ColumnHeader("");
            this.contextMenuFilterNames = new System.Windows.Forms.ContextMenu();
            this.menuItemArrange = new System.Windows.Forms.MenuItem();
            this.menuItemArrangeInOrder = new System.Windows.Forms.MenuItem();
            this.menuItemArrangeByGroups = new System.Windows.Forms.MenuItem();
            this.menuItemArrangeByType = new System.Windows.Forms.MenuItem();
            this.menuItemDeleteFilter = new System.Windows.Forms.MenuItem();
            this.menuItemNewFilter = new System.Windows.Forms.MenuItem();
            this.labelCurrentFilterName = new System.Windows.Forms.Label();
            this.groupBoxFilteringQuery = new System.Windows.Forms.GroupBox();
            this.textBoxFilteringQuery = new System.Windows.Forms.TextBox();
            this.listBoxFilteringQueryCodeSense = new System.Windows.Forms.ListBox();
            this.groupBoxOutputQuery = new System.Windows.Forms.GroupBox();
            this.textBoxOutputQuery = new System.Windows.Forms.TextBox();
            this.listBoxOutputQueryCodeSense = new System.Windows.Forms.ListBox();
            this.buttonFilterDown = new System.Windows.Forms.Button();
            this.buttonFilterUp = new System.Windows.Forms.Button();
            this.buttonAdvancedFiltersSave = new System.Windows.Forms.Button();
            this.buttonAdvancedFiltersLoad = new System.Windows.Forms.Button();
            this.buttonAdvancedFiltersSaveAs = new System.Windows.Forms.Button();
            this.buttonClose = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.splitContainerAdvancedFilters = new System.Windows.Forms.SplitContainer();
            this.splitContainerFilterQueries = new System.Windows.Forms.SplitContainer();
            this.splitContainerFilteringQuery = new System.Windows.Forms.SplitContainer();
            this.groupBoxFilteringQueryCodeSense = new System.Windows.Forms.GroupBox();
            this.splitContainerOutputQuery = new System.Windows.Forms.SplitContainer();
            this.groupBoxOutputQueryCodeSense = new System.Windows.Forms.GroupBox();
            this.groupBoxFilteringQuery.SuspendLayout();
            this.groupBoxOutputQuery.SuspendLayout();
            this.splitContainerAdvancedFilters.Panel1.SuspendLayout();
            this.splitContainerAdvancedFilters.Panel2.SuspendLayout();
            this.splitContainerAdvancedFilters.SuspendLayout();
            this.splitContainerFilterQueries.Panel1.SuspendLayout();
            this.splitContainerFilterQueries.Panel2.SuspendLayout();
            this.splitContainerFilterQueries.SuspendLayout();
            this.splitContainerFilteringQuery.Panel1.SuspendLayout();
            this.splitContainerFilteringQuery.Panel2.SuspendLayout();
            this.splitContainerFilteringQuery.SuspendLayout();
            this.groupBoxFilteringQueryCodeSense.SuspendLayout();
            this.splitContainerOutputQuery.Panel1.SuspendLayout();
            this.splitContainerOutputQuery.Panel2.SuspendLayout();
            this.splitContainerOutputQuery.SuspendLayout();
            this.groupBoxOutputQueryCodeSense.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelFilterName
            // 
            this.labelFilterName.Location = new System.Drawing.Point(17, 10);
            this.labelFilterName.Name = "labelFilterName";
            this.labelFilterName.Size = new System.Drawing.Size(65, 13);
            this.labelFilterName.TabIndex = 21;
            this.labelFilterName.Text = "Filter Name";
            // 
            // listViewFilterNames
            // 
            this.listViewFilterNames.CheckBoxes = true;
            this.listViewFilterNames.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderName,
            this.columnHeaderGroup,
            this.columnHeaderElementType});
            this.listViewFilterNames.ContextMenu = this.contextMenuFilterNames;
            this.listViewFilterNames.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewFilterNames.FullRowSelect = true;
            this.listViewFilterNames.GridLines = true;
            this.listViewFilterNames.LabelEdit = true;
            this.listViewFilterNames.Location = new System.Drawing.Point(0, 0);
            this.listViewFilterNames.MultiSelect = false;
            this.listViewFilterNames.Name = "listViewFilterNames";
            this.listViewFilterNames.Size = new System.Drawing.Size(265, 340);
            this.listViewFilterNames.TabIndex = 20;
            this.listViewFilterNames.View = System.Windows.Forms.View.Details;
            this.listViewFilterNames.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.listViewFilterNames_ItemChecked);
            this.listViewFilterNames.SelectedIndexChanged += new System.EventHandler(this.listViewFilterNames_SelectedIndexChanged);
            this.listViewFilterNames.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.listViewFilterNames_LabelEdited);
            // 
            // columnHeaderName
            // 
            this.columnHeaderName.Text = "Name";
            this.columnHeaderName.Width = 122;
            // 
            // columnHeaderGroup
            // 
            this.columnHeaderGroup.Text = "Group";
            this.columnHeaderGroup.Width = 71;
            // 
            // columnHeaderElementType
            // 
            this.columnHeaderElementType.Text = "Type";
            // 
            // contextMenuFilterNames
            // 
            this.contextMenuFilterNames.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemArrange,
            this.menuItemDeleteFilter,
            this.menuItemNewFilter});
            this.contextMenuFilterNames.Name = "contextMenuFilterNames";
            // 
            // menuItemArrange
            // 
            this.menuItemArrange.Index = 0;
            this.menuItemArrange.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemArrangeInOrder,
            this.menuItemArrangeByGroups,
            this.menuItemArrangeByType});
            this.menuItemArrange.Name = "menuItemArrange";
            this.menuItemArrange.Text = "Arrange Filters";
            // 
            // menuItemArrangeInOrder
            // 
            this.menuItemArrangeInOrder.Index = 0;
            this.menuItemArrangeInOrder.Name = "menuItemArrangeInOrder";
            this.menuItemArrangeInOrder.Text = "In Order";
            this.menuItemArrangeInOrder.Click += new System.EventHandler(this.menuItemArrangeInOrder_Click);
            // 
            // menuItemArrangeByGroups
            // 
            this.menuItemArrangeByGroups.Index = 1;
            this.menuItemArrangeByGroups.Name = "menuItemArrangeByGroups";
            this.menuItemArrangeByGroups.Text = "By Filter Group";
            this.menuItemArrangeByGroups.Click += new System.EventHandler(this.menuItemArrangeByGroup_Click);
            // 
            // menuItemArrangeByType
            // 
            this.menuItemArrangeByType.Index = 2;
            this.menuItemArrangeByType.Name = "menuItemArrangeByType";
            this.menuItemArrangeByType.Text = "By Element Type";
            this.menuItemArrangeByType.Click += new System.EventHandler(this.menuItemArrangeByType_Click);
            // 
            // menuItemDeleteFilter
            // 
            this.menuItemDeleteFilter.Index = 1;
            this.menuItemDeleteFilter.Name = "menuItemDeleteFilter";
            this.menuItemDeleteFilter.Text = "Delete";
            this.menuItemDeleteFilter.Click += new System.EventHandler(this.menuItemDelete_Click);
            // 
            // menuItemNewFilter
            // 
            this.menuItemNewFilter.Index = 2;
            this.menuItemNewFilter.Name = "menuItemNewFilter";
            this.menuItemNewFilter.Text = "New";
            this.menuItemNewFilter.Click += new System.EventHandler(this.menuItemNewFilter_Click);
            // 
            // labelCurrentFilterName
            // 
            this.labelCurrentFilterName.ForeColor = System.Drawing.Color.Blue;
            this.labelCurrentFilterName.Location = new System.Drawing.Point(89, 9);
            this.labelCurrentFilterName.Name = "labelCurrentFilterName";
            this.labelCurrentFilterName.Size = new System.Drawing.Size(323, 13);
            this.labelCurrentFilterName.TabIndex = 22;
            // 
            // groupBoxFilteringQuery
            // 
            this.groupBoxFilteringQuery.Controls.Add(this.textBoxFilteringQuery);
            this.groupBoxFilteringQuery.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBoxFilteringQuery.Location = new System.Drawing.Point(0, 0);
            this.groupBoxFilteringQuery.Margin = new System.Windows.Forms.Padding(3, 3, 3, 1);
            this.groupBoxFilteringQuery.Name = "groupBoxFilteringQuery";
            this.groupBoxFilteringQuery.Size = new System.Drawing.Size(258, 168);
            this.groupBoxFilteringQuery.TabIndex = 23;
            this.groupBoxFilteringQuery.TabStop = false;
            this.groupBoxFilteringQuery.Text = "Filtering Query";
            // 
            // textBoxFilteringQuery
            // 
            this.textBoxFilteringQuery.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxFilteringQuery.Location = new System.Drawing.Point(3, 16);
            this.textBoxFilteringQuery.Multiline = true;
            this.textBoxFilteringQuery.Name = "textBoxFilteringQuery";
            this.textBoxFilteringQuery.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBoxFilteringQuery.Size = new System.Drawing.Size(252, 149);
            this.textBoxFilteringQuery.TabIndex = 1;
            this.textBoxFilteringQuery.WordWrap = false;
            this.textBoxFilteringQuery.TextChanged += new System.EventHandler(this.textBoxFilteringQuery_TextChanged);
            // 
            // listBoxFilteringQueryCodeSense
            // 
            this.listBoxFilteringQueryCodeSense.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listBoxFilteringQueryCodeSense.FormattingEnabled = true;
            this.listBoxFilteringQueryCodeSense.Location = new System.Drawing.Point(3, 16);
            this.listBoxFilteringQueryCodeSense.Name = "listBoxFilteringQueryCodeSense";
            this.listBoxFilteringQueryCodeSense.Size = new System.Drawing.Size(172, 147);
            this.listBoxFilteringQueryCodeSense.TabIndex = 0;
            this.listBoxFilteringQueryCodeSense.SelectedIndexChanged += new System.EventHandler(this.listBoxFilteringQueryCodeSense_SelectedIndexChanged);
            // 
            // groupBoxOutputQuery
            // 
            this.groupBoxOutputQuery.Controls.Add(this.textBoxOutputQuery);
            this.groupBoxOutputQuery.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBoxOutputQuery.Location = new System.Drawing.Point(0, 0);
            this.groupBoxOutputQuery.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.groupBoxOutputQuery.Name = "groupBoxOutputQuery";
            this.groupBoxOutputQuery.Size = new System.Drawing.Size(258, 168);
            this.groupBoxOutputQuery.TabIndex = 24;
            this.groupBoxOutputQuery.TabStop = false;
            this.groupBoxOutputQuery.Text = "Output Query";
            // 
            // textBoxOutputQuery
            // 
            this.textBoxOutputQuery.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxOutputQuery.Location = new System.Drawing.Point(3, 16);
            this.textBoxOutputQuery.Multiline = true;
            this.textBoxOutputQuery.Name = "textBoxOutputQuery";
            this.textBoxOutputQuery.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBoxOutputQuery.Size = new System.Drawing.Size(252, 149);
            this.textBoxOutputQuery.TabIndex = 1;
            this.textBoxOutputQuery.WordWrap = false;
            this.textBoxOutputQuery.TextChanged += new System.EventHandler(this.textBoxOutputQuery_TextChanged);
            // 
            // listBoxOutputQueryCodeSense
            // 
            this.listBoxOutputQueryCodeSense.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listBoxOutputQueryCodeSense.FormattingEnabled = true;
            this.listBoxOutputQueryCodeSense.Location = new System.Drawing.Point(3, 16);
            this.listBoxOutputQueryCodeSense.Name = "listBoxOutputQueryCodeSense";
            this.listBoxOutputQueryCodeSense.Size = new System.Drawing.Size(172, 147);
            this.listBoxOutputQueryCodeSense.TabIndex = 0;
            this.listBoxOutputQueryCodeSense.SelectedIndexChanged += new System.EventHandler(this.listBoxOutputQueryCodeSense_SelectedIndexChanged);
            // 
            // buttonFilterDown
            // 
            this.buttonFilterDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonFilterDown.Location = new System.Drawing.Point(143, 388);
            this.buttonFilterDown.Name = "buttonFilterDown";
            this.buttonFilterDown.Size = new System.Drawing.Size(22, 24);
            this.buttonFilterDown.TabIndex = 28;
            this.buttonFilterDown.Text = "-";
            this.buttonFilterDown.Click += new System.EventHandler(this.buttonFilterDown_Click);
            // 
            // buttonFilterUp
            // 
            this.buttonFilterUp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonFilterUp.Location = new System.Drawing.Point(114, 388);
            this.buttonFilterUp.Name = "buttonFilterUp";
            this.buttonFilterUp.Size = new System.Drawing.Size(22, 24);
            this.buttonFilterUp.TabIndex = 27;
            this.buttonFilterUp.Text = "+";
            this.buttonFilterUp.Click += new System.EventHandler(this.buttonFilterUp_Click);
            // 
            // buttonAdvancedFiltersSave
            // 
            this.buttonAdvancedFiltersSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonAdvancedFiltersSave.Enabled = false;
            this.buttonAdvancedFiltersSave.Location = new System.Drawing.Point(405, 390);
            this.buttonAdvancedFiltersSave.Name = "buttonAdvancedFiltersSave";
            this.buttonAdvancedFiltersSave.TabIndex = 30;
            this.buttonAdvancedFiltersSave.Text = "Save";
            // 
            // buttonAdvancedFiltersLoad
            // 
            this.buttonAdvancedFiltersLoad.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonAdvancedFiltersLoad.Location = new System.Drawing.Point(322, 390);
            this.buttonAdvancedFiltersLoad.Name = "buttonAdvancedFiltersLoad";
            this.buttonAdvancedFiltersLoad.TabIndex = 29;
            this.buttonAdvancedFiltersLoad.Text = "Load";
            this.buttonAdvancedFiltersLoad.Click += new System.EventHandler(this.buttonAdvancedFiltersLoad_Click);
            // 
            // buttonAdvancedFiltersSaveAs
            // 
            this.buttonAdvancedFiltersSaveAs.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonAdvancedFiltersSaveAs.Location = new System.Drawing.Point(487, 390);
            this.buttonAdvancedFiltersSaveAs.Name = "buttonAdvancedFiltersSaveAs";
            this.buttonAdvancedFiltersSaveAs.TabIndex = 31;
            this.buttonAdvancedFiltersSaveAs.Text = "Save As";
            this.buttonAdvancedFiltersSaveAs.Click += new System.EventHandler(this.buttonAdvancedFiltersSaveAs_Click);
            // 
            // buttonClose
            // 
            this.buttonClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonClose.Location = new System.Drawing.Point(569, 390);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.TabIndex = 32;
            this.buttonClose.Text = "Close";
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.Location = new System.Drawing.Point(651, 389);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.TabIndex = 33;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // splitContainerAdvancedFilters
            // 
            this.splitContainerAdvancedFilters.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainerAdvancedFilters.Location = new System.Drawing.Point(17, 30);
            this.splitContainerAdvancedFilters.Name = "splitContainerAdvancedFilters";
            // 
            // splitContainerAdvancedFilters.Panel1
            // 
            this.splitContainerAdvancedFilters.Panel1.Controls.Add(this.listViewFilterNames);
            // 
            // splitContainerAdvancedFilters.Panel2
            // 
            this.splitContainerAdvancedFilters.Panel2.Controls.Add(this.splitContainerFilterQueries);
            this.splitContainerAdvancedFilters.Size = new System.Drawing.Size(709, 340);
            this.splitContainerAdvancedFilters.SplitterDistance = 265;
            this.splitContainerAdvancedFilters.TabIndex = 34;
            this.splitContainerAdvancedFilters.Text = "splitContainerAdvancedFilters";
            // 
            // splitContainerFilterQueries
            // 
            this.splitContainerFilterQueries.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerFilterQueries.Location = new System.Drawing.Point(0, 0);
            this.splitContainerFilterQueries.Name = "splitContainerFilterQueries";
            this.splitContainerFilterQueries.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainerFilterQueries.Panel1
            // 
            this.splitContainerFilterQueries.Panel1.Controls.Add(this.splitContainerFilteringQuery);
            // 
            // splitContainerFilterQueries.Panel2
            // 
            this.splitContainerFilterQueries.Panel2.Controls.Add(this.splitContainerOutputQuery);
            this.splitContainerFilterQueries.Size = new System.Drawing.Size(440, 340);
            this.splitContainerFilterQueries.SplitterDistance = 168;
            this.splitContainerFilterQueries.TabIndex = 0;
            this.splitContainerFilterQueries.Text = "splitContainerFilterQueries";
            // 
            // splitContainerFilteringQuery
            // 
            this.splitContainerFilteringQuery.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerFilteringQuery.Location = new System.Drawing.Point(0, 0);
            this.splitContainerFilteringQuery.Name = "splitContainerFilteringQuery";
            // 
            // splitContainerFilteringQuery.Panel1
            // 
            this.splitContainerFilteringQuery.Panel1.Controls.Add(this.groupBoxFilteringQuery);
            // 
            // splitContainerFilteringQuery.Panel2
            // 
            this.splitContainerFilteringQuery.Panel2.Controls.Add(this.groupBoxFilteringQueryCodeSense);
            this.splitContainerFilteringQuery.Size = new System.Drawing.Size(440, 168);
            this.splitContainerFilteringQuery.SplitterDistance = 258;
            this.splitContainerFilteringQuery.TabIndex = 0;
            this.splitContainerFilteringQuery.Text = "splitContainerFilteringQuery";
            // 
            // groupBoxFilteringQueryCodeSense
            // 
            this.groupBoxFilteringQueryCodeSense.Controls.Add(this.listBoxFilteringQueryCodeSense);
            this.groupBoxFilteringQueryCodeSense.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBoxFilteringQueryCodeSense.Location = new System.Drawing.Point(0, 0);
            this.groupBoxFilteringQueryCodeSense.Name = "groupBoxFilteringQueryCodeSense";
            this.groupBoxFilteringQueryCodeSense.Size = new System.Drawing.Size(178, 168);
            this.groupBoxFilteringQueryCodeSense.TabIndex = 0;
            this.groupBoxFilteringQueryCodeSense.TabStop = false;
            this.groupBoxFilteringQueryCodeSense.Text = "FilteringQuery Code Sense";
            // 
            // splitContainerOutputQuery
            // 
            this.splitContainerOutputQuery.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerOutputQuery.Location = new System.Drawing.Point(0, 0);
            this.splitContainerOutputQuery.Name = "splitContainerOutputQuery";
            // 
            // splitContainerOutputQuery.Panel1
            // 
            this.splitContainerOutputQuery.Panel1.Controls.Add(this.groupBoxOutputQuery);
            // 
            // splitContainerOutputQuery.Panel2
            // 
            this.splitContainerOutputQuery.Panel2.Controls.Add(this.groupBoxOutputQueryCodeSense);
            this.splitContainerOutputQuery.Size = new System.Drawing.Size(440, 168);
            this.splitContainerOutputQuery.SplitterDistance = 258;
            this.splitContainerOutputQuery.TabIndex = 0;
            this.splitContainerOutputQuery.Text = "splitContainerOutputQuery";
            // 
            // groupBoxOutputQueryCodeSense
            // 
            this.groupBoxOutputQueryCodeSense.Controls.Add(this.listBoxOutputQueryCodeSense);
            this.groupBoxOutputQueryCodeSense.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBoxOutputQueryCodeSense.Location = new System.Drawing.Point(0, 0);
            this.groupBoxOutputQueryCodeSense.Name = "groupBoxOutputQueryCodeSense";
            this.groupBoxOutputQueryCodeSense.Size = new System.Drawing.Size(178, 168);
            this.groupBoxOutputQueryCodeSense.TabIndex = 1;
            this.groupBoxOutputQueryCodeSense.TabStop = false;
            this.groupBoxOutputQueryCodeSense.Text = "OutputQuery Code Sense";
            // 
            // UIAdvancedFilters
            // 
            this.ClientSize = new System.Drawing.Size(742, 417);
            this.Controls.Add(this.splitContainerAdvancedFilters);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonAdvancedFiltersSave);
            this.Controls.Add(this.buttonAdvancedFiltersLoad);
            this.Controls.Add(this.buttonAdvancedFiltersSaveAs);
            this.Controls.Add(this.buttonFilterDown);
            this.Controls.Add(this.buttonFilterUp);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.labelFilterName);
            this.Controls.Add(this.labelCurrentFilterName);
            this.MinimumSize = new System.Drawing.Size(750, 444);
            this.Name = "UIAdvancedFilters";
            this.Text = "Advanced Filters";
            this.groupBoxFilteringQuery.ResumeLayout(false);
            this.groupBoxFilteringQuery.PerformLayout();
            this.groupBoxOutputQuery.ResumeLayout(false);
            this.groupBoxOutputQuery.PerformLayout();
            this.splitContainerAdvancedFilters.Panel1.ResumeLayout(false);
            this.splitContainerAdvancedFilters.Panel2.ResumeLayout(false);
            this.splitContainerAdvancedFilters.ResumeLayout(false);
            this.splitContainerFilterQueries.Panel1.ResumeLayout(false);
            this.splitContainerFilterQueries.Panel2.ResumeLayout(false);
            this.splitContainerFilterQueries.ResumeLayout(false);
            this.splitContainerFilteringQuery.Panel1.ResumeLayout(false);
            this.splitContainerFilteringQuery.Panel2.ResumeLayout(false);
            this.splitContainerFilteringQuery.ResumeLayout(false);
            this.groupBoxFilteringQueryCodeSense.ResumeLayout(false);
            this.splitContainerOutputQuery.Panel1.ResumeLayout(false);
            this.splitContainerOutputQuery.Panel2.ResumeLayout(false);
            this.splitContainerOutputQuery.ResumeLayout(false);
            this.groupBoxOutputQueryCodeSense.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
        #region dialog initialization
        /// <summary>
        /// Initializes Dialog Fields
        /// </summary>
        internal void InitializeDialog()
        {
            // initialize advanced filter support
            _uiAdvancedFiltersSupport.UpdateAdvancedFilters(0);

            // initialize codesense
            _uiAdvancedFiltersSupport.UpdateFilteringQueryCodeSense(this.textBoxFilteringQuery.Text);
            // Code sense for the output query is seeded from the output box's current text, in the
            // same way the filtering box was seeded on the line above.
            _uiAdvancedFiltersSupport.UpdateOutputQueryCodeSense(this.textBoxOutputQuery.Text);

        }
        #endregion

        // Main event handlers are defined here
        #region main event handlers

        private void listViewFilterNames_SelectedIndexChanged(object sender, EventArgs e)
        {
            // ListView raises SelectedIndexChanged also when the selection is cleared, for example
            // in the middle of switching rows; the guard skips that case and leaves the label
            // showing the previous name.
            if (this.listViewFilterNames.SelectedIndices.Count > 0)
            {
                // MultiSelect is false, so there is at most one selected index.
                int selectedIndex = this.listViewFilterNames.SelectedIndices[0];
                _uiAdvancedFiltersSupport.DisplayFilterQueries(selectedIndex);
                // The same row index addresses ActualFilters directly, so list view rows are
                // assumed to be in the same order as the filters in the collection.
                this.labelCurrentFilterName.Text = _uiAdvancedFiltersSupport.AdvancedFilters.ActualFilters[selectedIndex].FilterName;
            }
        }

        // on change to filtering query text box, automatically update advanced filters and filtering query codesense support
        private void textBoxFilteringQuery_TextChanged(object sender, EventArgs e)
        {
            // Code sense is refreshed before the query is stored. Each keystroke replaces the
            // current filter's whole filtering query with the full box text.
            _uiAdvancedFiltersSupport.UpdateFilteringQueryCodeSense(this.textBoxFilteringQuery.Text);
            _uiAdvancedFiltersSupport.UpdateQueryForCurrentFilter(this.textBoxFilteringQuery.Text, QueryType.Filtering);
        }

        private void listBoxFilteringQueryCodeSense_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Both controls are passed so that the support object can apply the picked suggestion
            // to the text box. Any change it makes to the box text raises TextChanged, which then
            // updates the code sense and the filter.
            _uiAdvancedFiltersSupport.UpdateQueryTextBox(this.textBoxFilteringQuery, this.listBoxFilteringQueryCodeSense);
        }

        // on change to output query text box, automatically update advanced filters and output query codesense support
        private void textBoxOutputQuery_TextChanged(object sender, EventArgs e)
        {
            // Mirrors the filtering handler; QueryType.Output tells the support object which of
            // the filter's two queries to overwrite.
            _uiAdvancedFiltersSupport.UpdateOutputQueryCodeSense(this.textBoxOutputQuery.Text);
            _uiAdvancedFiltersSupport.UpdateQueryForCurrentFilter(this.textBoxOutputQuery.Text, QueryType.Output);
        }

        private void listBoxOutputQueryCodeSense_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Same as the filtering code-sense handler, but targets the output text box.
            _uiAdvancedFiltersSupport.UpdateQueryTextBox(this.textBoxOutputQuery, this.listBoxOutputQueryCodeSense);
        }

#endregion

        #region context menu item click handlers
        private void menuItemNewFilter_Click(object sender, EventArgs e)
        {
            // Adding a filter does not depend on the current selection.
            _uiAdvancedFiltersSupport.AddNewFilter();
        }

        private void menuItemDelete_Click(object sender, EventArgs e)
        {
            // With no row selected, Delete does nothing.
            if (this.listViewFilterNames.SelectedIndices.Count > 0)
            {
                _uiAdvancedFiltersSupport.DeleteFilter(this.listViewFilterNames.SelectedIndices[0]);
            }
        }

        private void menuItemArrangeInOrder_Click(object sender, EventArgs e)
        {
            // Each arrange item re-runs UpdateAdvancedFilters with the same first argument that
            // InitializeDialog uses, adding only the chosen arrangement.
            _uiAdvancedFiltersSupport.UpdateAdvancedFilters(0, FilterArrangeType.InOrder);
        }

        private void menuItemArrangeByGroup_Click(object sender, EventArgs e)
        {
            // Arranges the filters by filter group.
            _uiAdvancedFiltersSupport.UpdateAdvancedFilters(0, FilterArrangeType.ByGroup);
        }

        private void menuItemArrangeByType_Click(object sender, System.EventArgs e)
        {
            // Arranges the filters by element type.
            _uiAdvancedFiltersSupport.UpdateAdvancedFilters(0, FilterArrangeType.ByType);
        }

        #endregion

        /// <summary>
        /// The button labeled "+" moves the selected filter up; nothing happens when no row is
        /// selected.
        /// </summary>
        private void buttonFilterUp_Click(object sender, EventArgs e)
        {
            if (this.listViewFilterNames.SelectedIndices.Count > 0)
            {
                _uiAdvancedFiltersSupport.MoveSelectedFilterUp(this.listViewFilterNames.SelectedIndices[0]);
            }
        }

        /// <summary>
        /// The button labeled "-" moves the selected filter down; nothing happens when no row is
        /// selected.
        /// </summary>
        private void buttonFilterDown_Click(object sender, EventArgs e)
        {
            if (this.listViewFilterNames.SelectedIndices.Count > 0)
            {
                _uiAdvancedFiltersSupport.MoveSelectedFilterDown(this.listViewFilterNames.SelectedIndices[0]);
            }
        }

        private void buttonAdvancedFiltersLoad_Click(object sender, EventArgs e)
        {
            // File selection and loading are handled entirely by the support object.
            _uiAdvancedFiltersSupport.OpenAdvancedFiltersFile();
        }

        private void buttonAdvancedFiltersSaveAs_Click(object sender, EventArgs e)
        {
            // The support object chooses the target file and writes the current collection to it.
            _uiAdvancedFiltersSupport.SaveAdvancedFiltersFileAs();
        }

        // Close the dialog
        private void buttonClose_Click(object sender, EventArgs e)
        {
            // When AdvancedFilters is null, clicking Close does nothing and the dialog stays open.
            if (_uiAdvancedFiltersSupport.AdvancedFilters != null)
            {
                try
                {
                    // Validation throws InvalidAdvancedFilterException for a bad collection, so
                    // the next two lines run only when every filter passes.
                    _uiAdvancedFiltersSupport.AdvancedFilters.VerifyAdvancedFilterCollectionValid();
                    DialogResult = DialogResult.OK;
                    Close();
                }
                catch (InvalidAdvancedFilterException ex)
                {
                    // The dialog stays open after the message, so the user can correct the filter.
                    // Exceptions of any other type are not caught here.
                    MessageBox.Show(ex.Message, "Invalid Advanced Filter", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                }
            }
        }

        // Close the dialog
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Closes without validating and without setting DialogResult to OK, so callers can
            // tell it apart from Close.
            Close();
        }

        private void listViewFilterNames_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            // Passes the row index and its new checked state, so the enabled flag of the matching
            // filter follows the check box.
            _uiAdvancedFiltersSupport.EnableFilter(e.Item.Index, e.Item.Checked);
        }

        private void listViewFilterNames_LabelEdited(object sender, LabelEditEventArgs e)
        {
            if (this.listViewFilterNames.SelectedIndices.Count > 0)
            {
                // Uses the selected row rather than e.Item. e.Label is null when the user cancels
                // the edit, and it is passed on as it is.
                _uiAdvancedFiltersSupport.UpdateFilterName(this.listViewFilterNames.SelectedIndices[0], e.Label);
            }
        }
    }
}
