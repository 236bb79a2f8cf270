/*
 * Shows and edits the global permissions of the polls provider in use, inside a template loaded
 * from an embedded resource unless LayoutTemplatePath is set. InitializeControls binds the
 * PermissionSet control to the manager's permission set and enables it only for users who pass a
 * ChangePermissions check. It also hides the FAQ column when the personalization setting asks for
 * it. Saving goes through the Updating handler, which demands ChangePermissions and stores a
 * success text that OnPreRender later pushes into the message control.
 */
using System;
using Telerik.Cms.Web.UI;

using Telerik.Security;
using System.Web.UI.WebControls;
using Telerik.Polls.Security;
using Telerik.Security.WebControls;
using Telerik.Polls.Resources;
using Telerik.Personalization;
using System.Web.UI.HtmlControls;
using System.ComponentModel;

using Telerik.Security.Permissions;

namespace Telerik.Polls.WebControls.Admin
{
    internal class PermissionsView<THost> : ViewModeControl<THost> where THost : PollsControlPanel
    {
        #region Construction

        /// <summary>
        /// The resource path used to get the control template
        /// </summary>
        public const string PermissionsTemplateName = "Telerik.Polls.Resources.ControlTemplates.Backend.PermissionsView.ascx";

        /// <summary>
        /// Resource file name for this view's messages. Nothing in the module reads it.
        /// </summary>
        public const string PermissionsLocalizationFile = "Telerik.Polls.Resources.Messages.resx";

        #endregion

        #region Properties

        protected override string LayoutTemplateName
        {
            get { return PermissionsTemplateName; }
        }

        /// <summary>
        /// Has no default and stays null until a path is assigned.
        /// </summary>
        private string layoutTemplatePath;
        /// <summary>
        /// Gets or sets the layout template's virtual path. If set - overrides the embedded template.
        /// </summary>
        /// <value>The layout template path.</value>
        [WebSysTemplate(PermissionsTemplateName, "PermissionsView_Template_Desc", "/Polls/", false, "2009-01-15")]
        public override string LayoutTemplatePath
        {
            get { return this.layoutTemplatePath; }
            set { this.layoutTemplatePath = value; }
        }

        protected PermissionSet PermSet
        {
            get
            {
                return this.Container.GetControl<PermissionSet>("PermissionSet1", true);
            }
        }

        protected Telerik.Cms.Web.UI.MessageControl MessageControl
        {
            get 
            { 
                return Container.GetControl<Telerik.Cms.Web.UI.MessageControl>("message", true);  
            }
        }


        protected HtmlGenericControl FaqSection
        {
            get
            {
                return this.Container.GetControl<HtmlGenericControl>("divFaq", false);
            }
        }

        protected HtmlGenericControl WorkAreaSection
        {
            get
            {
                return this.Container.GetControl<HtmlGenericControl>("divWorkArea", false);
            }
        }
        #endregion

        #region Overrides

        protected override void InitializeControls(System.Web.UI.Control viewContainer)
        {
            // Built before anything else so that its check can decide, at the end, whether the
            // permission editor is enabled.
            GlobalPermission permission = GetPermission(Telerik.Security.Permissions.CrudRights.ChangePermissions);
            // Attached on every call of InitializeControls, so each save of the permission set
            // first runs PermSet_Updating.
            PermSet.Updating += new CancelEventHandler(PermSet_Updating);
            

            if (FaqSection != null)
            {
                // Defaults to true, so the FAQ stays shown when no global value is stored.
                bool showFaq = PersonalizationManager.DefaultInstance.GetGlobalValue<bool>("showFaq", true);
                FaqSection.Visible = showFaq;

                if (!showFaq && WorkAreaSection != null)
                {
                    // The Contains check keeps "noInfoColumn" from being appended twice. A
                    // work-area div without a class attribute starts from no classes.
                    string layoutClasses = WorkAreaSection.Attributes["class"] ?? string.Empty;
                    if (!layoutClasses.Contains("noInfoColumn"))
                    {
                        // For example, a class of "workArea" becomes "workArea noInfoColumn".
                        layoutClasses += " noInfoColumn";
                    }
                    WorkAreaSection.Attributes["class"] = layoutClasses;
                }
            }

            // Item receives the manager's GlobalPermissions, and PermSet_Updating casts it back to
            // that type when saving.
            PermSet.Item = GetPermissions();
            PermSet.Enabled = permission.CheckDemand();
        }

        protected override void OnPreRender(EventArgs e)
        {
            // The message is set only by PermSet_Updating, so it appears only after a save.
            // Without a container there is no message control to fill.
            if (!string.IsNullOrEmpty(message) && this.Container != null)
            {
                MessageControl.Message = message;
                MessageControl.Mode = messageMode;
            }           
            base.OnPreRender(e);
        }

        /// <summary>
        /// These are virtual, so a derived view can point both the editor's data and the
        /// ChangePermissions check at another permission source.
        /// </summary>
        protected virtual GlobalPermissions GetPermissions()
        {
            return Host.Manager.Permissions;
        }

        protected virtual GlobalPermission GetPermission()
        {
            return Host.Manager.GetPermission();
        }

        protected virtual GlobalPermission GetPermission(int requestRights)
        {
            return Host.Manager.GetPermission(requestRights);
        }

        private string message;
        private MessageMode messageMode;

        protected void PermSet_Updating(object sender, CancelEventArgs e)
        {
            GlobalPermission permission = new GlobalPermission((GlobalPermissions)PermSet.Item, CrudRights.ChangePermissions);
            // The demand is made against the permission set being saved, not the one checked at
            // initialization.
            permission.Demand();

            message = Messages.PermissionsSavedS;         
        }

        protected override string AdditionalTemplateKey
        {
            get
            {
                return Host.Manager.Provider.Name;
            }
        }
        #endregion
    }
}
