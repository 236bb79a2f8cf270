using Telerik.Polls.Resources;

namespace Telerik.Polls.WebControls
{
    /// <summary>
    /// Represent the toolbox item responcible for placing a new instance of the PollBox control through drag-n-drop 
    /// with only one properly set property.
    /// </summary>
    public class PollBoxToolboxItem : Telerik.Web.ToolboxItem
    {
        #region Contructors
        /// <summary>
        /// Initializes a new instance of the <see cref="T:PollBoxToolboxItem"/> class.
        /// </summary>
        public PollBoxToolboxItem()
            : base(typeof(PollBox))
        {
            // The toolbox shows localized text. Dropping the item creates a PollBox.
            this.DisplayName = Messages.PollBox_DisplayName;
            this.Description = Messages.PollBox_Description;
        }
        #endregion
    }
}
