/*
 * Shows a host's polls in a grid for the admin back end, with links to view, edit and create polls
 * and a delete button, each enabled only when the current user holds the matching right.
 * InitializeControls reads the query string, sets up the create links, turns an encoded filter
 * into FilterQuery and attaches an ObjectDataSource to the grid. Before each select, that data
 * source takes FilterQuery as its query filter and calls the host's PollManager. As each row is
 * built, Grid_RowCreated fills the row's links by putting its poll id into cached URL patterns and
 * wires the delete button to PollsList_Command, which deletes the poll, rebinds the grid and
 * raises Delete. OnPreRender picks the welcome or main panel and sets the no-items message.
 */
#region using directives

using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.Caching;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml.Serialization;
using Telerik.Security;
using Telerik.Security.Permissions;
using Telerik.Cms.Web.UI;
using Telerik.Polls;
using Telerik.Polls.Resources;
using Telerik.Polls.Security;
using System.Collections.Generic;
using System.ComponentModel.Design;

#endregion
namespace Telerik.Polls.WebControls.Admin
{
    /// <summary>
    /// THost must be a PollItemsView; its Manager is the one this list reads polls from and deletes
    /// them through.
    /// </summary>
    public class PollItemsList<THost> : ViewModeControl<THost>
         where THost : PollItemsView
    {
        protected const string ListTemplateName = "Telerik.Polls.Resources.ControlTemplates.Backend.PollItemsList.ascx";

        private EventHandler delete;

        private bool isItemInserted;
        private ObjectDataSource dataSource;
        private string itemViewUrl;
        private string itemEditUrl;
        /// <summary>
        /// Overridden so the template attribute can be attached; get and set pass straight through
        /// to the base.
        /// </summary>
        [WebSysTemplate(ListTemplateName, "PollItemsList_Template_Desc", "/Polls/", false, "2009-01-15")]
        public override string LayoutTemplatePath
        {
            get
            {
                return base.LayoutTemplatePath;
            }
            set
            {
                base.LayoutTemplatePath = value;
            }
        }

        protected override string LayoutTemplateName
        {
            get
            {
                return ListTemplateName;
            }
        }

        /// <summary>
        /// Gets the manager.
        /// </summary>
        public virtual PollManager Manager
        {
            get
            {
                return Host.Manager;
            }
        }
        /// <summary>
        /// Name of the manager's provider; used as the key into PollManager.SecurityRoots when
        /// per-poll permissions are built.
        /// </summary>
        public virtual string ProviderName
        {
            get
            {
                return Manager.Provider.Name;
            }
        }
        public virtual string ItemViewUrl
        {
            get
            {
                // Built once per instance as a view command URL holding the {#ID#} placeholder,
                // which SetHyperLinkUrl replaces with each row's poll id.
                if (itemViewUrl == null)
                {
                    itemViewUrl = CreateHostViewCommand<PollItemPreview<THost>>("{#ID#}");
                }
                return itemViewUrl;
            }
        }
        public virtual string ItemEditUrl
        {
            get
            {
                // Same pattern as ItemViewUrl but for the edit view; both the edit link and the
                // title link of each row use it.
                if (itemEditUrl == null)
                {
                    itemEditUrl = CreateHostViewCommand<PollItemEdit<THost>>("{#ID#}");
                }
                return itemEditUrl;
            }
        }
        public bool IsItemInserted
        {
            get { return this.isItemInserted; }
            set { this.isItemInserted = value; }
        }

        /// <summary>
        /// Gets or sets the filter query.
        /// </summary>
        /// <value>The filter query.</value>
        public PollsQueryFilter FilterQuery
        {
            // Kept in view state so a filter read from the query string on one request still
            // applies on postbacks; dataSource_Selecting passes it to GetPolls before every
            // select.
            get { return (PollsQueryFilter)ViewState["filterQuery"]; }
            set { ViewState["filterQuery"] = value; }
        }

        private ListSortDirection SortDirection
        {
            get
            {
                // Stored as "asc" or "dsc"; any other stored value, or none at all, reads back as
                // Ascending.
                if ((string)ViewState["sortDirection"] == "dsc")
                    return ListSortDirection.Descending;
                else
                    return ListSortDirection.Ascending;
            }
            set
            {
                if (value == ListSortDirection.Ascending)
                    ViewState["sortDirection"] = "asc";
                else
                    ViewState["sortDirection"] = "dsc";
            }
        }
        private string[] OwnersSource
        {
            get
            {
                // Returns a one-element array holding an empty string when nothing has been
                // stored.
                if (ViewState["owners"] != null)
                    return (string[])ViewState["owners"];
                else
                    return new string[] { "" };
            }
            set
            {
                ViewState["owners"] = value;
            }
        }
        /// <summary>
        /// Holds the URL-decoded filter text from the query string; stays empty when that parameter
        /// is absent.
        /// </summary>
        private string filterExpression = string.Empty;

        public virtual string FilterExpression
        {
            get { return this.filterExpression; }
            set { this.filterExpression = value; }
        }
        #region Controls

        protected virtual MessageControl MessageControl
        {
            get
            {
                return this.Container.GetControl<MessageControl>("message", true);
            }
        }

        protected virtual PlaceHolder MainHolder
        {
            get
            {
                return this.Container.GetControl<PlaceHolder>("mainHolder", true);
            }
        }

        protected virtual HyperLink AddPolls
        {
            get
            {
                return this.Container.GetControl<HyperLink>("addPolls", true);
            }
        }

        protected virtual GridView Grid
        {
            get
            {
                return this.Container.GetControl<GridView>("pollsGrid", true);
            }
        }

        protected virtual PlaceHolder WelcomeHolder
        {
            get
            {
                return this.Container.GetControl<PlaceHolder>("welcomeHolder", true);
            }
        }

        protected virtual HyperLink CreatePoll
        {
            get
            {
                return this.Container.GetControl<HyperLink>("createPoll", true);
            }
        }

        protected virtual ITextControl FilterMessage
        {
            get
            {
                return this.Container.GetControl<ITextControl>("filterMessage", true);
            }
        }


        #endregion

        protected override string AdditionalTemplateKey
        {
            get
            {
                // The provider name becomes the extra template key, so the key changes with the
                // host's provider.
                return this.Host.Manager.Provider.Name;
            }
        }

        #region Event Handling
        /// <summary>
        /// Initializes the controls of the view.
        /// </summary>
        /// <param name="viewContainer">The container holding the template controls.</param>
        protected override void InitializeControls(Control viewContainer)
        {
            base.InitializeControls(viewContainer);
            // A Param value of insert sends the user straight to the new-poll view instead of the
            // list.
            if (this.Page.Request.QueryString["Param"] == "insert")
            {
                NavigateHostCommand<PollItemNew>();
            }

            // Without the create right, the header link is hidden and the create link stays
            // visible but disabled, its text replaced by the no-permission message.
            if (this.Manager.GetPermission(CrudRights.Create).CheckDemand())
            {
                this.AddPolls.NavigateUrl = CreateHostViewCommand<PollItemNew>();
                this.CreatePoll.NavigateUrl = CreateHostViewCommand<PollItemNew>();
            }
            else
            {
                this.AddPolls.Visible = false;

                if (this.CreatePoll != null)
                {
                    this.CreatePoll.Enabled = false;
                    this.CreatePoll.Text = Messages.NoPermissionsCreate_Message;
                }
            }

            // The filter arrives URL-encoded under the base class's ParameterKey; it is decoded,
            // deserialized into a PollsQueryFilter and stored in FilterQuery, so the grid shows
            // only matching polls.
            if (!String.IsNullOrEmpty(this.Page.Request.QueryString[ParameterKey]))
            {
                this.filterExpression = HttpUtility.UrlDecode(this.Page.Request.QueryString[ParameterKey]);

                PollsQueryFilter filter = new PollsQueryFilter();
                filter.Deserialize(FilterExpression);
                this.FilterQuery = filter;
            }

            // The data source is built only if none exists yet; it then gets a fixed ID and joins
            // the control tree so the grid can resolve it through DataSourceID.
            if (this.dataSource == null)
            {
                this.LoadPolls();
            }

            this.dataSource.ID = "pollsData";
            this.Controls.Add(this.dataSource);

            // Fill the Grid view with the DataSource
            this.Grid.DataSourceID = this.dataSource.ID;

            // Columns are defined in the template
            this.Grid.AutoGenerateColumns = false;

            // Row links and buttons depend on per-row permissions, so they are set as each row is
            // created.
            this.Grid.RowCreated += new GridViewRowEventHandler(Grid_RowCreated);
        }
        
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Page != null)
            {
                ScriptManager sm = ScriptManager.GetCurrent(this.Page);
                // Registers the content web service with the page's ScriptManager; InlineScript
                // puts the client proxy into the page instead of a separate script request.
                ServiceReference sr = new ServiceReference("~/Sitefinity/Admin/Services/ContentService.asmx");
                sr.InlineScript = true;
                sm.Services.Add(sr);
            }
            // The panel choice counts all polls, unfiltered, while the message below uses the
            // filtered select. With 5 polls and a filter matching none, the main panel shows
            // together with the no-items message.
            IList<IPollItem> items = this.Manager.GetAllPolls();
            if (items.Count == 0)
            {
                this.MainHolder.Visible = false;
                this.WelcomeHolder.Visible = true;
            }
            else
            {
                this.MainHolder.Visible = true;
                this.WelcomeHolder.Visible = false;
            }
            if (!dataSource.Select().GetEnumerator().MoveNext())
            {
                FilterMessage.Text = Messages.NoItemsFound_Message;
            }
        }
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Builds a fresh data source on each load; OnPreRender's Select runs against this
            // instance.
            this.LoadPolls();
        }

        protected void OnDelete(EventArgs e)
        {
            if (this.delete != null)
            {
                this.delete(this, e);
            }
        }

        public Guid GetPollId(int index)
        {
            // Reads the poll id stored as the grid's data key for the given row index; the index
            // must lie within the rows currently bound.
            return (Guid)this.Grid.DataKeys[index].Value;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Builds an ObjectDataSource that calls the control's Manager.GetPolls(queryFilter, sortExp). The
        /// empty "queryFilter" default is replaced by FilterQuery in dataSource_Selecting before
        /// each select.
        /// </summary>
        private void LoadPolls()
        {
            // Child controls are ensured first so the template controls exist before the data
            // source is created.
            this.EnsureChildControls();

            this.dataSource = new ObjectDataSource();
            this.dataSource.TypeName = typeof(PollManager).ToString();
            this.dataSource.SelectMethod = "GetPolls";
            this.dataSource.SelectParameters.Add("queryFilter", "");
            this.dataSource.SortParameterName = "sortExp";
            this.dataSource.Selecting += new ObjectDataSourceSelectingEventHandler(dataSource_Selecting);
            // Supplying the instance here makes the data source call GetPolls on the host's
            // manager instead of constructing a new PollManager.
            this.dataSource.ObjectCreating += (sender, e) => e.ObjectInstance = this.Manager;
        }

        private void SetHyperLinkUrl(HyperLink link, string url, string id)
        {
            // Leaves the link untouched when the URL has no {#ID#} placeholder; otherwise a
            // pattern ending in {#ID#} ends in the poll's Guid text instead.
            if (url.IndexOf("{#ID#}") != -1)
            {
                url = url.Replace("{#ID#}", id);
                link.NavigateUrl = url;
            }
        }
        /// <summary>
        /// Grids the row created.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Web.UI.WebControls.GridViewRowEventArgs"/> instance containing the event data.</param>
        private void Grid_RowCreated(object sender, GridViewRowEventArgs e)
        {
            // Only data rows carry a poll; header, footer and pager rows are left alone.
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                Control ctrl = null;

                Guid id = GetPollId(e.Row.DataItemIndex);
                // The poll is loaded so that the delete and modify permissions are checked against
                // this poll under the provider's security root.
                IPollItem poll = this.Manager.GetPollById(id);
                GlobalPermissions gPerms = (GlobalPermissions)PollManager.SecurityRoots[this.ProviderName];
                GlobalPermission deleteFormPerms = new GlobalPermission(gPerms, CrudRights.Delete, poll);
                GlobalPermission modifyFormPerms = new GlobalPermission(gPerms, CrudRights.Modify, poll);

                #region Delete

                ctrl = e.Row.FindControl("delete");

                if (ctrl != null)
                {
                    // With the right, the button asks for confirmation in the browser, where
                    // cancelling stops the postback, and carries the row's data item index as its
                    // argument. Without it, the button is only disabled.
                    if (deleteFormPerms.CheckDemand())
                    {
                        ((LinkButton)ctrl).OnClientClick = "return confirm('" + Messages.DeleteConfirmation + "')";
                        ((IButtonControl)ctrl).Command += new CommandEventHandler(PollsList_Command);
                        ((IButtonControl)ctrl).CommandArgument = e.Row.DataItemIndex.ToString();
                    }
                    else
                    {
                        ((WebControl)ctrl).Enabled = false;
                    }
                }
                #endregion

                #region View
                ctrl = e.Row.FindControl("view");

                if (ctrl != null)
                {
                    SetHyperLinkUrl((HyperLink)ctrl, this.ItemViewUrl, id.ToString());
                }
                #endregion

                #region Edit
                ctrl = e.Row.FindControl("edit");

                if (ctrl != null)
                {
                    // Without the modify right the edit link is disabled and never receives a URL.
                    if (modifyFormPerms.CheckDemand())
                    {
                        SetHyperLinkUrl((HyperLink)ctrl, this.ItemEditUrl, id.ToString());
                    }
                    else
                    {
                        ((WebControl)ctrl).Enabled = false;
                    }
                }
                #endregion

                #region Title - Link
                ctrl = e.Row.FindControl("title");

                if (ctrl != null)
                {
                    // The title links to the edit view whatever the user's rights; which title
                    // part is visible is decided below.
                    SetHyperLinkUrl((HyperLink)ctrl, this.ItemEditUrl, id.ToString());
                }
                #endregion

                ctrl = e.Row.FindControl("linkTitle");

                if (ctrl != null)
                {
                    // Without the modify right the linked title is hidden and the plain title
                    // shown; with it, both keep the visibility the template gives them.
                    if (!modifyFormPerms.CheckDemand())
                    {
                        ctrl.Visible = false;
                    }
                }

                ctrl = e.Row.FindControl("noLinkTitle");

                if (ctrl != null)
                {
                    if (!modifyFormPerms.CheckDemand())
                    {
                        ctrl.Visible = true;
                    }
                }
            }
        }

        private void PollsList_Command(object sender, CommandEventArgs e)
        {
            switch (e.CommandName)
            {
                case "DeletePoll":
                    // The argument is the row index set in Grid_RowCreated. The delete right is
                    // demanded again for this poll at command time, before the delete; then the
                    // grid is rebound and Delete is raised.
                    Guid id = GetPollId(int.Parse(e.CommandArgument.ToString()));
                    IPollItem poll = this.Manager.GetPollById(id);
                    GlobalPermissions gPerms = (GlobalPermissions)PollManager.SecurityRoots[this.ProviderName];
                    GlobalPermission deleteFormPerms = new GlobalPermission(gPerms, CrudRights.Delete, poll);
                    deleteFormPerms.Demand();
                    this.Manager.DeletePoll(id);
                    this.Grid.DataBind();
                    this.OnDelete(System.EventArgs.Empty);
                    break;
            }
        }

        private void dataSource_Selecting(object sender, ObjectDataSourceSelectingEventArgs e)
        {
            // Replaces the empty queryFilter default with the current FilterQuery, which is null
            // when no filter was given.
            e.InputParameters["queryFilter"] = this.FilterQuery;
        }
        #endregion
        #region Events
        public event EventHandler Delete
        {
            add
            {
                this.delete += value;
            }
            remove
            {
                this.delete -= value;
            }
        }
        #endregion
    }
}
