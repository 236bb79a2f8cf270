/*
 * Builds the command bar of a polls control panel from a user-control template and turns its
 * button clicks into poll list filters. CreateChildControls loads the template from
 * ItemTemplatePath, or from the provider's command template when that is empty, into a
 * CommandPanelContainer, then wires the container's buttons and validator to the handlers. Each
 * handler first resolves the owning ControlPanel through BindToPanel, builds a PollsQueryFilter
 * (by owner, by date range or with no criteria), assigns it to the panel's FilterQuery and calls
 * ListPolls with a heading. The clicked control is then marked with the "sel" CSS class while the
 * others are cleared. The handlers read child controls through the container, so they rely on
 * CreateChildControls having run first.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Telerik.Web;
using Telerik.Framework.Web;
using Telerik.Polls.Resources;
using Telerik.Security;
using Telerik.Web.UI;
using Telerik.Cms.Web.UI;
using System.IO;

namespace Telerik.Polls.WebControls
{
    public class CommandPanel : CommandPanelBase
    {
        /// <summary>
        /// Filled by the ControlPanel setter, or by BindToPanel from the base class's panel on the
        /// first command.
        /// </summary>
        private ControlPanel ctrlPnl;
        /// <summary>
        /// Created in CreateChildControls; every handler and ChangeButtonCssClass read child
        /// controls through it.
        /// </summary>
        private CommandPanelContainer cnt;
        private ITemplate itemTemplate;
        private PollManager manager;

        /// <summary>
        /// The panel goes only to the base class; ctrlPnl stays null until the ControlPanel setter
        /// or BindToPanel fills it.
        /// </summary>
        public CommandPanel(ControlPanel panel) : base((IControlPanel)panel)
        {
            
        }

        public ControlPanel ControlPanel
        {
            set { ctrlPnl = value; }
            get { return ctrlPnl; }
        }

        /// <summary>
        /// Kept in ViewState so it survives postbacks; an unset value reads as empty, which makes
        /// CreateChildControls use the provider's command template.
        /// </summary>
        public string ItemTemplatePath
        {
            set
            { this.ViewState["itemTemplatePath"] = value; }
            get
            {
                if (this.ViewState["itemTemplatePath"] == null)
                    return string.Empty;
                else
                    return (string)this.ViewState["itemTemplatePath"];
            }
        }

        public ITemplate ItemTemplate
        {
            get
            {
                return itemTemplate;
            }
            set
            {
                itemTemplate = value;
            }
        }

        /// <summary>
        /// Created on first use with the parameterless constructor; here it only supplies the
        /// provider's CommandTemplate path.
        /// </summary>
        private PollManager Manager
        {
            get
            {
                if (manager == null)
                {
                    manager = new PollManager();
                }

                return manager;
            }
        }
        /// <summary>
        /// Left empty, together with RenderEndTag, so no wrapping element is written around the
        /// template markup.
        /// </summary>
        public override void RenderBeginTag(HtmlTextWriter writer)
        {
        }

        public override void RenderEndTag(HtmlTextWriter writer)
        {
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        /// <summary>
        /// A template assigned in code takes precedence; a path is resolved only when itemTemplate
        /// is null and the control is on a page.
        /// </summary>
        protected override void CreateChildControls()
        {
            this.cnt = new CommandPanelContainer(this);

            if (this.itemTemplate == null)
            {
                if (this.Page != null)
                {
                    // With ItemTemplatePath unset, the path comes from
                    // Manager.Provider.CommandTemplate.
                    string path = string.IsNullOrEmpty(ItemTemplatePath) ? Manager.Provider.CommandTemplate : this.ItemTemplatePath;

                    // The path is mapped to a physical file and checked for existence; if no file
                    // is found there, DefaultTemplate is used instead.
                    if (File.Exists(this.Page.MapPath(path)))
                        this.itemTemplate = this.Page.LoadTemplate(path);
                    else
                        this.itemTemplate = new DefaultTemplate();
                }
            }

            // A template set in code is instantiated too. If Page is null and no template was
            // set, itemTemplate is still null at this point.
            this.itemTemplate.InstantiateIn(this.cnt);

            // Both list buttons share one handler, which tells them apart by CommandName
            // ("MyPolls" or "AllPolls").
            this.cnt.MyPolls.Command += new CommandEventHandler(this.Polls_Command);
            this.cnt.AllPolls.Command += new CommandEventHandler(this.Polls_Command);

            // All polls is the initial view, so its link starts out selected; an image button here
            // gets no CSS class.
            if (this.cnt.AllPolls is LinkButton)
            {
                (this.cnt.AllPolls as LinkButton).CssClass = "sel";
            }

            this.cnt.ShowButton.Command += new CommandEventHandler(this.showPollsByDate_Command);
            this.cnt.DatesValidator.ServerValidate += new ServerValidateEventHandler(this.validator_ServerValidate);

            // The container's getters return null when a control is not found, so the template has
            // to supply each of these IDs before its events can be wired.
            this.cnt.PermissionsButton.Command += new CommandEventHandler(PermissionsButton_Command);

            // The container is added only after its children have been found and wired.
            this.Controls.Add(this.cnt);
        }

        /// <summary>
        /// Binds the panel, has it build its permissions controls, and then highlights the clicked
        /// button.
        /// </summary>
        private void PermissionsButton_Command(object sender, CommandEventArgs e)
        {
            BindToPanel();
            this.ctrlPnl.CreatePermissionsControls();
            this.ChangeButtonCssClass(sender);
        }

        private void validator_ServerValidate(object source, ServerValidateEventArgs args)
        {
            // Equal dates are valid, so a single-day range passes.
            args.IsValid = this.cnt.ToDatePicker.SelectedDate >= this.cnt.FromDatePicker.SelectedDate;
        }

        private void showPollsByDate_Command(object sender, CommandEventArgs e)
        {            
            // The date link is marked selected, and the null sender clears every link button.
            ChangeButtonCssClass(null, true);

            // The check is repeated here because the command runs whether or not the page
            // validated; a failed check marks the validator invalid so that its message shows.
            if (this.cnt.ToDatePicker.SelectedDate >= this.cnt.FromDatePicker.SelectedDate)
            {
                this.BindToPanel();

                PollsQueryFilter query = new PollsQueryFilter();
                query.StartDate = this.cnt.FromDatePicker.SelectedDate;
                query.EndDate = this.cnt.ToDatePicker.SelectedDate;
                this.ctrlPnl.FilterQuery = query;
                // The from and to dates are passed as the first two format arguments of the
                // heading message.
                this.ctrlPnl.ListPolls(string.Format(Messages.PollsByDate_Message, this.cnt.FromDatePicker.SelectedDate, this.cnt.ToDatePicker.SelectedDate));
            }
            else
            {
                this.cnt.DatesValidator.IsValid = false;
            }
        }

        /// <summary>
        /// A fresh filter starts with no criteria, which is what AllPolls lists; MyPolls narrows it
        /// to the current user's name. Any other command name leaves the panel's filter unchanged
        /// and only updates the highlighting.
        /// </summary>
        private void Polls_Command(object sender, CommandEventArgs e)
        {
            PollsQueryFilter query = new PollsQueryFilter();

            this.BindToPanel();

            switch (e.CommandName)
            {
                case "MyPolls":
                    query.Owner = UserManager.GetCurrentUserName();
                    this.ctrlPnl.FilterQuery = query;
                    this.ctrlPnl.ListPolls(Messages.MyPolls_Message);
                    break;
                case "AllPolls":
                    this.ctrlPnl.FilterQuery = query;
                    this.ctrlPnl.ListPolls(string.Empty);
                    break;
            }

            ChangeButtonCssClass(sender);
        }

        private void ChangeButtonCssClass(object obj)
        {
            ChangeButtonCssClass(obj, false);
        }

        /// <summary>
        /// Only the direct children of the container's first child, which is the root of the
        /// instantiated template, are checked, so link buttons nested deeper keep their class. For
        /// example, a click on allPolls gives it "sel", clears myPolls and clears pollsByDate when
        /// isPollsByDate is false.
        /// </summary>
        private void ChangeButtonCssClass(object obj, bool isPollsByDate)
        {
            if (isPollsByDate)
                this.cnt.PollsByDate.CssClass = "sel";
            else
                this.cnt.PollsByDate.CssClass = "";

            foreach (Control button in this.cnt.Controls[0].Controls)
            {
                if (button is LinkButton)
                {
                    LinkButton btn = (LinkButton)button;

                    // A non-null sender is the clicked button, of whatever type.
                    if (obj != null && btn.ID == ((Control)obj).ID)
                        btn.CssClass = "sel";
                    else
                        btn.CssClass = "";
                }
            }
        }

        /// <summary>
        /// Reads the base class's panel once and casts it; if that panel is not a ControlPanel, the
        /// cast throws InvalidCastException.
        /// </summary>
        private void BindToPanel()
        {
            if (this.ctrlPnl == null)
                this.ctrlPnl = (ControlPanel)base.ControlPanel;
        }

        /// <summary>
        /// Each getter searches the template by a fixed ID and caches what it finds; a null result
        /// is searched again on the next access.
        /// </summary>
        private class CommandPanelContainer : GenericContainer<CommandPanel>
        {

            private IButtonControl myPolls; //instead of LinkButton uses IButtonControl due to Ajax support.
            private IButtonControl allPolls; //because there it#s not enough to use LinkButton anymore, since there are cases when it is replaced with ImageButton.
            private RadDatePicker fromDatePicker;
            private RadDatePicker toDatePicker;
            private System.Web.UI.WebControls.CustomValidator datesValidator;
            private IButtonControl btnShow; //due to Ajax support no longer LinkButton.
            private IButtonControl btnPerms;
            private HyperLink pollsByDate;

            public CommandPanelContainer(CommandPanel owner) : base(owner) { }

            public IButtonControl MyPolls
            {
                get
                {
                    if (myPolls == null) {
                        myPolls = (IButtonControl) base.FindControl(typeof(IButtonControl), "myPolls", true);
                    }

                    return myPolls;
                }
            }

            public IButtonControl AllPolls
            {
                get
                {
                    if (allPolls == null) {
                        allPolls = (IButtonControl) base.FindControl(typeof(IButtonControl),"allPolls", true);
                    }

                    return allPolls;
                }
            }
            
            public IButtonControl ShowButton
            {
                get
                {
                    if (btnShow == null) {
                        this.btnShow = (IButtonControl) base.FindControl(typeof(IButtonControl),"btnShow", true);
                    }

                    return btnShow;
                }
            }

            public RadDatePicker FromDatePicker
            {
                get 
                {
                    if (this.fromDatePicker == null)
                    {
                        this.fromDatePicker = base.FindRequiredControl<RadDatePicker>("fromDatePicker");
                    }

                    return fromDatePicker;
                }
            }

            public RadDatePicker ToDatePicker
            {
                get 
                {
                    if (this.toDatePicker == null)
                    {
                        this.toDatePicker = base.FindRequiredControl<RadDatePicker>("toDatePicker");
                    }

                    return toDatePicker;
                }
            }

            public System.Web.UI.WebControls.CustomValidator DatesValidator
            {
                get 
                {
                    if (datesValidator == null)
                    {
                        // The template must use the ID "dateValidator" for this control, which
                        // differs from the property name.
                        datesValidator = base.FindRequiredControl<CustomValidator>("dateValidator");
                    }

                    return datesValidator;
                }
            }

            public IButtonControl PermissionsButton
            {
                get
                {
                    if (btnPerms == null) {
                        btnPerms = (IButtonControl) FindControl(typeof(IButtonControl), "btnPerms", true);
                    }

                    return btnPerms;
                }
            }

            public HyperLink PollsByDate
            {
                get
                {
                    if(pollsByDate == null)
                    {
                        pollsByDate = (HyperLink) base.FindControl(typeof(HyperLink), "pollsByDate", true);
                    }

                    return pollsByDate;
                }
            }
        }

        private class DefaultTemplate : ITemplate
        {
            #region ITemplate Members

            public void InstantiateIn(Control container)
            {
                throw new Exception("The method or operation is not implemented.");
            }

            #endregion
        }

    }
    

}
