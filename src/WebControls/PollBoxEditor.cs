using System;
using System.Drawing.Design;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.ComponentModel;
using Telerik.Cms.Web.UI;
using Telerik.Polls.Resources;
using Telerik.Polls;

using Telerik.Web.UI;

namespace Telerik.Polls.WebControls
{
    /// <summary>
    /// The UI type editor for visual selection of the Poll to be displayed by the PollBox control.
    /// </summary>
    public class PollBoxEditor : WebUITypeEditor<Guid>
    {
        /// <summary>
        /// The manager is created lazily. It is not used by the grid, since the ObjectDataSource
        /// makes its own PollManager by type name.
        /// </summary>
        private PollManager manager;
        private PollManager Manager
        {
            get
            {
                if (manager == null)
                {
                    manager = new PollManager();
                }
                return this.manager;
            }
        }

        private ObjectDataSource dataSource;
        private RadGrid radGrid;
        private Guid selectValue;

        #region Private properties

        private bool hasPolls;

        /// <summary>
        /// The sort direction is kept in ViewState as "asc" or "dsc". Any other or missing value
        /// means ascending.
        /// </summary>
        private ListSortDirection SortDirection
        {
            get
            {
                if ((string)this.ViewState["sortDirection"] == "dsc")
                    return ListSortDirection.Descending;
                else
                    return ListSortDirection.Ascending;
            }
            set
            {
                if (value == ListSortDirection.Ascending)
                    this.ViewState["sortDirection"] = "asc";
                else
                    this.ViewState["sortDirection"] = "dsc";
            }
        }        
        #endregion

        #region Overrides
        #region Public overrides

        /// <summary>
        /// Gets a visual indication of the type of interface the UI type editor provides.
        /// </summary>
        /// <returns>The designer-specific enumeration that is returned by the <see cref="M:Telerik.Cms.Web.UI.WebUITypeEditor`1.GetEditStyle"/> method. The <see cref="M:Telerik.Cms.Web.UI.WebUITypeEditor`1.GetEditStyle"/> method always returns <see cref="F:System.Drawing.Design.UITypeEditorEditStyle.Modal"/>.</returns>
        public override UITypeEditorEditStyle GetEditStyle()
        {
            return UITypeEditorEditStyle.Modal;
        }

        /// <summary>
        /// Gets the title of the editor task.
        /// </summary>
        public override string Title
        {
            get
            {
                return Messages.SelectPoll;
            }
        }        
        #endregion

        public Guid GetSelectedItem()
        {
            Guid value = Guid.Empty;
            // hasPolls is set only after the grid is built, so Guid.Empty is returned before child
            // controls exist or when no row is selected.
            if (hasPolls)
            {
                if (this.radGrid.SelectedItems.Count > 0)
                {
                    int selectedIndex = this.radGrid.SelectedItems[0].ItemIndex;
                    // The ID is read from the grid's data keys at the row index. This relies on
                    // DataKeyNames being { "ID" }.
                    value = (Guid)((System.Collections.Hashtable)this.radGrid.MasterTableView.DataKeyValues[selectedIndex])["ID"];

                }
            }
            return value;
        }


