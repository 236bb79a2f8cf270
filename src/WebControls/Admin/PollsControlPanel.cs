#region using directives

using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Caching;
using System.Web.SessionState;
using System.Xml.Serialization;
using Telerik.Cms.Web.UI.Backend;
using Telerik.Polls;
using Telerik.Polls.Resources;
using Telerik.Polls.Security;
using Telerik.Web;
using Telerik.Security;
using Telerik.Security.Permissions;
using System.Web.UI.WebControls;

#endregion
namespace Telerik.Polls.WebControls.Admin
{
    /// <summary>
    /// The control panel showing all available polls and some controls for
    /// performing actions on them
    /// </summary>
    public class PollsControlPanel : ProviderControlPanel<PollsControlPanel>
    {
        #region Constructors/Destructor

        /// <summary>
        /// The parameterless constructor turns off automatic view commands; the views come only
        /// from CreateViews.
        /// </summary>
        public PollsControlPanel()
            : base(false)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="PollsControlPanel"/> class.
        /// </summary>
        /// <param name="autoGenerateViewCommands">if set to <c>true</c> adds view commands for all the views by default.</param>
        public PollsControlPanel(bool autoGenerateViewCommands)
            : base(autoGenerateViewCommands)
        {
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the provider selector panel title.
        /// </summary>
        /// <value>The provider selector panel title.</value>
        public override string ProviderSelectorPanelTitle
        {
            get
            {
                // An empty or unset title falls back to the localized module title.
                if (string.IsNullOrEmpty(base.ProviderSelectorPanelTitle))
                {
                    return Messages.CommandPanel_Title;
                }
                else
                    return base.ProviderSelectorPanelTitle;
            }
            set
            {
                base.ProviderSelectorPanelTitle = value;
            }
        }

        private PollManager manager;
        /// <summary>
        /// Gets the manager.
        /// </summary>
        public virtual PollManager Manager
        {
            get
            {
                if (this.manager == null)
                {
                    // The manager is created lazily for the current ProviderName. Refresh clears
                    // it, so a change of provider gets a new manager.
                    this.manager = new PollManager(this.ProviderName);
                }
                return this.manager;
            }
        }

        /// <summary>
        /// Gets the control panel title.
        /// </summary>
        public override string Title
        {
            get
            {
                return Messages.ModuleTitle;
            }
            set
            {
                base.Title = value;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Restores the saved control state of the control.
        /// </summary>
        /// <param name="savedState">An <see cref="T:System.Object"></see> that represents the control's state to be restored.</param>
        protected override void LoadControlState(object savedState)
        {
            // The saved state is a one-element array whose slot 0 holds the base state, matching
            // SaveControlState. A null state restores nothing, including the base state.
            if (savedState != null)
            {
                object[] controlStateArray = (object[])savedState;
                base.LoadControlState(controlStateArray[0]);
            }
        }

        /// <summary>
        /// Saves the control state of the control.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.Object"></see> that contains the control's current state.
        /// </returns>
        protected override object SaveControlState()
        {
            object[] controlStateArray = new object[1];

            controlStateArray[0] = base.SaveControlState();

            return controlStateArray;
        }
        protected override void CreateViews()
        {
            // "all" and "globalPerm" are the view keys for the polls list and the permissions
            // view.
            base.AddView<PollItemsView>(null, "AllPolls", "CommandPanel_PollItems_Desc", "all", Messages.ResourceManager);
            base.AddView<PermissionsView<PollsControlPanel>>(null, "Permissions", "CommandPanel_Permissions_Desc", "globalPerm", Messages.ResourceManager);
        }
        
        protected override void CreateCustomCommandPanels(string viewMode, List<ICommandPanel> list)
        {
            list.Add(new PollsCommandPanel(this));
        }
        #region Helpers
        protected override string GetDefaultProviderName()
        {
            // The module's default provider (the personalized one, else the configured one) is
            // offered only to users with the View right on it. Otherwise the empty string means
            // no default.
            string defaultProvider = new PollManager().DefaultProvider;
            GlobalPermission gPerms = new GlobalPermission((GlobalPermissions)PollManager.SecurityRoots[defaultProvider], CrudRights.View);
            if (gPerms.CheckDemand())
                return defaultProvider;
            return string.Empty;
        }
        protected override string[] GetProviderNames()
        {
            // Only providers the current user may view are listed. The result can be empty.
            List<string> providers = new List<string>(PollManager.Providers.Count);
            GlobalPermission gPerms;
            foreach (PollsProvider prov in PollManager.Providers.Values)
            {
                gPerms = new GlobalPermission((GlobalPermissions)PollManager.SecurityRoots[prov.Name], CrudRights.View);
                if (gPerms.CheckDemand())
                    providers.Add(prov.Name);
            }
            return providers.ToArray();
        }

        #endregion
        public override void Refresh()
        {
            base.Refresh();
            // Drops the cached manager so the next access binds to the provider that is current
            // after refresh.
            this.manager = null;
        }


        #endregion
    }
}
