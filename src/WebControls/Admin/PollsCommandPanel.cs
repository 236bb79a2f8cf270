/*
 * Builds the command panel of the polls back end: links to the full poll list and to the
 * permissions view, and two commands that open the poll list filtered by the current user or by a
 * date range. InitializeControls wires the handlers and marks the link for the current view with
 * the "sel" CSS class. It also hides the permissions link from users without ChangePermissions
 * rights. A filter command turns a PollsQueryFilter into a URL-encoded string, keeps it in
 * FilterExpression and navigates the host to PollItemsView with a message. The host is taken
 * lazily from the control panel given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using Telerik.Cms.Web.UI;
using System.ComponentModel;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using Telerik.Web;
using Telerik.Polls.Security;
using Telerik.Security;
using System.Web;

namespace Telerik.Polls.WebControls.Admin
{
    public class PollsCommandPanel : ViewModeControl<PollsControlPanel>, ICommandPanel
    {

        public const string PollsCommandPanelTemplateName = "Telerik.Polls.Resources.ControlTemplates.Backend.CommandPanel.ascx";

        /// <summary>
        /// Holds the panel passed to the constructor, which ControlPanel returns and which serves
        /// as the fallback host.
        /// </summary>
        private IControlPanel controlPanel;

        [WebSysTemplate(PollsCommandPanelTemplateName, "PollsCommandPanel_Template_Desc", "/Polls/", false, "2009-01-15")]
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

        /// <summary>
        /// Initializes a new instance of the <see cref="PollsCommandPanel"/> class.
        /// </summary>
        public PollsCommandPanel(IControlPanel ctrlPnl)
        {
            controlPanel = ctrlPnl;
        }

        protected override string LayoutTemplateName
        {
            get { return PollsCommandPanelTemplateName; }
        }

        private PollsControlPanel host;
        public override PollsControlPanel Host
        {
            get
            {
                // An explicitly set host wins. Otherwise the control panel is used if it is a
                // PollsControlPanel, and if it is not, the getter returns null.
                if (host == null && (controlPanel is PollsControlPanel))
                {
                    host = (PollsControlPanel)this.controlPanel;
                }
                return host;
            }
            set
            {
                host = value;
            }
        }

        /// <summary>
        /// Gets the Web polls manager.
        /// </summary>
        /// <value>The manager.</value>
        protected PollManager Manager
        {
            get
            {
                return Host.Manager;
            }
        }

        /// <summary>
        /// Written by PollsViewCommand_Command just before navigation, and null until a filter
        /// command runs or the property is set.
        /// </summary>
        private string filterExpression;
        public virtual string FilterExpression
        {
            get
            {
                return filterExpression;
            }
            set
            {
                filterExpression = value;
            }
        }

        #region Controls

        protected virtual HyperLink AllPollsViewCommand
        {
            get { return this.Container.GetControl<HyperLink>("allPollsViewCommand", true); }
        }

        protected virtual LinkButton MyPollsViewCommand
        {
            get { return this.Container.GetControl<LinkButton>("myPollsViewCommand", true); }
        }

        protected virtual IButtonControl PollsByDateViewCommand
        {
            get { return this.Container.GetControl<IButtonControl>("pollsByDateViewCommand", true); }
        }

        protected virtual HyperLink PermissionsViewCommand
        {
            get { return this.Container.GetControl<HyperLink>("permissionsViewCommand", true); }
        }

        protected virtual CustomValidator DatesValidator
        {
            get { return this.Container.GetControl<CustomValidator>("dateValidator", true); }
        }

        protected virtual RadDatePicker FromDatePicker
        {
            get { return this.Container.GetControl<RadDatePicker>("fromDatePicker", true); }
        }

        protected virtual RadDatePicker ToDatePicker
        {
            get { return this.Container.GetControl<RadDatePicker>("toDatePicker", true); }
        }

        protected virtual HyperLink PollsByDate
        {
            get { return this.Container.GetControl<HyperLink>("pollsByDate", true); }
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Initializes the controls.
        /// </summary>
        /// <param name="viewContainer">The view container.</param>
        protected override void InitializeControls(System.Web.UI.Control viewContainer)
        {
            this.AllPollsViewCommand.NavigateUrl = this.CreateRootViewCommand(typeof(PollsControlPanel), typeof(PollItemsView), typeof(PollItemsList<PollItemsView>));
            this.MyPollsViewCommand.Command += new CommandEventHandler(PollsViewCommand_Command);
            this.PollsByDateViewCommand.Command += new CommandEventHandler(PollsViewCommand_Command);

            this.PermissionsViewCommand.NavigateUrl = this.CreateHostViewCommand<PermissionsView<PollsControlPanel>>();
            this.DatesValidator.ServerValidate += new ServerValidateEventHandler(DatesValidator_ServerValidate);

            // All five poll item view types count as the "all polls" view, so the link stays
            // highlighted while browsing, previewing, editing or creating items.
            if (Host.ViewModeType == typeof(PollItemsView)
                || Host.ViewModeType == typeof(PollItemNew)
                || Host.ViewModeType == typeof(PollItemPreview<PollItemsView>)
                || Host.ViewModeType == typeof(PollItemsList<PollItemsView>)
                || Host.ViewModeType == typeof(PollItemEdit<PollItemsView>))
            {
                this.AllPollsViewCommand.CssClass += " sel";
            }

            if (Host.ViewModeType == typeof(PermissionsView<PollsControlPanel>))
            {
                this.PermissionsViewCommand.CssClass += " sel";
            }

            // Runs after the highlighting above, so a filter found in the query string can move
            // "sel" off the all polls link.
            SetButtonCssClass(this.MyPollsViewCommand, "owner");
            SetButtonCssClass(this.PollsByDate, "startdate");

            // The security root is looked up by the host's provider name and cast to
            // GlobalPermissions. The link is shown only if the current user passes the
            // ChangePermissions check against it.
            GlobalPermission permission = new GlobalPermission((GlobalPermissions)PollManager.SecurityRoots[Host.ProviderName], Telerik.Security.Permissions.CrudRights.ChangePermissions);
            this.PermissionsViewCommand.Visible = permission.CheckDemand();
        }
        #endregion

        /// <summary>
        /// Sets the button CSS class.
        /// </summary>
        /// <param name="ctrl">The ctrl.</param>
        /// <param name="value">The value.</param>
        protected virtual void SetButtonCssClass(WebControl ctrl, string value)
        {
            // Only the query string is lowercased, so value must be passed in lowercase to match.
            string queryString = this.Page.Request.QueryString[ParameterKey];
            if (!string.IsNullOrEmpty(queryString))
            {
                if (queryString.ToLower().IndexOf(value) > -1)
                {
                    ctrl.CssClass += " sel";
                    string oldCssClass = this.AllPollsViewCommand.CssClass;
                    // Removes three characters starting at the first "sel" found, so "allPolls
                    // sel" becomes "allPolls ". On a later call there is no "sel" left, so nothing
                    // is removed.
                    int index = oldCssClass.IndexOf("sel");
                    if (index > -1)
                    {
                        oldCssClass = oldCssClass.Remove(index, 3);
                        this.AllPollsViewCommand.CssClass = oldCssClass;
                    }

                }
            }
        }

        private void DatesValidator_ServerValidate(object source, ServerValidateEventArgs args)
        {
            // Valid only when both dates are chosen and the end date is not earlier than the
            // start; equal dates pass.
            args.IsValid = ((ToDatePicker.SelectedDate != null && FromDatePicker.SelectedDate != null) && ToDatePicker.SelectedDate >= FromDatePicker.SelectedDate);
        }

        void PollsViewCommand_Command(object sender, CommandEventArgs e)
        {
            PollsQueryFilter filter = new PollsQueryFilter();
            string message = string.Empty;
            // Any other command name leaves the filter empty and the message blank, yet still
            // navigates.
            switch (e.CommandName)
            {
                case "PollsByDate":
                    // Repeats the validator's rule on the server so the filter is built only from
                    // a valid range. Otherwise the validator is flagged invalid and no navigation
                    // happens.
                    if (ToDatePicker.SelectedDate != null && FromDatePicker.SelectedDate != null && ToDatePicker.SelectedDate >= FromDatePicker.SelectedDate)
                    {
                        filter.StartDate = FromDatePicker.SelectedDate;
                        filter.EndDate = ToDatePicker.SelectedDate;
                        // Formats the message with the start and end dates as the resource text's
                        // first and second arguments.
                        message = string.Format(Resources.Messages.PollsByDate_Message, FromDatePicker.SelectedDate.Value, ToDatePicker.SelectedDate.Value);
                    }
                    else
                    {
                        DatesValidator.IsValid = false;
                        return;
                    }
                    break;
                case "MyPolls":
                    filter.Owner = UserManager.GetCurrentUserName();
                    message = Resources.Messages.MyPolls_Message;
                    break;
            }

            // The filter's string form is URL-encoded before it is kept in FilterExpression and
            // passed to NavigateHostCommand.
            this.filterExpression = HttpUtility.UrlEncode(filter.ToString());
            NavigateHostCommand<PollItemsView>(this.filterExpression, message);
        }

        #region ICommandPanel Members

        /// <summary>
        /// Gets the control panel.
        /// </summary>
        /// <value>The control panel.</value>
        public IControlPanel ControlPanel
        {
            get { return this.controlPanel; }
        }

        protected override string AdditionalTemplateKey
        {
            get
            {
                // Uses the host's provider name, whereas the other polls views use the manager's
                // provider name.
                return Host.ProviderName;
            }
        }

        /// <summary>
        /// Refreshes this instance.
        /// </summary>
        public void Refresh()
        {
            // Clearing ChildControlsCreated makes ASP.NET rebuild the child controls the next time
            // they are ensured.
            this.ChildControlsCreated = false;
        }

        #endregion
    }
}
