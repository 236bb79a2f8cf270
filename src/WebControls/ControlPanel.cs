#region

using System;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Cms.Web.UI;

#endregion

namespace Telerik.Polls.WebControls
{
    /// <summary>
    /// Implements a IComparer Interface to do sorting on custom types.
    /// </summary>
    public class SortOrderComparer : IComparer
    {
        #region IComparer Members

        /// <summary>
        /// Performs a comparison of two objects and returns a value indicating whether one object is less than, 
        /// equal to, or greater than the other. Implements a IComparer Interface to do sorting on custom data types
        /// </summary>
        /// <param name="x">The first object to compare.</param>
        /// <param name="y">The second object to compare.</param>
        /// <returns>-1, 0 or 1 - whether one object is less than, equal to,  or greater than the other</returns>
        /// <exception cref="NotSupportedException">Thrown when the objects are neither answers nor questions.</exception>
        public int Compare(object x, Object y)
        {
            // Only two answers or two questions are compared, by SortOrder; a mixed pair, null or
            // any other type throws NotSupportedException.
            if (x is IAnswerItem && y is IAnswerItem)
            {
                return ((IAnswerItem) x).SortOrder.CompareTo(((IAnswerItem) y).SortOrder);
            }

            if (x is IQuestionItem && y is IQuestionItem)
                return ((IQuestionItem) x).SortOrder.CompareTo(((IQuestionItem) y).SortOrder);

            throw new NotSupportedException(Resources.Messages.NotAnswerOrQuestion);
        }

        #endregion
    }

    /// <summary>
    /// Control panel for managing polls.
    /// </summary>
    [Obsolete("This control is obsolete. Please use PollsControlPanel instead.")]
    public class ControlPanel : Web.ControlPanelBase
    {
        #region private members

        private Guid pollId;
        private DisplayMode displayMode = DisplayMode.List;
        private PollsList list;
        private PollEditor editor;
        private bool isItemInserted = false;
        private PollManager manager;
        private string message;
        private MessageMode msgMode;

        #endregion

        #region init

        /// <summary>
        /// Constructor
        /// </summary>
        public ControlPanel()
        {
            this.commandPnls = new Web.ICommandPanel[] {new CommandPanel(this)};
        }

        public PollsQueryFilter FilterQuery
        {
            get
            {
                return (PollsQueryFilter)ViewState["queryFilter"];
            }
            set
            {
                ViewState["queryFilter"] = value;
            }
        }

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

        private bool IsItemInserted
        {
            get { return isItemInserted; }
            set { isItemInserted = value; }
        }

        public Guid PollId
        {
            get
            {
                // When nothing is stored yet, the backing field is written into view state first,
                // so the getter always returns a Guid (Guid.Empty if never set) and the cast
                // cannot fail on null.
                if (ViewState["pollId"] == null)
                {
                    ViewState["pollId"] = pollId;
                }

                return (Guid) ViewState["pollId"];
            }

            set { ViewState["pollId"] = value; }
        }

        #endregion

        /// <summary>
        /// Gets the the title for the control panel.
        /// </summary>
        public override string Title
        {
            get
            {
                if (String.IsNullOrEmpty(tlt))
                    tlt = Resources.Messages.ModuleTitle;
                return tlt;
            }
        }

        /// <summary>
        /// On init
        /// </summary>
        /// <param name="e">the event args</param>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Without this registration ASP.NET never calls SaveControlState or LoadControlState,
            // and every postback would fall back to the list.
            Page.RegisterRequiresControlState(this);
        }

        /// <summary>
        /// Saves the control state.
        /// </summary>
        /// <returns>the control state</returns>
        protected override object SaveControlState()
        {
            // Only the display mode goes into control state, so the panel reopens on the same
            // screen after a postback even when view state is disabled; the poll id and filter
            // live in view state instead.
            object[] state = new object[1];
            state[0] = displayMode;
            return state;
        }

        /// <summary>
        /// Switches over to the list control
        /// </summary>
        public void ListPolls(string msg)
        {
            displayMode = DisplayMode.List;
            CreateListControls();

            if(!string.IsNullOrEmpty(msg) && list!=null )
                list.FilterMessage = msg;
        }

        /// <summary>
        /// Restores control-state information from a previous page request that was saved by the <see cref="M:System.Web.UI.Control.SaveControlState"></see> method.
        /// </summary>
        /// <param name="savedState">An <see cref="T:System.Object"></see> that represents the control state to be restored.</param>
        protected override void LoadControlState(object savedState)
        {
            // Expects the one-element array written by SaveControlState; index 0 is always the
            // display mode.
            object[] state = (object[]) savedState;
            displayMode = (DisplayMode) state[0];
        }

