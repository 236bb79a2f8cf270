/*
 * A standalone composite control that lists the polls of one provider in a grid built from a
 * template, with add, view, edit, delete and title controls gated by the user's create, modify and
 * delete rights on that provider. CreateChildControls picks the template and instantiates it into
 * a private container that finds and caches the named template controls. It also wires the add
 * buttons to the Command event and attaches an ObjectDataSource whose selects go through the
 * control's own PollManager, with FilterQuery as the filter. Grid_RowCreated hooks each row's
 * buttons to PollsList_Command, which deletes the row's poll, rebinds the grid and raises Delete;
 * Grid_RowCommand raises View. No outer tag is rendered, only the container's contents.
 */
#region using directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Xml.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;
using Telerik.Polls;
using Telerik.Polls.Resources;
using Telerik.Polls.Security;
using Telerik.Cms.Web.UI;
using Telerik.Security;
using Telerik.Security.Permissions;
#endregion

namespace Telerik.Polls.WebControls
{
    /// <summary>
    /// The control displayes all the polls in the given provider.
    /// </summary>
    public class PollsList : System.Web.UI.WebControls.CompositeControl
    {
        /// <summary>
        /// Backing delegates for the Command, Delete and View events, whose add and remove
        /// accessors work on them directly.
        /// </summary>
        private CommandEventHandler command;
        private EventHandler delete;
        private CommandEventHandler viewCommand;

        /// <summary>
        /// Created in CreateChildControls; members that read it, such as MessageControl and
        /// FilterMessage, need child controls to exist first.
        /// </summary>
        private PollsList.PollsListContainer container;
        private PollManager manager;

        private bool isItemInserted;
        private string templatePath;
        private ITemplate template;
        private ObjectDataSource dataSource;

