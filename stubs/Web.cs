// Stand-in for the host CMS's module model: modules, toolbox items, control panels and their
// command panels, as the host hands them to a module.
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Security.Permissions;

namespace Telerik.Web
{
    public interface IToolboxItem
    {
        string DisplayName { get; }

        string Description { get; }

        Type ControlType { get; }
    }

    /// <summary>
    /// An item of the page editor's toolbox: dropping it creates a control of its type.
    /// </summary>
    public class ToolboxItem : IToolboxItem
    {
        private readonly Type controlType;

        public ToolboxItem(Type controlType)
        {
            this.controlType = controlType;
        }

        public string DisplayName { get; set; }

        public string Description { get; set; }

        public Type ControlType
        {
            get { return this.controlType; }
        }
    }

    public interface IControlPanelCommand
    {
    }

    public interface IControlPanel
    {
        string Title { get; }

        /// <summary>
        /// The command panels the host shows beside the control panel.
        /// </summary>
        ICommandPanel[] CommandPanels { get; }
    }

    public interface ICommandPanel
    {
        IControlPanel ControlPanel { get; }

        void Refresh();
    }

    /// <summary>
    /// A module the host loads, with its controls, control panel and security roots.
    /// </summary>
    public abstract class SecuredModule
    {
        public abstract string Name { get; }

        public abstract string Title { get; }

        public abstract string Description { get; }

        public abstract IList<IToolboxItem> Controls { get; }

        public abstract Control CreateControlPanel(TemplateControl parent);

        public abstract IControlPanelCommand[] CreateToolBoxControls(TemplateControl parent);

        public abstract ISecured SecurityRoot { get; }

        public abstract IDictionary<string, ISecured> SecurityRoots { get; }
    }

    /// <summary>
    /// A module's main panel; the host shows its command panels beside it.
    /// </summary>
    public abstract class ControlPanelBase : CompositeControl, IControlPanel
    {
        protected string tlt;
        protected ICommandPanel[] commandPnls;

        public virtual string Title
        {
            get { return this.tlt; }
        }

        public ICommandPanel[] CommandPanels
        {
            get { return this.commandPnls ?? new ICommandPanel[0]; }
        }

        protected override ControlCollection CreateControlCollection()
        {
            return new ScreenCollection(this);
        }

        /// <summary>
        /// Mono restores control state by the order in which controls registered for it, not by
        /// their ids: the controls of a screen the panel clears give up their registrations, so the
        /// next screen does not get their state.
        /// </summary>
        private sealed class ScreenCollection : ControlCollection
        {
            public ScreenCollection(ControlPanelBase owner) : base(owner) { }

            public override void Clear()
            {
                Page page = this.Owner.Page;
                if (page != null && this.Count > 0)
                {
                    foreach (Control control in this)
                        Unregister(page, control);
                    ((ControlPanelBase)this.Owner).ClearChildControlState();
                }
                base.Clear();
            }

            private static void Unregister(Page page, Control control)
            {
                page.UnregisterRequiresControlState(control);
                if (control.HasControls())
                    foreach (Control child in control.Controls)
                        Unregister(page, child);
            }
        }
    }

    /// <summary>
    /// A panel of commands beside a control panel.
    /// </summary>
    public abstract class CommandPanelBase : CompositeControl, ICommandPanel
    {
        private readonly IControlPanel controlPanel;

        protected CommandPanelBase(IControlPanel controlPanel)
        {
            this.controlPanel = controlPanel;
        }

        public IControlPanel ControlPanel
        {
            get { return this.controlPanel; }
        }

        public virtual void Refresh()
        {
            this.ChildControlsCreated = false;
        }
    }
}