        /// <summary>
        /// Gets the <see cref="T:System.Web.UI.HtmlTextWriterTag"></see> value that corresponds to this Web server control. This property is used primarily by control developers.
        /// </summary>
        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }

        /// <summary>
        /// Adds the attributes of this <see cref="T:System.Web.UI.WebControls.WebControl"></see> to the output stream for rendering on the client.
        /// </summary>
        /// <param name="writer">A <see cref="T:System.Web.UI.HtmlTextWriter"></see> that represents the output stream to render HTML content on the client.</param>
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            // sets the class for control

            if (string.IsNullOrEmpty(this.CssClass))
            {
                // Edit and Insert show a single item, every other mode the whole set, unless a
                // CssClass was already given.
                if (displayMode == DisplayMode.Edit || displayMode == DisplayMode.Insert)
                    this.CssClass = "singleItem";
                else
                    this.CssClass = "allItems";
            }

            writer.AddAttribute(HtmlTextWriterAttribute.Class, this.CssClass);
        }

        #region CreateChildControls

        protected override void CreateChildControls()
        {
            // View rights are demanded before any child control is built, so a user without them
            // gets the demand's failure instead of a panel.
            var permissions = Manager.GetPermission
                (Telerik.Security.Permissions.CrudRights.View);

            permissions.Demand();

            // On the first request a query string of "mode=insert" opens the editor; postbacks keep
            // the mode restored from control state. With Create rights the editor opens in insert
            // mode and the switch below is skipped, and without them a warning is queued and the
            // restored mode is built as usual.
            if (Page!=null && !Page.IsPostBack && !string.IsNullOrEmpty(Page.Request.QueryString["mode"])
                && Page.Request.QueryString["mode"]=="insert")
            {
                if (Manager.GetPermission(Telerik.Security.Permissions.CrudRights.Create).CheckDemand())
                {
                    displayMode = DisplayMode.Insert;
                    // Calls the add handler directly so the editor is created and put into insert
                    // state just as when the add command is clicked.
                    addPoll_Command(this, new CommandEventArgs("",""));
                    return;
                }
                else
                {
                    message = Resources.Messages.NoPermissionsCreate_Message;
                    msgMode = MessageMode.Warning;
                }
            }

            switch (displayMode)
            {
                case DisplayMode.List:
                    CreateListControls();
                    break;
                case DisplayMode.Insert:
                    CreateInsertControls();
                    break;
                case DisplayMode.Edit:
                    CreateEditControls();
                    break;
                case DisplayMode.View:
                    CreateViewControls();
                    break;
                case DisplayMode.Permissions:
                    CreatePermissionsView(permissions.CheckDemand(
                        Telerik.Security.Permissions.CrudRights.ChangePermissions));
                    break;
            }
        }

        private void CreatePermissionsView(bool allowUpdate)
        {
            // Each screen clears the existing children first, so only one of list, view, editor or
            // permissions is ever hosted at a time.
            Controls.Clear();
            tlt = Resources.Messages.PermissionsTitle;
            this.Controls.Add(
                new PollsPermissions
                    {
                     AllowUpdate = allowUpdate}
                    );
        }

        private void CreateViewControls()
        {
            tlt = Resources.Messages.ModuleTitle + " > " +
                  Manager.GetPollById(PollId).Title;

            Controls.Clear();
            var view = new PollView();
            view.PollId = PollId;
            view.BackCommand += back_Command;
            view.EditCommand += edit_Command;
            Controls.Add(view);
        }

        private void back_Command(object sender, CommandEventArgs e)
        {
            displayMode = DisplayMode.List;
            CreateListControls();
        }

        private void edit_Command(object sender, CommandEventArgs e)
        {
            displayMode = DisplayMode.Edit;
            CreateEditControls();
            // The owner is set before Edit is called, so the editor has it when it loads the poll.
            editor.PollOwner = Manager.GetPollById(PollId).Owner;
            editor.Edit(PollId, false);
        }

        private void CreateListControls()
        {
            tlt = Resources.Messages.ModuleTitle;
            Controls.Clear();
            // Copies the view-state poll id back into the field so both hold the same value while
            // this screen is built.
            pollId = PollId;
            list = new PollsList();
            list.FilterQuery = FilterQuery;
            Controls.Add(list);
            list.IsItemInserted = IsItemInserted;
            list.EditCommand += list_EditCommand;
            list.View += list_View;
            list.Delete += list_Delete;
            list.Command += addPoll_Command;
        }

        private void list_Delete(object sender, EventArgs e)
        {
            message = Resources.Messages.PollDeleteMessage;
        }

        private void createFirstPoll_Command(object sender, CommandEventArgs e)
        {
            displayMode = DisplayMode.Insert;
            CreateInsertControls();
        }

        private void list_View(object source, CommandEventArgs e)
        {
            // The command argument is a row index as a string; it is mapped to a poll id through
            // the list, and a non-numeric argument makes int.Parse throw.
            pollId = list.GetItem(int.Parse((string) e.CommandArgument));
            PollId = pollId;
            displayMode = DisplayMode.View;
            CreateViewControls();
        }

        private void CreateInsertControls()
        {
            tlt = Resources.Messages.AddPolls;
            CreateEditor();
        }

        private void CreateEditControls()
        {
            tlt = Resources.Messages.ModuleTitle + " > " +
                  Manager.GetPollById(PollId).Title;
            CreateEditor();
        }

        internal void CreatePermissionsControls()
        {
            tlt = Resources.Messages.PermissionsTitle;

            displayMode = DisplayMode.Permissions;

            var permissions = Manager.GetPermission(
                Telerik.Security.Permissions.CrudRights.View);

            // This entry point is reached outside CreateChildControls, so View rights are demanded
            // here as well; the screen is then read-only unless ChangePermissions is also granted.
            permissions.Demand();

            CreatePermissionsView(permissions.CheckDemand(
                Telerik.Security.Permissions.CrudRights.ChangePermissions));
        }

        private void CreateEditor()
        {
            Controls.Clear();
            pollId = PollId;
            editor = new PollEditor();
            // A fixed ID keeps the editor's child IDs stable across postbacks, so its posted
            // values and events map back to it.
            editor.ID = "pollEditor";
            editor.Complete += Editor_Complete;
            Controls.Add(editor);
        }

        #region OnPreRender

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            switch (displayMode)
            {
                case DisplayMode.Insert:
                    {
                        break;
                    }
                case DisplayMode.Edit:
                    {
                        break;
                    }
            }

            // Runs after all postback events, so any message set by a delete, save or permission
            // check during this request reaches the control that is now shown.
            SetMessage(msgMode);
        }

        private void SetMessage(MessageMode mode)
        {
            // Edit and Insert screens show the message in the editor, falling back to the editor's
            // own message when none was set here; the List screen shows it in the list; View and
            // Permissions show no message.
            if (displayMode == DisplayMode.Edit || displayMode == DisplayMode.Insert)
            {
                if (editor != null)
                {
                    if (!string.IsNullOrEmpty(message))
                    {
                        editor.MessageControl.Message = message;
                    }
                    else
                    {
                        editor.MessageControl.Message = editor.Message;
                    }

                    editor.MessageControl.Mode = mode;
                }
            }
            else if (displayMode == DisplayMode.List)
            {
                if (list != null)
                {
                    if (!string.IsNullOrEmpty(message))
                    {
                        list.MessageControl.Message = message;
                    }
                    else
                    {
                        list.MessageControl.Message = message;
                    }

                    list.MessageControl.Mode = mode;
                }
            }
        }

        #endregion

        #region events

        private void list_EditCommand(object source, GridViewEditEventArgs e)
        {
            // Cancelling stops the grid's own inline editing; the row is instead opened in the
            // separate poll editor.
            e.Cancel = true;
            pollId = list.GetItem(e.NewEditIndex);
            PollId = pollId;
            displayMode = DisplayMode.Edit;
            CreateEditControls();
            editor.PollOwner = Manager.GetPollById(pollId).Owner;
            editor.Edit(pollId, false);
        }

        private void Editor_Complete(object sender, EventArgs e)
        {
            displayMode = DisplayMode.List;
            CreateListControls();

            // The editor's own message wins; the saved-poll message is used only when the editor
            // gave none and an item was marked as inserted.
            message = editor.Message;
            if (string.IsNullOrEmpty(message))
                if (IsItemInserted)
                {
                    message = Resources.Messages.PollSavedMessage;
                }
        }

        private void addPoll_Command(object sender, CommandEventArgs e)
        {
            // Create rights are demanded again here because this handler is also reached from the
            // list's command event, not only through the checked query-string path.
            Manager.GetPermission(Telerik.Security.Permissions.CrudRights.Create).Demand();
            displayMode = DisplayMode.Insert;
            CreateInsertControls();
            editor.Insert(false);
        }

        #endregion

        #endregion

        /// <summary>
        /// Stored in control state, so the member order must stay stable across requests; List is
        /// the default.
        /// </summary>
        private enum DisplayMode : byte
        {
            List,
            Insert,
            Edit,
            View,
            Permissions
        }
    }
}
