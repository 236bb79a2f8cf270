/*
 * Hosts the poll item screens of the polls control panel: it registers the list, preview, edit and
 * new views, hands them the panel's poll manager, and gives the manager's provider name as its
 * additional template key.
 */
using Telerik.Cms.Web.UI;

namespace Telerik.Polls.WebControls.Admin
{
    public class PollItemsView : ViewModeControl<PollsControlPanel>
    {
        #region Properties
        public virtual PollManager Manager
        {
            get { return Host.Manager; }
        }

        protected override string AdditionalTemplateKey
        {
            get
            {
                return Host.Manager.Provider.Name;
            }
        }
        #endregion

        #region Overrides
        protected override void CreateViews()
        {
            AddView<PollItemsList<PollItemsView>>();
            AddView<PollItemPreview<PollItemsView>>();
            AddView<PollItemEdit<PollItemsView>>();
            AddView<PollItemNew>();
        }
        #endregion
    }
}
