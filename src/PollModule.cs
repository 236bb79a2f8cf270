/*
 * Registers the polls module with the host: a fixed name, resource-based title and description,
 * one toolbox item, the polls control panel and no toolbox commands. Security lookups share
 * PollManager's per-provider permission table, and the personalization panel takes its order and
 * template from the polls config section.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.UI;

using Telerik.Polls.WebControls;
using Telerik.Polls.WebControls.Admin;
using Telerik.Personalization;
using Telerik.Security.Permissions;
using Telerik.Security;
using Telerik.Web;

namespace Telerik.Polls
{
    public class PollModule : SecuredModule, IPersonalizedModule
    {
        public override string Name
        {
            get
            {
                return "poll";
            }
        }

        public override string Title
        {
            get { return Resources.Messages.ModuleTitle; }
        }

        public override string Description
        {
            get { return Resources.Messages.ModuleDescription; }
        }

        public override IList<IToolboxItem> Controls
        {
            get
            {
                // Each read builds a new list holding the single poll box item.
                return new List<IToolboxItem>(new ToolboxItem[]{
                    new PollBoxToolboxItem()
                });
            }
        }

        public override System.Web.UI.Control CreateControlPanel(TemplateControl parent)
        {
            return new PollsControlPanel();
        }

        public override IControlPanelCommand[] CreateToolBoxControls(TemplateControl parent)
        {
            // An empty array, not null, tells the host there are no toolbox commands.
            return new IControlPanelCommand[0];
        }

        public override ISecured SecurityRoot
        {
            // This is keyed by the configured default provider, not the personalized one
            // PollManager may use; a name missing from the table makes the indexer throw
            // KeyNotFoundException.
            get { return SecurityRoots[ConfigHelper.PollsHandler.DefaultProvider]; }
        }

        public override IDictionary<string, ISecured> SecurityRoots
        {
            get { return PollManager.SecurityRoots; }
        }
		
        #region IPersonalizedModule Members

        public IPersonalizationSetting CreateSettingPanel()
        {
            PollModulePersonalizationSetting setting = new PollModulePersonalizationSetting();
            // The setting is saved under PollManager.ModuleName ("Polls"), the name PollManager
            // reads the default provider under.
            setting.ModuleName = new PollManager().ModuleName;

            // If these attributes are missing, the order is 8 and the template is the section's
            // default setting template path.
            var pSection = ConfigHelper.PollsHandler;
            setting.SettingOrder = pSection.SettingOrder;
            setting.TemplatePath = pSection.SettingTemplate;
            return setting;
        }

        #endregion

    }
}