        /// <summary>
        /// Gets or sets the name of the provider.
        /// </summary>
        /// <value>The name of the provider.</value>
        [Bindable(true)]
        [WebSysDescription("DataProvider"), Category("Data"), DefaultValue("")]
        [Themeable(false), Localizable(false)]
        public string ProviderName
        {
            get
            {
                // Returns an empty string, not null, when nothing is stored in view state.
                string providerName = (string)ViewState["ProviderName"];
                if (providerName != null)
                    return providerName;
                else
                    return string.Empty;
            }
            set
            {
                ViewState["ProviderName"] = value;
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
            // Stored in view state so the filter persists across postbacks; dataSource_Selecting
            // hands it to GetPolls before every select.
            get { return (PollsQueryFilter)ViewState["filterQuery"]; }
            set { ViewState["filterQuery"] = value; }
        }

        /// <summary>
        /// Gets the message control form the template.
        /// </summary>
        /// <value>The message control.</value>
        /// <exception cref="InvalidOperationException">If MessageControl is not found in the current template.</exception>
        public MessageControl MessageControl
        {
            get
            {
                return container.MessageControl;
            }
        }
        /// <summary>
        /// Gets or sets the filter message.
        /// </summary>
        /// <value>The filter message.</value>
        public string FilterMessage
        {
            get
            {
                // Reads and writes the text of the template's filterMessage control; OnPreRender
                // sets it when the filtered select returns nothing.
                return this.container.FilterMessage.Text;
            }
            set
            {
                this.container.FilterMessage.Text = value;
            }
        }

        public ITemplate ListTemplate
        {
            get
            {
                // When set before child controls are created, this template is used as given and
                // no template file is loaded.
                return this.template;
            }
            set
            {
                this.template = value;
            }
        }

        public string TemplatePath
        {
            // Virtual path of a template file; when empty, the provider's ListTemplate path is
            // used instead.
            get { return this.templatePath; }
            set { this.templatePath = value; }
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
        /// Renders the List's opening tag.
        /// </summary>
        /// <param name="writer">
        /// A <see cref="T:System.Web.UI.HtmlTextWriter"></see> that represents the output stream to render HTML content on the client.
        /// </param>
        public override void RenderBeginTag(HtmlTextWriter writer)
        {
            //do not render
        }

        /// <summary>
        /// Renders the List's closing tag.
        /// </summary>
        /// <param name="writer">
        /// A <see cref="T:System.Web.UI.HtmlTextWriter"></see> that represents the output stream to render HTML content on the client.
        /// </param>
        public override void RenderEndTag(HtmlTextWriter writer)
        {
            //do not render
        }

        protected override void CreateChildControls()
        {
            this.container = new PollsList.PollsListContainer(this);

            if (this.template == null && this.Page != null)
            {
                // Template order is ListTemplate if set, else TemplatePath, else the provider's
                // ListTemplate. The path is mapped to disk and checked with File.Exists, and a
                // missing file gives DefaultTemplate, which adds no controls.
                string templatePath = string.IsNullOrEmpty(this.TemplatePath) ? this.Manager.Provider.ListTemplate : this.TemplatePath;                
                if (File.Exists(this.Page.MapPath(templatePath)))
                {
                    this.template = this.Page.LoadTemplate(templatePath);
                }
                else
                {   //create a default template
                    template = new DefaultTemplate();
                }
            }  

            // A ListTemplate assigned from outside is instantiated into the container too.
            template.InstantiateIn(this.container);

            // With the create right, both add controls raise the Command event. Without it,
            // AddPolls is hidden, and CreatePoll, when the template has one, is disabled and shows
            // the no-permission message.
            if (this.Manager.GetPermission(CrudRights.Create).CheckDemand())
            {
                this.container.AddPolls.Command += new CommandEventHandler(AddPolls_Command);
                if (this.container.CreatePoll != null)
                    this.container.CreatePoll.Command += new CommandEventHandler(AddPolls_Command);
            }
            else
            {
                (this.container.AddPolls as Control).Visible = false;

                if (this.container.CreatePoll != null)
                {
                    ((WebControl)this.container.CreatePoll).Enabled = false;
                    this.container.CreatePoll.Text = Messages.NoPermissionsCreate_Message;
                }
            }

            // The data source gets the fixed ID pollsData and joins the control tree so the grid
            // can resolve it by DataSourceID.
            if (dataSource == null)
            {
                LoadPolls();
            }
            dataSource.ID = "pollsData";
            this.Controls.Add(dataSource);
            // Fill the Grid view with the DataSource
            this.container.Grid.DataSourceID = dataSource.ID;

            // Columns are defined in the template
            this.container.Grid.AutoGenerateColumns = false;

            this.container.Grid.RowCreated += new GridViewRowEventHandler(Grid_RowCreated);
            this.container.Grid.RowCommand += new GridViewCommandEventHandler(Grid_RowCommand);

            // Without the modify right the grid's second column (index 1) is hidden, so the
            // template's grid needs at least two columns.
            if (!this.Manager.GetPermission(CrudRights.Modify).CheckDemand())
            {
                this.container.Grid.Columns[1].Visible = false;
            }
            Controls.Add(this.container);
        }

        private void Grid_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            // View raises the View event with the grid's command arguments, and Edit demands the
            // modify right on the provider; any other command name is ignored here.
            switch (e.CommandName)
            {
                case "View":
                    this.OnView(e);
                    break;
                case "Edit":
                    this.Manager.GetPermission(CrudRights.Modify).Demand();
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Grids the row created.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Web.UI.WebControls.GridViewRowEventArgs"/> instance containing the event data.</param>
        private void Grid_RowCreated(object sender, GridViewRowEventArgs e)
        {
            // Scans each cell's direct child controls. Buttons named view, edit, delete or title
            // get PollsList_Command and the row's data item index as argument, except that delete
            // is hidden when the user lacks the delete right.
            foreach (TableCell cell in e.Row.Cells)
            {
                if (cell.Controls.Count > 0)
                {
                    foreach (Control ctrl in cell.Controls)
                    {
                        if (ctrl is IButtonControl)
                        {
                            if (ctrl.ID == "view" || ctrl.ID == "edit" || ctrl.ID == "delete" || ctrl.ID == "title")
                            {
                                if (ctrl.ID == "delete" && !this.Manager.GetPermission(CrudRights.Delete).CheckDemand())
                                    ctrl.Visible = false;
                                else
                                {
                                    ((IButtonControl)ctrl).Command += new CommandEventHandler(PollsList_Command);
                                    ((IButtonControl)ctrl).CommandArgument = e.Row.DataItemIndex.ToString();
                                }
                            }
                        }
                        if (ctrl is PlaceHolder)
                        {
                            // Without the modify right the linkTitle placeholder is hidden and
                            // noLinkTitle shown; with it, both keep their template visibility.
                            if (ctrl.ID == "linkTitle" && !this.Manager.GetPermission(CrudRights.Modify).CheckDemand())
                            {
                                (ctrl as PlaceHolder).Visible = false;
                            }
                            else if (ctrl.ID == "noLinkTitle" && !this.Manager.GetPermission(CrudRights.Modify).CheckDemand())
                            {
                                (ctrl as PlaceHolder).Visible = true;
                            }
                        }
                    }
                }

            }

        }

        private void PollsList_Command(object sender, CommandEventArgs e)
        {           
            // Only DeletePoll is acted on: the delete right is demanded before the poll at the
            // parsed row index is removed, and Delete is raised afterwards.
            switch (e.CommandName)
            {
                case "DeletePoll":
                    this.Manager.GetPermission(CrudRights.Delete).Demand();
                    this.DeletePoll(int.Parse((string)e.CommandArgument));
                    this.OnDelete(EventArgs.Empty);
                    break;
            }
        }

        private void AddPolls_Command(object sender, CommandEventArgs e)
        {
            this.OnCommand(e);
        }

        /// <summary>
        /// Raises the <see cref="E:PollsList.Delete"></see> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"></see> that contains the event data.</param>
        protected void OnDelete(EventArgs e)
        {
            if (this.delete != null)
            {
                this.delete(this, e);
            }
        }

        private void DeletePoll(int index)
        {
            // Maps the row index to the grid's data key, loads the poll and deletes it by its ID,
            // then rebinds so the removed row disappears.
            Guid id = GetItem(index);
            IPollItem poll = this.Manager.GetPollById(id);
            this.Manager.DeletePoll(poll.ID);
            this.container.Grid.DataBind();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // The choice between welcome and main panel counts all of the provider's polls,
            // unfiltered, while the no-items message depends on the filtered select. So 3 polls
            // with a filter matching none show the main panel plus the message.
            IList<IPollItem> items = this.Manager.GetAllPolls();
            if (items.Count == 0)
            {
                this.container.MainHolder.Visible = false;
                this.container.WelcomeHolder.Visible = true;
            }
            else
            {
                this.container.MainHolder.Visible = true;
                this.container.WelcomeHolder.Visible = false;
            }
            
            if (!dataSource.Select().GetEnumerator().MoveNext())
            {
                this.FilterMessage = Messages.NoItemsFound_Message;
            }
        }

        /// <summary>
        /// Raises the <c>Load</c> event.
        /// </summary>
        /// <param name="e">A <c>EventArgs</c> object that contains the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Builds a fresh data source on each load; OnPreRender's Select runs against this
            // instance.
            this.LoadPolls();
        }

        /// <summary>
        /// Gets the poll id with the specified index.
        /// </summary>
        /// <param name="index">The index of the poll.</param>
        /// <returns>The poll Id.</returns>
        public Guid GetItem(int index)
        {
            // Reads the Guid data key of the bound row at index, which is the DataItemIndex stored
            // as the button's command argument.
            return (System.Guid)this.container.Grid.DataKeys[index].Value;
        }

        [Category("Action"), WebSysDescription("ItemCommand")]
        public event GridViewCommandEventHandler ItemCommand
        {
            add
            {
                // EnsureChildControls builds the container and grid first, so handlers can be
                // attached before the tree exists; they go straight onto the grid's RowCommand.
                this.EnsureChildControls();
                this.container.Grid.RowCommand += value;
            }
            remove
            {
                this.EnsureChildControls();
                this.container.Grid.RowCommand -= value;
            }
        }

        [Category("Action"), WebSysDescription("ItemCommand")]
        public event GridViewEditEventHandler EditCommand
        {
            add
            {
                // Forwards to the grid's RowEditing in the same way, building child controls
                // first.
                this.EnsureChildControls();
                this.container.Grid.RowEditing += value;
            }
            remove
            {
                this.EnsureChildControls();
                this.container.Grid.RowEditing -= value;
            }
        }

        private void LoadPolls()
        {
            // Child controls are ensured first so the template's grid exists. GetPolls receives
            // the grid's sort expression through its sortExp parameter.
            this.EnsureChildControls();

            this.dataSource = new ObjectDataSource();
            this.dataSource.TypeName = typeof(PollManager).ToString();
            this.dataSource.SelectMethod = "GetPolls";
            this.dataSource.SelectParameters.Add("queryFilter", "");
            this.dataSource.SortParameterName = "sortExp";
            dataSource.Selecting += new ObjectDataSourceSelectingEventHandler(dataSource_Selecting);
            // The data source selects through this list's manager, so it lists ProviderName's polls.
            this.dataSource.ObjectCreating += (sender, e) => e.ObjectInstance = this.Manager;
        }

        private void dataSource_Selecting(object sender, ObjectDataSourceSelectingEventArgs e)
        {
            // Replaces the empty queryFilter default with FilterQuery, which is null when no
            // filter was set.
            e.InputParameters["queryFilter"] = this.FilterQuery;
        }

        private PollManager Manager
        {
            get
            {
                // Created once from ProviderName on first use; changing ProviderName afterwards
                // does not replace the cached manager.
                if (this.manager == null)
                {
                    this.manager = new PollManager(this.ProviderName);
                }
                return this.manager;
            }
        }

        /// <summary>
        /// Raises the <see cref="E:PollsList.View"></see> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.Web.UI.WebControls.CommandEventArgs"></see> that contains the event data.</param>
        protected void OnView(CommandEventArgs e)
        {
            if (this.viewCommand != null)
            {
                this.viewCommand(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="E:PollsList.Command"></see> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.Web.UI.WebControls.CommandEventArgs"></see> that contains the event data.</param>
        protected void OnCommand(CommandEventArgs e)
        {
            if (this.command != null)
            {
                this.command(this, e);
            }
        }
        #region Events
        public event CommandEventHandler Command
        {
            add
            {
                this.command += value;
            }
            remove
            {
                this.command -= value;
            }
        }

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

        /// <summary>
        /// Occurs when [view].
        /// </summary>
        public event CommandEventHandler View
        {
            add
            {
                this.viewCommand += value;
            }
            remove
            {
                this.viewCommand -= value;
            }
        }
        #endregion

        #region PollsList Container
        /// <summary>
        /// Naming container for the instantiated template; each accessor looks up its named control
        /// on first use and caches it.
        /// </summary>
        private class PollsListContainer : GenericContainer<PollsList>
        {
            private ITextControl filterMessage;
            private MessageControl msgCtrl;
            private GridView grid;
            private IButtonControl addPolls;
            private IButtonControl createPoll;
            private PlaceHolder mainHolder;
            private PlaceHolder welcomeHolder;           

            public PollsListContainer(PollsList owner)
                : base(owner)
            {
            }

            /// <summary>
            /// Gets the message control.
            /// </summary>
            /// <value>The message control.</value>
            public MessageControl MessageControl
            {
                get
                {
                    if (this.msgCtrl == null)
                    {
                        this.msgCtrl = this.FindRequiredControl<MessageControl>("message");
                    }
                    return this.msgCtrl;
                }
            }

            public PlaceHolder MainHolder
            {
                get
                {
                    if (this.mainHolder == null)
                    {
                        this.mainHolder = this.FindRequiredControl<PlaceHolder>("mainHolder");
                    }
                    return this.mainHolder;
                }
            }

            public IButtonControl AddPolls
            {
                get
                {
                    if (this.addPolls == null)
                    {
                        this.addPolls = (IButtonControl)this.FindControl(typeof(IButtonControl), "addPolls", true);
                    }
                    return this.addPolls;
                }
            }

            public GridView Grid
            {
                get
                {
                    if (this.grid == null)
                    {
                        this.grid = this.FindRequiredControl<GridView>("pollsGrid");
                    }
                    return this.grid;
                }
            }

            public PlaceHolder WelcomeHolder
            {
                get
                {
                    if (this.welcomeHolder == null)
                    {
                        this.welcomeHolder = this.FindRequiredControl<PlaceHolder>("welcomeHolder");
                    }
                    return this.welcomeHolder;
                }
            }

            public IButtonControl CreatePoll
            {
                get
                {
                    if (this.createPoll == null)
                    {
                        // Looked up with false as the last argument, unlike addPolls and
                        // filterMessage; callers check CreatePoll for null before using it.
                        this.createPoll = (IButtonControl)this.FindControl(typeof(IButtonControl), "createPoll", false);
                    }
                    return this.createPoll;
                }
            }

            public ITextControl FilterMessage
            {
                get
                {
                    if (this.filterMessage == null)
                    {
                        this.filterMessage = (ITextControl)this.FindControl(typeof(ITextControl), "filterMessage", true);
                    }
                    return this.filterMessage;
                }
            }            
        }
        #endregion

        /// <summary>
        /// Fallback used when no template file exists; it instantiates nothing into the container.
        /// </summary>
        private class DefaultTemplate : ITemplate
        {
            #region ITemplate Members

            public void InstantiateIn(Control container)
            {}

            #endregion
        }
    }
}