        /// <summary>
        /// Override it when implement a new <see cref="T:System.Web.UI.Control"/>, and the it contains other controls(other the properties).
        /// </summary>
        /// <remarks>
        /// Creates the <see cref="P:System.Web.UI.Control.Controls"/> collection.
        ///             <para>
        /// In the overrides of this method, there should be a call to the <see cref="P:System.Web.UI.Control.Controls"/> property, 
        /// because only then will the accessor create the collection, thus ensuring that child controls are recognized. EmptyControlCollection is 
        /// an internal collection used to initialize each control's Controls collection--it is a read-only implementation that is replaced by the real
        /// controls collection when the first child control is added.
        /// </para>
        /// </remarks>
        protected override void CreateChildControls()
        {
            this.Controls.Clear();

            dataSource = new ObjectDataSource();
            dataSource.ID = "pollsDataSource1";
            dataSource.TypeName = "Telerik.Polls.PollManager";
            dataSource.SelectMethod = "GetPolls";
            // This placeholder parameter is replaced in dataSource_Selecting with an empty
            // PollsQueryFilter, so all polls are listed.
            dataSource.SelectParameters.Add("queryFilter", String.Empty);
            dataSource.SortParameterName = "sortExp";
            dataSource.Selecting += new ObjectDataSourceSelectingEventHandler(dataSource_Selecting);
            this.Controls.Add(this.dataSource);

            HtmlGenericControl instructions = new HtmlGenericControl();
            instructions.InnerHtml = Messages.ClickPollToSelect;
            this.Controls.Add(instructions);

            radGrid = new RadGrid();
            radGrid.ID = "pollsRadGrid1";
            this.radGrid.EnableEmbeddedSkins = false;
            this.radGrid.Skin = "Sitefinity";
            this.radGrid.DataSourceID = this.dataSource.ID;
            this.radGrid.MasterTableView.DataKeyNames = new string[] { "ID" };
            // Only the bound fields are fetched, but the "ID" data key is still available for
            // selection.
            this.radGrid.MasterTableView.RetrieveAllDataFields = false;
            this.radGrid.MasterTableView.AllowCustomSorting = true;
            this.radGrid.AutoGenerateColumns = false;
            this.radGrid.AllowSorting = true;
            this.radGrid.ItemDataBound += new GridItemEventHandler(radGrid_ItemDataBound);
            this.radGrid.MasterTableView.RetrieveAllDataFields = false;

            this.radGrid.AllowPaging = true;
            this.radGrid.PageSize = 10;
            this.radGrid.GridLines = GridLines.None;
            this.radGrid.ClientSettings.Selecting.AllowRowSelect = true;

            GridBoundColumn columnTitle = new GridBoundColumn();
            columnTitle.DataField = "Title";
            columnTitle.UniqueName = "Title";
            columnTitle.HeaderText = "Title";
            columnTitle.ItemStyle.CssClass = "gridTitle";
            this.radGrid.Columns.Add(columnTitle);

            GridBoundColumn columnCreationDate = new GridBoundColumn();
            columnCreationDate.DataFormatString = "{0:d}";
            columnCreationDate.DataField = "CreationDate";
            columnCreationDate.UniqueName = "Creation Date";
            columnCreationDate.HeaderText = "Creation Date";
            columnCreationDate.ShowSortIcon = true;
            this.radGrid.Columns.Add(columnCreationDate);

            GridBoundColumn columnVoterNumber = new GridBoundColumn();
            columnVoterNumber.DataField = "VoterNumber";
            columnVoterNumber.UniqueName = "Voters";
            columnVoterNumber.HeaderText = "Voters";
            this.radGrid.Columns.Add(columnVoterNumber);
            this.Controls.Add(this.radGrid);

            hasPolls = true;
        }
        #endregion

        private void dataSource_Selecting(object sender, ObjectDataSourceSelectingEventArgs e)
        {
            PollsQueryFilter filter = new PollsQueryFilter();
            e.InputParameters["queryFilter"] = filter;
        }

        private void radGrid_ItemDataBound(object sender, GridItemEventArgs e)
        {
            if (e.Item is GridDataItem)
            {
                GridDataItem item = e.Item as GridDataItem;
                // A row is preselected when its key equals the value assigned through Value. Only
                // rows on the current page can match.
                Guid pollID = (Guid)((System.Collections.Hashtable)item.OwnerTableView.DataKeyValues[item.ItemIndex])["ID"];
                if (pollID == selectValue)
                {
                    item.Selected = true;
                }
            }
        }
        public override Guid Value
        {
            set
            {
                // EnsureChildControls runs first, so the grid exists before selectValue is used
                // during binding.
                this.EnsureChildControls();
                this.selectValue = value;
            }
            get
            {
                this.EnsureChildControls();
                // Reading the value returns the grid's current selection, not the value last
                // assigned.
                return this.GetSelectedItem();
            }
        }
    }
}
