namespace Telerik.Polls.WebControls
{
    using System;
    using System.IO;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using Telerik.Cms.Web.UI;
    using Telerik.Polls.Resources;
    using Telerik.Security.WebControls;
    using Telerik.Personalization;

    /// <summary>
    /// The Telerik CMS control that is used to manage the RadPoll's permissions.
    /// </summary>
    public class PollsPermissions : CompositeControl
    {
        #region Fields

        /// <summary>
        /// Filled either by markup or, when still null at CreateChildControls, from TemplatePath or
        /// the provider's default template.
        /// </summary>
        ITemplate tmpPermissions;

        /// <summary>
        /// Created anew on every CreateChildControls, so it is null before child controls exist and
        /// OnLoad then skips clearing the message.
        /// </summary>
        PermissionsContainer cnt;
        /// <summary>
        /// Built lazily from ProviderName, so ProviderName must be set before the first access to
        /// Manager.
        /// </summary>
        PollManager manager;
        bool allowUpdate;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the template that will be used to render the control.
        /// </summary>
        /// <seealso cref="TemplatePath"/>
        /// <value>The template that will be used to render the control.</value>
        public ITemplate ItemTemplate 
        {
            get { return tmpPermissions; }
            set { tmpPermissions = value; }
        }

        /// <summary>
        /// Gets or sets the path to the template that will be used to render the control.
        /// </summary>
        public string TemplatePath
        {
            get
            {
                // An unset path reads as empty, which makes CreateChildControls fall back to the
                // provider's PermissionsTemplate.
                if (this.ViewState["templatePath"] == null) return string.Empty;
                return (string)this.ViewState["templatePath"];
            }
            set { this.ViewState["templatePath"] = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance can be modified.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance can be modified; otherwise, <c>false</c>.
        /// </value>
        public bool AllowUpdate
        {
            // Held in a field rather than ViewState, so it has to be set again on every request
            // before CreateChildControls runs.
            get { return allowUpdate; }
            set { allowUpdate = value; }
        }

        /// <summary>
        /// Gets or sets the provider name.
        /// </summary>
        /// <value>The provider name.</value>
        public string ProviderName
        {
            get 
            {
                // An unset value reads as an empty provider name, not null, when it is passed to
                // PollManager.
                string providerName = (string)this.ViewState["ProviderName"];
                
                if (providerName != null)
                    return providerName;
                
                return string.Empty;
            }
            set 
            {
                this.ViewState["ProviderName"] = value; 
            }
        }

        /// <summary>
        /// Gets the <see cref="PollManager"/> instance used internally by this object.
        /// </summary>
        /// <value>The Manager.</value>
        private PollManager Manager
        {
            get
            {
                // The manager is created once per control instance and cached, so a later change
                // to ProviderName does not affect it.
                if (manager == null)
                {
                    manager = new PollManager(this.ProviderName);
                }

                return manager;
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Overrides the OnLoad method and clears the message shown by the container.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"></see> object that contains the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Resets any message left from a previous postback; the Updated handler may set a new
            // one later in the request.
            if (cnt != null)
            {
                cnt.ShowMessage(string.Empty, MessageMode.None);
            }
        }


        /// <summary>
        /// Overriden to make instantiantion of the control's template and controls.
        /// </summary>
        protected override void CreateChildControls()
        {
            // The container is created before the template so the template's controls are
            // instantiated into it and can be found by ID.
            cnt = new PermissionsContainer(this);

            if (tmpPermissions == null)
            {
                if (this.Page != null)
                {
                    // An explicit TemplatePath wins; otherwise the provider's permissions template
                    // is used.
                    string template = string.IsNullOrEmpty(this.TemplatePath) ? Manager.Provider.PermissionsTemplate : this.TemplatePath;

                    // A missing template file is not an error: an empty template is used instead,
                    // and PermissionSet lookup then fails as a required control.
                    if (File.Exists(this.Page.MapPath(template)))
                    {
                        tmpPermissions = this.Page.LoadTemplate(template);
                    }
                    else
                    {
                        tmpPermissions = new DefaultTemplate();
                    }
                }
            }

            // A template assigned from markup or code, or loaded by an earlier call, is
            // instantiated into the new container too.
            tmpPermissions.InstantiateIn(cnt);

            if (cnt.FaqSection != null)
            {
                // The FAQ block is shown unless the global "showFaq" setting says otherwise; it
                // defaults to true when unset.
                cnt.FaqSection.Visible = PersonalizationManager.DefaultInstance.GetGlobalValue<bool>("showFaq", true);
            }

            // The container is added before PermissionSet is used so that its controls are part of
            // the page tree.
            Controls.Add(cnt);
            
            // PermissionSet is a required control, so a template without one fails here rather
            // than rendering silently.
            cnt.PermissionSet.Item = Manager.Permissions;
            // With AllowUpdate false the permissions are shown read-only.
            cnt.PermissionSet.Enabled = this.AllowUpdate;
            cnt.PermissionSet.Updated += new EventHandler(PermissionSet_Updated);
        }

        /// <summary>
        /// Handles the Updated event of the PermissionSet instance.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void PermissionSet_Updated(object sender, EventArgs e)
        {
            // Shown only after a successful save; OnLoad has already cleared the previous message.
            cnt.ShowMessage(Messages.PermissionsSavedS, MessageMode.None);
        }
        
        #endregion

        #region Nested Types

        /// <summary>
        /// Used when no template file exists; it adds nothing to the container.
        /// </summary>
        private class DefaultTemplate : ITemplate
        {
            /// <summary>
            /// When implemented by a class, defines the <see cref="T:System.Web.UI.Control"></see> object that child controls and templates belong to. These child controls are in turn defined within an inline template.
            /// </summary>
            /// <param name="container">The <see cref="T:System.Web.UI.Control"></see> object to contain the instances of controls from the inline template.</param>
            public void InstantiateIn(Control container) { }
        }

        /// <summary>
        /// Finds the template's controls on demand and caches the first result.
        /// </summary>
        private class PermissionsContainer : GenericContainer<PollsPermissions>
        {
            private PermissionSet permissionSet;
            private HtmlGenericControl faqSection;

            /// <summary>
            /// Initializes a new instance of the <see cref="PermissionsContainer"/> class.
            /// </summary>
            /// <param name="owner">The owner.</param>
            public PermissionsContainer(PollsPermissions owner) : base(owner) { }

            /// <summary>
            /// Gets the permission set.
            /// </summary>
            /// <value>The permission set.</value>
            public PermissionSet PermissionSet
            {
                get
                {
                    if (permissionSet == null)
                    {
                        permissionSet = FindRequiredControl<PermissionSet>();
                    }

                    return permissionSet;
                }
            }

            /// <summary>
            /// Gets the FAQ section control.
            /// </summary>
            /// <value>The FAQ section.</value>
            public HtmlGenericControl FaqSection
            {
                get
                {
                    if (faqSection == null)
                    {
                        // Optional, so templates without a "divFaq" element yield null and the FAQ
                        // step is skipped.
                        faqSection = FindOptionalControl<HtmlGenericControl>("divFaq");
                    }

                    return faqSection;
                }
            }
        }
        #endregion
    }
}
