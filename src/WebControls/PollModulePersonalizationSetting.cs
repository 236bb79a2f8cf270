/*
 * Provides a settings panel for choosing the polls module's default provider. CreateChildControls
 * instantiates the layout template into a private container and fills its drop-down list with the
 * registered provider names. It then preselects the value stored under "defaultProvider" for
 * ModuleName. Clicking the save button writes the selected name back through SettingManager and
 * raises the base save notification with a confirmation text. The panel can become visible only to
 * users who pass a View check on a polls security root, and only when more than one provider
 * exists.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Telerik.Personalization;
using Telerik.Framework.Web;
using Telerik.Utilities;
using Telerik.Security.Permissions;
using Telerik.Cms.Web.UI;

namespace Telerik.Polls.WebControls
{
    /// <summary>
    /// Personalization panel to be used for managing the settings of the Polls module.
    /// </summary>
    public class PollModulePersonalizationSetting : PersonalizationSettingPanel
    {
        #region Private Fields

        /// <summary>
        /// This setting key is shared by the read in CreateChildControls and the write in
        /// SaveSettings, and both scope it by ModuleName.
        /// </summary>
        private const string DEFAULT_PROVIDER_SETTING_KEY = "defaultProvider";

        private string _moduleName = String.Empty;

        /// <summary>
        /// Created in CreateChildControls. SaveSettings reads the selection through it, so it is
        /// used only after the child controls exist.
        /// </summary>
        private PollModulePersonalizationSettingContainer _container;

        private ITemplate _layoutTemplate;
        [PersistenceMode(PersistenceMode.InnerProperty), DefaultValue(null), Browsable(false), TemplateContainer(typeof(PollModulePersonalizationSetting), BindingDirection.OneWay)]
        public virtual System.Web.UI.ITemplate LayoutTemplate
        {
            get
            {
                // An assigned template wins. Otherwise one is loaded once from the base
                // TemplatePath, with DefaultTemplate as the type argument, and then cached.
                if (_layoutTemplate == null)
                {
                    _layoutTemplate = ControlUtils.GetTemplate<DefaultTemplate>(base.TemplatePath);
                }
                return _layoutTemplate;
            }
            set
            {
                _layoutTemplate = value;
            }
        }
        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="PollModulePersonalizationSetting"/> class.
        /// </summary>
        public PollModulePersonalizationSetting()
        {
            base.SettingText = Resources.Messages.PollSettingsTitle;
        }
        #endregion

        #region Overrides

        /// <summary>
        /// When overridden in a derived class, determines whether the setting can be visible to the CurrentUser if the <see cref="P:Telerik.Personalization.BasePersonalizationSettingPanel.VisibilityRoles"/> are not neccessarily fulfilled.
        /// </summary>
        public override bool CanBecomeVisible
        {
            get
            {
                bool canEditModuleSettings = false;
                // Roots with no rights entries are skipped, and the first root whose View demand
                // passes ends the loop.
                foreach (Telerik.Security.Permissions.ISecured root in new PollModule().SecurityRoots.Values)
                {
                    Rights rights = root.GetRights();
                    if (rights.Keys.Count > 0)
                    {
                        Telerik.Security.Permissions.ApplicationPermission permission = new Telerik.Security.Permissions.ApplicationPermission(root, Telerik.Security.Permissions.CrudRights.View);
                        if (permission.CheckDemand())
                        {
                            canEditModuleSettings = true;
                            break;
                        }
                    }
                }

                // With only one provider there is nothing to choose, so the panel stays hidden
                // even for permitted users. Two providers and one passing root make it visible.
                return canEditModuleSettings && PollManager.Providers.Count > 1;
            }
        }

        /// <summary>
        /// Creates the child controls.
        /// </summary>
        protected override void CreateChildControls()
        {
            // Clearing first keeps a rebuild from adding a second container.
            this.Controls.Clear();

            using (CodeBenchmark.Start())
            {
                _container = new PollModulePersonalizationSettingContainer(this);
                // The template must supply a ListControl with ID ProviderDropDownList and a button
                // with ID SavePollButton, and the container looks them up when they are first
                // used.
                this.LayoutTemplate.InstantiateIn(_container);
                this.Controls.Add(_container);

                // Without a page only the template is instantiated: no providers are loaded and no
                // save handler is attached.
                if (this.Page != null)
                {
                    PollModulePersonalizationSetting.LoadProviders(_container.ProviderDropDownList);

                    string providerName = SettingManager.GetModuleValue<string>(DEFAULT_PROVIDER_SETTING_KEY, this.ModuleName);
                    if (!String.IsNullOrEmpty(providerName))
                    {
                        // A stored name that matches no listed provider leaves the list's default
                        // selection in place.
                        SelectListByValue(_container.ProviderDropDownList, providerName);
                    }

                    _container.SaveButton.Click += new EventHandler(SaveClicked);
                }
            }

        }

        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                return HtmlTextWriterTag.Div;
            }
        }

        #region Template

        /// <summary>
        /// Instantiates nothing; it serves only as the type argument to ControlUtils.GetTemplate.
        /// </summary>
        private class DefaultTemplate : ITemplate
        {
            public void InstantiateIn(Control container)
            {
            }
        }
        #endregion

        #endregion

        #region Event

        private void SaveSettings()
        {
            using (CodeBenchmark.Start())
            {
                // Save the type of results search
                SettingManager.SaveModuleValue<string>(DEFAULT_PROVIDER_SETTING_KEY, this.ModuleName, _container.ProviderDropDownList.SelectedItem.Value);
            }

            // The confirmation text goes to the base panel's save notification after the value has
            // been stored.
            base.RaiseSaveClicked(false, Resources.Messages.PollSettingsSaved);
        }

        private void SaveClicked(object sender, EventArgs e)
        {
            SaveSettings();
        }

        #endregion

        #region Utility

        private static void LoadProviders(ListControl list)
        {
            list.Items.Clear();
            foreach (var kv in PollManager.Providers)
            {
                // Each provider's name is both the text and the value, so the saved value is the
                // name that SelectListByValue later looks for.
                list.Items.Add(new ListItem(kv.Value.Name, kv.Value.Name));
            }
        }

        private static void SelectListByValue(ListControl list, string value)
        {
            ListItem item = list.Items.FindByValue(value);
            if (item != null)
            {
                // Selects by the index of the found item, and nothing changes when the value is
                // absent.
                list.SelectedIndex = list.Items.IndexOf(item);
            }
        }

        #endregion

        #region Properties

        internal string ModuleName
        {
            get
            {
                return this._moduleName;
            }
            set
            {
                this._moduleName = value;
            }
        }
        #endregion

        #region Container

        /// <summary>
        /// Fetches the template's controls on first access and caches them.
        /// </summary>
        private class PollModulePersonalizationSettingContainer : GenericContainer<PollModulePersonalizationSetting>
        {
            #region Controls

            private ListControl _ddlProvider;
            public ListControl ProviderDropDownList
            {
                get
                {
                    if (_ddlProvider == null)
                    {
                        _ddlProvider = base.FindRequiredControl<ListControl>("ProviderDropDownList");
                    }
                    return _ddlProvider;
                }
            }

            private IButtonControl _btnSave;
            public IButtonControl SaveButton
            {
                get
                {
                    if (_btnSave == null)
                    {
                        // The button is found as a WebControl and then cast, so it must be a
                        // WebControl that also implements IButtonControl, or the cast throws.
                        _btnSave = (IButtonControl)base.FindRequiredControl<WebControl>("SavePollButton");
                    }
                    return _btnSave;
                }
            }
            #endregion

            public PollModulePersonalizationSettingContainer(PollModulePersonalizationSetting owner)
                : base(owner)
            {
            }
        }
        #endregion
    }
}
