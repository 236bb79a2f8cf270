// Stand-in for the third-party grid: binds its data source by ID, renders its bound columns with
// their format strings, one row per item with a link that selects it by posting back, and keeps
// the data keys and the selection across postbacks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public delegate void GridItemEventHandler(object sender, GridItemEventArgs e);

    public class GridItemEventArgs : EventArgs
    {
        public GridItemEventArgs(GridItem item)
        {
            this.Item = item;
        }

        public GridItem Item { get; private set; }
    }

    public class GridItem
    {
        public int ItemIndex { get; set; }

        public object DataItem { get; set; }

        public bool Selected { get; set; }

        public GridTableView OwnerTableView { get; set; }
    }

    public class GridDataItem : GridItem
    {
    }

    public class GridBoundColumn
    {
        public string DataField { get; set; }

        public string UniqueName { get; set; }

        public string HeaderText { get; set; }

        public string DataFormatString { get; set; }

        public bool ShowSortIcon { get; set; }

        public TableItemStyle ItemStyle { get; } = new TableItemStyle();
    }

    public class GridTableView
    {
        public string[] DataKeyNames { get; set; }

        public bool RetrieveAllDataFields { get; set; }

        public bool AllowCustomSorting { get; set; }

        /// <summary>
        /// One Hashtable a row, the data key names with their values.
        /// </summary>
        public ArrayList DataKeyValues { get; internal set; } = new ArrayList();
    }

    public class GridSelecting
    {
        public bool AllowRowSelect { get; set; }
    }

    public class GridClientSettings
    {
        public GridSelecting Selecting { get; } = new GridSelecting();
    }

    public class RadGrid : WebControl, IPostBackEventHandler
    {
        private readonly List<GridDataItem> items = new List<GridDataItem>();
        private List<GridDataItem> selectedItems;

        public string DataSourceID { get; set; }

        public bool EnableEmbeddedSkins { get; set; }

        public string Skin { get; set; }

        public bool AutoGenerateColumns { get; set; }

        public bool AllowSorting { get; set; }

        public bool AllowPaging { get; set; }

        public int PageSize { get; set; }

        public GridLines GridLines { get; set; }

        public GridTableView MasterTableView { get; } = new GridTableView();

        public GridClientSettings ClientSettings { get; } = new GridClientSettings();

        public List<GridBoundColumn> Columns { get; } = new List<GridBoundColumn>();

        public event GridItemEventHandler ItemDataBound;

        /// <summary>
        /// The rows selected: on a postback before binding, the one the last request kept.
        /// </summary>
        public List<GridDataItem> SelectedItems
        {
            get
            {
                if (this.selectedItems != null)
                    return this.selectedItems;
                var kept = new List<GridDataItem>();
                object index = this.ViewState["SelectedIndex"];
                if (index != null)
                    kept.Add(new GridDataItem { ItemIndex = (int)index, OwnerTableView = this.MasterTableView });
                return kept;
            }
        }

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Table; }
        }

        protected override void LoadViewState(object savedState)
        {
            base.LoadViewState(savedState);
            this.MasterTableView.DataKeyValues = (ArrayList)this.ViewState["DataKeyValues"] ?? new ArrayList();
        }

        public void RaisePostBackEvent(string eventArgument)
        {
            this.ViewState["SelectedIndex"] = int.Parse(eventArgument);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            this.DataBind();
        }

        public override void DataBind()
        {
            Control source = this.NamingContainer.FindControl(this.DataSourceID);
            ((IDataSource)source).GetView(string.Empty).Select(DataSourceSelectArguments.Empty, this.Bind);
        }

        private void Bind(IEnumerable data)
        {
            this.items.Clear();
            var keys = new ArrayList();
            this.MasterTableView.DataKeyValues = keys;
            foreach (object dataItem in data)
            {
                var row = new Hashtable();
                foreach (string name in this.MasterTableView.DataKeyNames ?? new string[0])
                    row[name] = DataBinder.Eval(dataItem, name);
                keys.Add(row);
                this.items.Add(new GridDataItem { ItemIndex = this.items.Count, DataItem = dataItem, OwnerTableView = this.MasterTableView });
            }
            this.ViewState["DataKeyValues"] = keys;

            object kept = this.ViewState["SelectedIndex"];
            foreach (GridDataItem item in this.items)
            {
                if (this.ItemDataBound != null)
                    this.ItemDataBound(this, new GridItemEventArgs(item));
                if (kept != null)
                    item.Selected = item.ItemIndex == (int)kept;
            }
            this.selectedItems = this.items.FindAll(i => i.Selected);
            if (this.selectedItems.Count > 0)
                this.ViewState["SelectedIndex"] = this.selectedItems[0].ItemIndex;
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            writer.RenderBeginTag(HtmlTextWriterTag.Th);
            writer.RenderEndTag();
            foreach (GridBoundColumn column in this.Columns)
            {
                writer.RenderBeginTag(HtmlTextWriterTag.Th);
                writer.WriteEncodedText(column.HeaderText ?? string.Empty);
                writer.RenderEndTag();
            }
            writer.RenderEndTag();

            // Every item is rendered here. AllowPaging, PageSize and AllowSorting are never read,
            // so unlike the real grid there is no paging and there are no sort links.
            foreach (GridDataItem item in this.items)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Class, item.Selected ? "rgRow rgSelectedRow" : "rgRow");
                writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                writer.RenderBeginTag(HtmlTextWriterTag.Td);
                // Selection works only through this Select link, which posts back the row index,
                // and it appears whatever ClientSettings.Selecting.AllowRowSelect says. The real
                // grid selects by a click on the row when that setting is on.
                writer.AddAttribute(HtmlTextWriterAttribute.Href, this.Page.ClientScript.GetPostBackClientHyperlink(this, item.ItemIndex.ToString(), true));
                writer.RenderBeginTag(HtmlTextWriterTag.A);
                writer.Write("Select");
                writer.RenderEndTag();
                writer.RenderEndTag();
                foreach (GridBoundColumn column in this.Columns)
                {
                    if (!string.IsNullOrEmpty(column.ItemStyle.CssClass))
                        writer.AddAttribute(HtmlTextWriterAttribute.Class, column.ItemStyle.CssClass);
                    writer.RenderBeginTag(HtmlTextWriterTag.Td);
                    writer.WriteEncodedText(DataBinder.Eval(item.DataItem, column.DataField, string.IsNullOrEmpty(column.DataFormatString) ? "{0}" : column.DataFormatString));
                    writer.RenderEndTag();
                }
                writer.RenderEndTag();
            }
        }
    }
}
