// Stand-in for the host CMS's provider-aware control panel: the provider comes from the URL, else
// the module's default; the panel shows a provider switch, its command panels, the message of the
// last command and its views.
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Telerik.Web;

namespace Telerik.Cms.Web.UI.Backend
{
    public abstract class ProviderControlPanel<THost> : ViewModeControl<THost>, IControlPanel where THost : Control
    {
        private readonly List<ICommandPanel> commandPanels = new List<ICommandPanel>();
        private string providerName;

        /// <summary>
        /// The views are reached through the module's own commands; no view commands are generated.
        /// </summary>
        protected ProviderControlPanel(bool autoGenerateViewCommands)
        {
        }

        public virtual string ProviderSelectorPanelTitle { get; set; }

        /// <summary>
        /// The provider named in the URL, else the default one.
        /// </summary>
        public string ProviderName
        {
            get
            {
                if (this.providerName == null)
                {
                    string name = this.Page == null ? null : this.Page.Request.QueryString[ProviderKey];
                    this.providerName = string.IsNullOrEmpty(name) ? this.GetDefaultProviderName() : name;
                }
                return this.providerName;
            }
        }

        public ICommandPanel[] CommandPanels
        {
            get { return this.commandPanels.ToArray(); }
        }

        protected abstract string GetDefaultProviderName();

        protected abstract string[] GetProviderNames();

        protected virtual void CreateCustomCommandPanels(string viewMode, List<ICommandPanel> list)
        {
        }

        public virtual void Refresh()
        {
            this.providerName = null;
            this.ChildControlsCreated = false;
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            var side = new Panel { CssClass = "commandPanels" };
            side.Controls.Add(new HtmlGenericControl("h3") { InnerText = this.ProviderSelectorPanelTitle });
            var providers = new BulletedList { DisplayMode = BulletedListDisplayMode.HyperLink, CssClass = "providers" };
            foreach (string name in this.GetProviderNames())
            {
                var item = new ListItem(name, this.Page.Request.Path + "?" + ProviderKey + "=" + HttpUtility.UrlEncode(name));
                if (name == this.ProviderName)
                    item.Attributes["class"] = "sel";
                providers.Items.Add(item);
            }
            side.Controls.Add(providers);

            this.commandPanels.Clear();
            this.CreateCustomCommandPanels(this.ViewModeType == null ? null : this.ViewModeType.Name, this.commandPanels);
            foreach (ICommandPanel panel in this.commandPanels)
                side.Controls.Add((Control)panel);
            this.Controls.AddAt(0, side);

            var heading = new HtmlGenericControl("h1") { InnerText = this.Title };
            this.Controls.AddAt(1, heading);
            string message = this.Page.Request.QueryString[MessageKey];
            if (!string.IsNullOrEmpty(message))
                this.Controls.AddAt(2, new MessageControl { ID = "commandMessage", Message = message });
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // The heading names the view shown deepest down, when it has a title of its own.
            Control view = this;
            string title = null;
            while (view is IViewModeControl && ((IViewModeControl)view).CurrentView != null)
            {
                view = ((IViewModeControl)view).CurrentView;
                if (view is IViewModeControl && !string.IsNullOrEmpty(((IViewModeControl)view).Title))
                    title = ((IViewModeControl)view).Title;
            }
            if (title != null)
                this.Controls[1].Controls.Add(new LiteralControl(" &gt; " + HttpUtility.HtmlEncode(title)));
            base.Render(writer);
        }
    }
}
