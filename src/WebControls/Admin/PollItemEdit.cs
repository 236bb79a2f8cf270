using System;
using System.Web;
using System.Collections;
using System.Configuration;
using System.ComponentModel;
using System.Drawing;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Telerik.Cms.Web.UI;
using Telerik.Polls.Resources;
using Telerik.Polls.Security;
using Telerik.Security.Permissions;
using Telerik.Web.UI;
using Telerik.Personalization;

namespace Telerik.Polls.WebControls.Admin
{
	/// <summary>
	/// Represents a view for editing a poll item that opens in the content area of the host control when in 'New' or 'Edit' mode.
	/// </summary>
	/// <typeparam name="THost">The host control that contains this view.</typeparam>
	public class PollItemEdit<THost> : ViewModeControl<THost> where THost : PollItemsView
	{
		/// <summary>
		/// Name of the template that will be loaded.
		/// </summary>
		public const string TemplateNameConst = "Telerik.Polls.Resources.ControlTemplates.Backend.PollItemEdit.ascx";

		/// <summary>
		/// Cached poll; the Poll getter loads it lazily by DataItemId when editing, and Cancel
		/// clears it so the next read reloads it.
		/// </summary>
		private IPollItem poll;
		/// <summary>
		/// Serialized snapshot of the poll being edited, kept in control state between postbacks.
		/// Element 0 is the poll array, element 1 the question/answer list built by PersistPoll.
		/// </summary>
		private ArrayList pollState;
		/// <summary>
		/// Id handed to Edit; CreatePoll uses it to reload a stored poll before applying the
		/// snapshot.
		/// </summary>
		private Guid pollId;

		#region Overrides

		/// <summary>
		/// Path of the template that will be loaded. Can be an embedded resource (e.g. Telerik.Polls.Resources.ControlTemplates.Backend.PollItemEdit.ascx) or virtual path (e.g. ~/Polls/PollLocation/PollItemEditCustom.ascx). Attribute inherited from BaseControl&lt;THost&gt;.
		/// </summary>
		/// <value>The layout template path.</value>
		[WebSysTemplate(TemplateNameConst, "PollItemEdit_Template_Desc", "/Polls/", false, "2009-01-15")]
		public override string LayoutTemplatePath
		{
			get
			{
				return base.LayoutTemplatePath;
			}
			set
			{
				base.LayoutTemplatePath = value;
			}
		}

		/// <summary>
		/// Gets the name of the template that will be loaded. This is used only if <see cref="P:Telerik.Cms.Web.UI.BaseControl`1.LayoutTemplatePath" /> is not defined.
		/// </summary>
		/// <value>The name of the layout template.</value>
		protected override string LayoutTemplateName
		{
			get
			{
				return TemplateNameConst;
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the manager.
		/// </summary>
		/// <value>The manager.</value>
		public virtual PollManager Manager
		{
			get
			{
				return Host.Manager;
			}
		}

		/// <summary>
		/// Gets the name of the polls provider.
		/// </summary>
		/// <value>The name of the polls provider.</value>
		public virtual string ProviderName
		{
			get
			{
				return Manager.Provider.Name;
			}
		}

		/// <summary>
		/// Gets or sets the poll items that this control works with.
		/// </summary>
		/// <value>The poll item.</value>
		public IPollItem Poll
		{
			get
			{
				// A new item has no stored poll, so for new items this getter returns whatever
				// Insert assigned, or null.
				if (poll == null && !this.IsNewItem())
				{
					poll = Manager.GetPollById(DataItemId);
				}
				return poll;
			}
			set
			{
				poll = value;
			}
		}

		/// <summary>
		///  Human-readable title of the view this control is part of. This is rendered in title-bar of the ViewContainer.
		/// </summary>
		/// <value></value>
		public override string Title
		{
			get
			{
				if (Poll != null)
					return Poll.Title;
				else
					return base.Title;
			}
			set
			{
				base.Title = value;
			}
		}

		#endregion

		#region Child Control Properties

		/// <summary>
		/// Gets the message control.
		/// </summary>
		/// <value>The message control.</value>
		protected MessageControl MessageControl
		{
			get
			{
				return Container.GetControl<MessageControl>("msgCtrl", true);
			}
		}

		/// <summary>
		/// Gets the back button.
		/// </summary>
		/// <value>The back button.</value>
		protected HyperLink BackButton
		{
			get
			{
				return Container.GetControl<HyperLink>("backBtn", false);
			}
		}

		/// <summary>
		/// Gets the poll title.
		/// </summary>
		/// <value>The poll title.</value>
		protected ITextControl PollTitle
		{
			get
			{
				return Container.GetControl<ITextControl>("pollTitle", true);
			}
		}

		/// <summary>
		/// Gets the reset votes button.
		/// </summary>
		/// <value>The reset votes button.</value>
		protected IButtonControl ResetVotes
		{
			get
			{
				return Container.GetControl<IButtonControl>("resetCounters", false);
			}
		}

		/// <summary>
		/// Gets the release ips button.
		/// </summary>
		/// <value>The release ips button.</value>
		protected IButtonControl ReleaseIps
		{
			get
			{
				return Container.GetControl<IButtonControl>("releaseBlockedIps", false);
			}
		}

		/// <summary>
		/// Gets the add question button.
		/// </summary>
		/// <value>The add question button.</value>
		protected IButtonControl AddQuestion
		{
			get
			{
				return Container.GetControl<IButtonControl>("addQuestion", true);
			}
		}

		/// <summary>
		/// Gets the ok button. From the template - uppper.
		/// </summary>
		/// <value>The ok button.</value>
		protected IButtonControl OkButton
		{
			get
			{
				return Container.GetControl<IButtonControl>("okBtn", true);
			}
		}

		/// <summary>
		/// Gets the ok button 2. From the template bottom.
		/// </summary>
		/// <value>The ok button 2.</value>
		protected IButtonControl OkButton2
		{
			get
			{
				return Container.GetControl<IButtonControl>("okBtnUp", false);
			}
		}

		/// <summary>
		/// Gets the cancel button.
		/// </summary>
		/// <value>The cancel button.</value>
		protected HyperLink CancelButton
		{
			get
			{
				return Container.GetControl<HyperLink>("cancelBtn", true);
			}
		}

		/// <summary>
		/// Gets the cancel button2.
		/// </summary>
		/// <value>The cancel button2.</value>
		protected HyperLink CancelButton2
		{
			get
			{
				return Container.GetControl<HyperLink>("cancelBtnUp", false);
			}
		}

		/// <summary>
		/// Gets the question fields.
		/// </summary>
		/// <value>The question fields.</value>
		protected Repeater QuestionFields
		{
			get
			{				
				return Container.GetControl<Repeater>("questionFields", true); 
			}
		}

		/// <summary>
		/// Gets the FAQ section.
		/// </summary>
		/// <value>The FAQ section.</value>
		protected HtmlGenericControl FaqSection
		{
			get
			{
				return Container.GetControl<HtmlGenericControl>("divFaq", true);
			}
		}

		#endregion

		#region Security

		#region Permissions

		/// <summary>
		/// Gets the modify question/answers permission.
		/// </summary>
		/// <value>The modify permission.</value>
		public virtual GlobalPermission ModifyPermission
		{
			get
			{
				// The security root is looked up by provider name, so the cast fails if the
				// provider has no GlobalPermissions root registered.
				GlobalPermissions root = (GlobalPermissions) PollManager.SecurityRoots[ProviderName];
				// For a new item Poll may be null, so the permission is built against no
				// particular poll.
				return new GlobalPermission(root, CrudRights.Modify, Poll);
			}
		}

		#endregion

		#endregion

		/// <summary>
		/// Pools can be created/edited in different ways. In order to complete the creation / edition operation, the user possibly will fill up multiliple
		/// forms which can consist of different questions with different answers. This state is important only for cancel operations and can be thrown away after 
		/// the transaciton has been completed. This control is capable of saving and restoring its state.
		/// </summary>
		/// <returns>The save state.</returns>
		protected override object SaveControlState()
		{
			// A one-slot array keeps the format open for more entries; LoadControlState must read
			// the same layout back.
			object[] ControlState = new object[1];

			ControlState[0] = pollState;

			return ControlState;
		}

		/// <summary>
		/// Restore the state. <see cref="M:SaveControlState" /> for more info.
		/// </summary>
		/// <param name="savedState">Previously saved state.</param>
		protected override void LoadControlState(object savedState)
		{
			object[] ControlState = (object[]) savedState;

			// pollState is null here when nothing was saved, and OnLoad then replaces it with an
			// empty list.
			pollState = (ArrayList) ControlState[0];
		}

		#region Events

		/// <summary>
		/// <b>OnInit</b> is called before the view and all controls participating in it have been initialized.
		/// </summary>
		/// <param name="e">Registred as RequiresControlState.</param>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			if (Page != null)
			{
				// Without this registration SaveControlState and LoadControlState are never
				// called, and the edit snapshot is lost on postback.
				Page.RegisterRequiresControlState(this);
				Page.ClientScript.RegisterClientScriptResource(typeof(PollItemEdit<THost>), "Telerik.Polls.Resources.polls.js");
			}
		}

		/// <summary>
		/// <b>OnLoad</b> save the view state for post backs.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// LoadControlState runs before OnLoad, so a restored snapshot is kept and only a first
			// request gets an empty list.
			if (pollState == null)
				pollState = new ArrayList();
		}

		#endregion

		#region Protected Overrides

		/// <summary>
		/// Gets the tag key.
		/// </summary>
		/// <value>A div.</value>
		protected override HtmlTextWriterTag TagKey
		{
			get
			{
				return HtmlTextWriterTag.Div;
			}
		}

		/// <summary>
		/// Gets the key of dynamic user control with additional layout.
		/// </summary>
		/// <value>The additional template key.</value>
		protected override string AdditionalTemplateKey
		{
			get
			{
				return Host.Manager.Provider.Name;
			}
		}

		/// <summary>
		/// Adds the attributes to render.
		/// </summary>
		/// <param name="writer">The writer.</param>
		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			CssClass = "wrapper";
			base.AddAttributesToRender(writer);
		}

		/// <summary>
		/// Initializes the child controls.
		/// </summary>
		/// <param name="viewContainer">The view container.</param>
		protected override void InitializeControls(Control viewContainer)
		{
			base.InitializeControls(viewContainer);

			// Drops any cached poll so the Poll getter rebuilds it for this request instead of
			// reusing an instance from earlier in the lifecycle.
			Cancel();

			// Resetting votes and releasing addresses only make sense for a poll that already
			// exists.
			if (!this.IsNewItem())
			{
				if (ResetVotes != null)
				{
					MonitorChanges.BypassButtons(ResetVotes);
					ResetVotes.Command += new CommandEventHandler(resetCounters_Command);
				}
				if (ReleaseIps != null)
				{
					MonitorChanges.BypassButtons(ReleaseIps);
					ReleaseIps.Command += new CommandEventHandler(releaseBlockedIps_Command);
				}
			}

			// Create or Modify rights are enough to show the editing buttons; users with neither
			// only see hidden controls.
			if ((Manager.GetPermission(CrudRights.Create).CheckDemand() || ModifyPermission.CheckDemand()))
			{
				MonitorChanges.BypassButtons(AddQuestion);
				AddQuestion.Command += new CommandEventHandler(addQuestion_Command);

				MonitorChanges.BypassButtons(OkButton);
				OkButton.CommandName = "Update";
				OkButton.Command += new CommandEventHandler(Button_Command);

				if (OkButton2 != null)
				{
					MonitorChanges.BypassButtons(OkButton2);
					OkButton2.CommandName = "Update";
					OkButton2.Command += new CommandEventHandler(Button_Command);
				}
			}
			else
			{
                ((Control)AddQuestion).Visible = false;
                ((Control)OkButton).Visible = false;
                if (OkButton2 != null)
                {
                    ((Control)OkButton2).Visible = false;
                }
			}

			if (BackButton != null)
				BackButton.NavigateUrl = this.CreateHostViewCommand<PollItemsList<THost>>();

			if (CancelButton2 != null)
				CancelButton2.NavigateUrl = this.CreateHostViewCommand<PollItemsList<THost>>();
			CancelButton.NavigateUrl = this.CreateHostViewCommand<PollItemsList<THost>>();

			// The handler must be attached before the first DataBind in CreateChildControls, or
			// the per-question hidden index fields and child repeaters are never set up.
			QuestionFields.ItemDataBound += new RepeaterItemEventHandler(QuestionFields_ItemDataBound);

			if (FaqSection != null)
				FaqSection.Visible = PersonalizationManager.DefaultInstance.GetGlobalValue<bool>("showFaq", true);
		}

		/// <summary>
		/// <b>CreateChildControls</b> initilize the view for the first time - either new or edit a poll.
		/// </summary>
		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			// An empty DataItemId marks a new poll; any other value is the id of the poll being
			// edited.
			if (!this.IsNewItem())
			{
				// We have an item ID, so we must be editing an item
				Edit(DataItemId, false);
			}
			else
			{
				// No item ID, so we must be inserting a new item
				Insert(false);
			}
		}
		
		/// <summary>
		/// <b>OnPreRender</b> is called before the control is rendered. In this event we persist the state of the poll and stops execution if the user does not have access.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			// The snapshot is taken after all postback handlers have run, so it holds the final
			// in-memory state of this request. This requires Poll to be non-null at this point.
			this.PersistPoll();

			if (IsNewItem())
			{
				// Access is checked here as well as in the handlers, so a user who opens the view
				// directly without rights is stopped before rendering.
				Manager.GetPermission(CrudRights.Create).Demand();
			}
			else
			{
				ModifyPermission.Demand();

				PollTitle.Text = Poll.Title;
			}
		}

		#endregion

		#region Methods to switch between different dispalying modes

		/// <summary>
		/// In this mode a new poll item is created. A new polls state is saved in a viewstate.
		/// </summary>
		/// <example>
		/// Poll item for editing: default page 'polls.aspx' - controlId:'newPollId', mode: 'new'
		/// polls.aspx?visibleViewCommand=new EditPollItems.cmd=create&pollItemsView.newPollId=4af13d5a-237f-49ae-89f7-b6736071f175
		/// </example>
		public void Insert(bool updatePoll)
		{
			// An empty snapshot means a first request: a blank poll is built with one question and
			// three empty answers, sorted 0, 1, 2. Otherwise the poll is rebuilt from the
			// snapshot.
			if (pollState == null || pollState.Count == 0)
			{
				Poll = Manager.CreatePoll();

				IQuestionItem question = Manager.CreateQuestion(Poll);
				question.Text = string.Empty;
				question.SortOrder = 0;				

				for (int i = 0; i < 3; i++)
				{
					IAnswerItem answer = Manager.CreateAnswer((IQuestionItem)Poll.Questions[0]);
					answer.Text = string.Empty;
					answer.SortOrder = i;
				}
			}
			else
			{
				Poll = CreatePoll();
			}

			DataBind(updatePoll);
		}

		/// <summary>
		/// In this mode already existing, already created poll is gotten from the db. The state is also restored in a viewstate.
		/// </summary>
		/// <example>
		/// polls.aspx?visibleViewCommand=new PollItem.cmd=edit&PollItem.pollId={0}&mode=edit
		/// </example>
		public void Edit(Guid pollID, bool updatePoll)
		{
			this.pollId = pollID; 

			// With no snapshot, the Poll getter loads the stored poll on demand; a snapshot
			// carries unsaved edits and takes priority.
			if (pollState != null && pollState.Count > 0)
			{				
				Poll = CreatePoll();
			}
			
			DataBind(updatePoll);
		}

		/// <summary>
		/// Determines whether the operation is Edit or New and returns the corresponding result.
		/// </summary>
		/// <returns>Whether the operations is Edit or New.</returns>
		protected virtual bool IsNewItem()
		{
            return (DataItemId == Guid.Empty);
		}

		/// <summary>
		/// Executed when the users presses the Cancel button. The only thing it does is to reset the pollState.
		/// </summary>
		private void Cancel()
		{
			// Only the cached poll is cleared; pollState is left untouched.
			if (Poll != null)
			{
				Poll = null;
			}
		}

		#endregion

		#region Methods for CRUD operations with questions/answers

		/// <summary>
		/// Adds a new question and the associated with it answers.
		/// </summary>
		private void AddNewQuestion()
		{
			IQuestionItem question = Manager.CreateQuestion(Poll);
			// Places the new question after all existing ones; for example, sort orders 0 and 3
			// give the new question 4.
			question.SortOrder = GetHighestQuestionSortOrder(Poll);

			//The default new answer is no answer. Setting it this way because otherwise the text will not get updated in the Poll.
			for (int i = 0; i < 3; i++)
			{
				IAnswerItem answer = Manager.CreateAnswer(question);
				answer.Text = String.Empty;
				answer.SortOrder = i;
			}

			// Passing true copies the form's current input into the poll first, so edits typed
			// before clicking Add are kept.
			DataBind(true);
		}

		/// <summary>
		/// Adds a new answer to the specified question.
		/// </summary>
		/// <param name="questionIndex">The question index.</param>
		private void AddNewAnswer(int questionIndex)
		{
			// questionIndex is the question's position in Poll.Questions, taken from the addAnswer
			// button's CommandArgument set during binding.
			IAnswerItem answer = Manager.CreateAnswer((IQuestionItem)Poll.Questions[questionIndex]);
			answer.SortOrder = GetHighestAnswerSortOrder((IQuestionItem)Poll.Questions[questionIndex]);
		}

		/// <summary>
		/// Updates the poll's questions and answers. Updates Question if the item is already exists in the collection, otherwise creates a new item.
		/// Updates Answer if the item is already exists in the collection, otherwise creates a new item.
		/// </summary>
		/// <param name="commitChanges">if set to <c>true</c> [commit changes].</param>
		private void UpdatePoll(bool commitChanges)
		{
			try
			{
				// Create rights are tried first; if they are missing, Modify rights on this poll
				// are demanded, and failing both throws SecurityException.
				Manager.GetPermission(CrudRights.Create).Demand();
			}
			catch (System.Security.SecurityException)
			{
				ModifyPermission.Demand();
			}

			Poll.Title = PollTitle.Text;

			foreach (RepeaterItem item in QuestionFields.Items)
			{
				IQuestionItem question = null;
				ITextControl questionText = (ITextControl)item.FindControl("questionText");
				ListControl questionType = (ListControl)item.FindControl("qtypes");

				HiddenField questionValueId = (HiddenField)item.FindControl("questionValueID");
                if (questionValueId != null)
				{
					// The hidden field holds the question's index in Poll.Questions from the last
					// binding. Rows are matched by position, so the collection order must not
					// change between binding and this read.
					question = UpdateQuestion(int.Parse(questionValueId.Value), questionText.Text.Trim(), questionType.SelectedValue);
				}
				else
				{
					// With no hidden field, the row is assumed to belong to the last question.
					question = UpdateQuestion(Poll.Questions.Count - 1, questionText.Text.Trim(), questionType.SelectedValue);
				}

				
				Repeater AnswerFields = (Repeater)item.FindControl("answerFields");
				foreach (RepeaterItem itemAns in AnswerFields.Items)
				{					
					ITextControl answerText = (ITextControl)itemAns.FindControl("answerTxtBox");
					RadColorPicker colorPicker = (RadColorPicker)itemAns.FindControl("colorPicker");

					HiddenField answerValueId = (HiddenField)itemAns.FindControl("answerValueID");
                    if (answerValueId != null)
					{
						// The answer index comes from answerValueID, written when the answer row
						// was created.
						UpdateAnswer(int.Parse(answerValueId.Value), answerText.Text.Trim(), colorPicker.SelectedColor, question);
					}
					else
					{
						UpdateAnswer(question.Answers.Count - 1, answerText.Text.Trim(), colorPicker.SelectedColor, question);
					}
				}

			}

            // Passing false only changes the in-memory poll; nothing is stored until
            // Manager.UpdatePoll is called.
            if (commitChanges)
            {
                Manager.UpdatePoll(this.Poll);
            }
		}

		/// <summary>
		/// Updates the answer with an specified text and sort order. Answer's Questions prop should be set.
		/// </summary>
		/// <param name="answerIndex">The answer's position in the question.</param>
		/// <param name="text">The text.</param>
		/// <param name="color">The color of the answer.</param>
		/// <param name="question">The question in which is this answer contained.</param>
		/// <returns>Answer Object</returns>
		private IAnswerItem UpdateAnswer(int answerIndex, string text, Color color, IQuestionItem question)
		{
			IAnswerItem ans = (IAnswerItem)question.Answers[answerIndex];
			// The colour is stored as a 32-bit ARGB integer; for example, opaque red is FF FF 00
			// 00, which reads as -65536.
			ans.ChartColor = color.ToArgb();
			ans.Text = text;
			
			return ans;
		}

		/// <summary>
		/// Updates the question with a specified text and layout.
		/// </summary>
		/// <param name="questionIndex">The question's position in the poll.</param>
		/// <param name="text">The text.</param>
		/// <param name="selValue">Shows whether the question will be Horizontal or Vertical.</param>
		/// <returns>Question Object</returns>
		private IQuestionItem UpdateQuestion(int questionIndex, string text, string selValue)
		{
			IQuestionItem question = (IQuestionItem)Poll.Questions[questionIndex];
			question.Text = text;
			// selValue must name a QuestionLayout member exactly, otherwise Enum.Parse throws.
			question.Layout = (QuestionLayout)Enum.Parse(typeof(QuestionLayout), selValue);
			
			return question;
		}

		/// <summary>
		/// Gets the highest sort order of the answers inside question
		/// </summary>
		/// <param name="question">A question object.</param>
		/// <returns>Highest poor order</returns>
		private int GetHighestAnswerSortOrder(IQuestionItem question)
		{
			// Starting from 0 means an empty question or poll yields 1, and negative sort orders
			// are ignored.
			int sortOrder = 0;

			foreach (IAnswerItem answer in question.Answers)
			{
				if (answer.SortOrder > sortOrder)
				{
					sortOrder = answer.SortOrder;
				}
			}

			return sortOrder + 1;
		}

		/// <summary>
		/// Gets the highest sort order of the questions inside poll
		/// </summary>
		/// <param name="poll">A poll object.</param>
		/// <returns>Highest poll order</returns>
		private int GetHighestQuestionSortOrder(IPollItem poll)
		{
			int sortOrder = 0;

			foreach (IQuestionItem question in poll.Questions)
			{
				if (question.SortOrder > sortOrder)
				{
					sortOrder = question.SortOrder;
				}
			}

			return sortOrder + 1;
		}

		#endregion

		#region Helper Methods

		/// <summary>
		/// Create poll object fills it up with the data from pollState and returns the resulting poll.
		/// </summary>
		/// <example>
		/// In this method the pollState its first element is the Poll. It contains the Poll Object its id, title, owner 
		/// Then the next element is a list containing questions. Each odd element of this list is a question.
		/// A question itself is an array which contains the question id, text, and sort order. After each question element
		/// comes an element which is list of arrays. Each element of that list is an array with answer Id, Text, and sort order.
		/// Here is a how pollState will look when there is one question and three answers.
		/// Poll par 1
		/// --Question[0] - Question(7///4///-7 hurricanes killed in yearmake)
		/// -----Answer[0] - Answer(2///1///21)
		/// -----Answer[1] - Answer(1///2///49)
		/// -----Answer[2] - Answer(0///3///87)
		/// </example>
		/// <returns>A poll object</returns>
		private IPollItem CreatePoll()
		{
			// Element 0 is {id, title, owner}. The stored id is not read; pollId or a new poll
			// decides which item is filled.
			string[] poll = (string[])pollState[0];

			IPollItem pollItem = null;

			if (Poll == null)
			{
				pollItem = Manager.CreatePoll();
				// A fresh poll may come with default questions, so it is emptied before the
				// snapshot's questions are added.
				pollItem.Questions.Clear();
			}
			else
			{
				pollItem = Manager.GetPollById(pollId);
			}

			pollItem.Title = poll[1];
			pollItem.Owner = poll[2];

			ArrayList state = (ArrayList)pollState[1];

			// The list alternates between a question array {id, text, sortOrder, layout} at even
			// indexes and that question's answer list at the next odd index.
			for (int i = 0; i < state.Count; i += 2)
			{
				string[] question = (string[])state[i];
				IQuestionItem questionItem = null;

				// A question not yet stored is recreated under a new id each postback; only stored
				// questions keep their identity.
				if (Manager.GetQuestionById(new Guid(question[0])) == null)
				{
					questionItem = Manager.CreateQuestion(pollItem);
					// Clears any default answers on the recreated question so only the snapshot's
					// answers remain.
					questionItem.Answers.Clear();
				}
				else
				{
					questionItem = Manager.GetQuestionById(new Guid(question[0]));
				}

				questionItem.Text = question[1];
				questionItem.SortOrder = int.Parse(question[2]);
				questionItem.Layout = (QuestionLayout)Enum.Parse(typeof(QuestionLayout), question[3]);

				ArrayList answers = (ArrayList)state[i + 1];

				foreach (object answerObject in answers)
				{
					string[] answer = (string[])answerObject;
					IAnswerItem answerItem = null;
					
					if (Manager.GetAnswerById(new Guid(answer[0])) == null)
					{
						answerItem = Manager.CreateAnswer(questionItem);
					}
					else
					{
						answerItem = Manager.GetAnswerById(new Guid(answer[0]));
					}

					answerItem.Text = answer[1];
					answerItem.SortOrder = int.Parse(answer[2]);
					// The colour is restored from the ARGB integer written by PersistPoll.
					answerItem.ChartColor = int.Parse(answer[3]);
				}
			}
			
			return pollItem;
		}

		/// <summary>
		/// Fills up the state of the poll. For more information see CreatePoll Method.
		/// </summary>
		private void PersistPoll()
		{
			// The snapshot is rebuilt from scratch each time, so removed questions and answers do
			// not linger.
			pollState.Clear();
			ArrayList completePoll = new ArrayList();

			string[] pollArray = new string[3];

			pollArray[0] = Poll.ID.ToString();
			pollArray[1] = Poll.Title;
			pollArray[2] = Poll.Owner;

			pollState.Add(pollArray);

			foreach (IQuestionItem q in Poll.Questions)
			{
				ArrayList answers = new ArrayList();

				string[] questionArray = new string[4];
				questionArray[0] = q.ID.ToString();
				questionArray[1] = q.Text;
				questionArray[2] = q.SortOrder.ToString();
				questionArray[3] = q.Layout.ToString();

				completePoll.Add(questionArray);

				foreach (IAnswerItem a in q.Answers)
				{
					string[] answerArray = new string[4];
					answerArray[0] = a.ID.ToString();
					answerArray[1] = a.Text;
					answerArray[2] = a.SortOrder.ToString();
					answerArray[3] = a.ChartColor.ToString();

					answers.Add(answerArray);
				}

				completePoll.Add(answers);
			}

			pollState.Add(completePoll);
		}

		/// <summary>
		/// Performs DataBind on QuestionFields Repeater. It is required to call the function when a new question/answer is added, removed or modified.
		/// </summary>
		/// <param name="updatePoll">Autmatically updates the poll with the value inserted on the GUI</param>
		private void DataBind(bool updatePoll)
		{
			if (Poll != null)
			{
				if (updatePoll)
				{
					UpdatePoll(false);
				}

                // The adapter sorts Poll.Questions in place, so the indexes written into the
                // hidden fields during binding match this sorted order.
                ArrayList.Adapter(Poll.Questions).Sort(new SortOrderComparer());
				QuestionFields.DataSource = Poll.Questions;
				QuestionFields.DataBind();
			}
		}

		#endregion

		#region Button Commands

		/// <summary>
		/// Items the re-bind repeater.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Web.UI.WebControls.RepeaterItemEventArgs"/> instance containing the event data.</param>
		private void QuestionFields_ItemDataBound(object sender, RepeaterItemEventArgs e)
		{
			if (e.Item.ItemType == ListItemType.Item ||
				e.Item.ItemType == ListItemType.AlternatingItem)
			{
				IQuestionItem q = (IQuestionItem)e.Item.DataItem;

				if (q != null)
				{
					// For availability throughout the function
					HiddenField questionValueId = new HiddenField();
                    // This index is read back in UpdatePoll to find the question on postback.
                    questionValueId.Value = Poll.Questions.IndexOf(q).ToString();
					questionValueId.ID = "questionValueID";
					e.Item.Controls.Add(questionValueId);

					HtmlGenericControl questionVal = null;
					WebControl questionText = null;

					//Handle AnswerFields & AddAnswer button
					Control cnt = null;
					cnt = e.Item.FindControl("answerFields");
					if (cnt != null)
					{
                        Repeater answerFields = cnt as Repeater;
                        answerFields.ItemCreated += new RepeaterItemEventHandler(this.repeater_ItemCreated);

                        ArrayList.Adapter(q.Answers).Sort(new SortOrderComparer());
						answerFields.DataSource = q.Answers;
						answerFields.DataBind();						
					}

					cnt = e.Item.FindControl("addAnswer");
					if (cnt != null)
					{
						IButtonControl addAnswer = cnt as IButtonControl;
						MonitorChanges.BypassButtons(addAnswer);
                        addAnswer.CommandArgument = Poll.Questions.IndexOf(q).ToString();
						addAnswer.Command += new CommandEventHandler(addAnswer_Command);
					}					

					//Handle some visability
					cnt = e.Item.FindControl("titleVal");
					// Only the first question row shows its title label.
					if (cnt != null && e.Item.ItemIndex > 0)
					{
						cnt.Visible = false;
					}

					cnt = e.Item.FindControl("qtypes");
					if (cnt != null)
					{
						((ListControl)cnt).SelectedValue = q.Layout.ToString();
					}

					cnt = e.Item.FindControl("questionVal");
					if (cnt != null)
					{
						questionVal = cnt as HtmlGenericControl;
					}

					cnt = e.Item.FindControl("questionText");
					if (cnt != null)
					{
						questionText = cnt as WebControl;
					}

					cnt = e.Item.FindControl("deleteQuestion");
					if (cnt != null)
					{
						LinkButton deleteQuestion = cnt as LinkButton;
						// The message text goes into the script unescaped, so a quote character in
						// it would break the confirm call.
						deleteQuestion.Attributes.Add("onclick", "return confirm('" + Messages.QuestionDeleteConfirmation + "');");
						MonitorChanges.BypassButtons(deleteQuestion);
						// The argument holds the id and the row index, separated by a semicolon,
						// so a question never stored can still be removed by position.
						deleteQuestion.CommandArgument = q.ID.ToString() + ";" + e.Item.ItemIndex.ToString();
						deleteQuestion.Command += new CommandEventHandler(deleteQuestion_Command);
					}

					if (questionText != null && questionVal != null)
					{
						// Both handlers swap apostrophes for backticks so the message cannot end
						// the JavaScript string early. 200 is the client-side length limit.
						questionText.Attributes["onkeyup"] = "limitTextareaLength('" + questionText.ClientID + "', 200, '" + questionVal.ClientID + "', '"
							+ Page.Server.HtmlEncode(Messages.LimitQuestionMaxSize.Replace('\'', '`')) + "')";
						questionText.Attributes["onkeydown"] = "limitTextareaLength('" + questionText.ClientID + "', 200, '" + questionVal.ClientID + "', '"
							+ Page.Server.HtmlEncode(Messages.LimitQuestionMaxSize.Replace('\'', '`')) + "')";
					}
				}
			}
		}

		/// <summary>
		/// Handles the Command event of the deleteQuestion control. This calls the deleteQuestion function which searches the question by Id
		/// if its not found the question is search by its index.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Web.UI.WebControls.CommandEventArgs"/> instance containing the event data.</param>
		void deleteQuestion_Command(object sender, CommandEventArgs e)
		{
			try
			{
				Manager.GetPermission(CrudRights.Create).Demand();
			}
			catch (System.Security.SecurityException)
			{
				ModifyPermission.Demand();
			}

			String args = e.CommandArgument.ToString();

			String[] parts = args.Split(new Char[] { ';' });

			Guid id = new Guid(parts[0]);
			int index = int.Parse(parts[1]);

			IQuestionItem question = Manager.GetQuestionById(id);

			if (question != null)
			{
				// A stored question is deleted through the manager. An unsaved one is only removed
				// from the in-memory poll, and only if the index is still in range.
				Manager.DeleteQuestion(id);
			}
			else if (index < Poll.Questions.Count)
			{
				Poll.Questions.RemoveAt(index);
			}

			// Passing false keeps text typed into other rows on this postback out of the poll.
			DataBind(false);
		}

		/// <summary>
		/// Repeater for added answers rebinding
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Web.UI.WebControls.RepeaterItemEventArgs"/> instance containing the event data.</param>
		void repeater_ItemCreated(object sender, RepeaterItemEventArgs e)
		{
			if (e.Item.ItemType == ListItemType.Item ||
				e.Item.ItemType == ListItemType.AlternatingItem)
			{
				IAnswerItem ans = (IAnswerItem)e.Item.DataItem;

				// For availability throughout the function
				HiddenField answerValueId = new HiddenField();
				// Records the answer's position within its question, read back in UpdatePoll.
				answerValueId.Value = ans.Question.Answers.IndexOf(ans).ToString();
				answerValueId.ID = "answerValueID";
				e.Item.Controls.Add(answerValueId);
				
				Control cnt = null;
				cnt = e.Item.FindControl("titleVal");
                // Only the first two answer rows keep their title label.
                if (cnt != null && e.Item.ItemIndex > 1)
				{
					cnt.Visible = false;
				}

				cnt = e.Item.FindControl("colorPicker");
                // A colour of 0, which is the unset value, leaves the picker at its default.
                if (cnt != null && ans.ChartColor != 0)
				{
					((RadColorPicker)cnt).SelectedColor = Color.FromArgb(ans.ChartColor);
				}

				cnt = e.Item.FindControl("deleteAnswer");
				if (cnt != null)
				{
					LinkButton deleteAnswer = cnt as LinkButton;
					deleteAnswer.Attributes.Add("onclick", "return confirm('" + Messages.AnswerDeleteConfirmation + "')");
					MonitorChanges.BypassButtons(deleteAnswer);
					deleteAnswer.CommandArgument = ans.ID.ToString();
					deleteAnswer.Command += new CommandEventHandler(deleteAnswer_Command);
				}

				cnt = e.Item.FindControl("index");
				if (cnt != null)
				{
					ITextControl Index = cnt as ITextControl;
					Index.Text = (e.Item.ItemIndex + 1).ToString();
				}
			}
		}

		/// <summary>
		/// Handles the Command event of the deleteAnswer control. This calls the deleteAnswer function which searches the answer by Id
		/// if its not found the answes are searched one by one until its found and removed..
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Web.UI.WebControls.CommandEventArgs"/> instance containing the event data.</param>
		void deleteAnswer_Command(object sender, CommandEventArgs e)
		{
			try
			{
				Manager.GetPermission(CrudRights.Create).Demand();
			}
			catch (System.Security.SecurityException)
			{
				ModifyPermission.Demand();
			}

			IAnswerItem ans = Manager.GetAnswerById(new Guid((string)e.CommandArgument));

			if (ans != null)
			{
				Manager.DeleteAnswer(ans.ID);
			}
			else
			{
				// An unsaved answer is found by comparing id strings; break leaves only the inner
				// loop, and ids are unique, so at most one answer is removed.
				foreach (IQuestionItem q in Poll.Questions)
				{
					foreach (IAnswerItem a in q.Answers)
					{
						if (a.ID.ToString() == ((string)e.CommandArgument))
						{
							q.Answers.Remove(a);
							break;
						}
					}
				}
			}

			DataBind(false);
		}

		/// <summary>
		/// Handles the Command event of the addAnswer control. Calls the addAnswer function with the related question.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Web.UI.WebControls.CommandEventArgs"/> instance containing the event data.</param>
		void addAnswer_Command(object sender, CommandEventArgs e)
		{
			try
			{
				Manager.GetPermission(CrudRights.Create).Demand();
			}
			catch (System.Security.SecurityException)
			{
				ModifyPermission.Demand();
			}

			AddNewAnswer(int.Parse((string)e.CommandArgument));

			// Binding with true copies the form's input into the poll, so earlier edits survive
			// the new answer row.
			DataBind(true);
		}

		/// <summary>
		/// Handles the Command event of the releaseBlockedIps control.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Web.UI.WebControls.CommandEventArgs"/> instance containing the event data.</param>
		void releaseBlockedIps_Command(object sender, CommandEventArgs e)
		{
			if (Poll != null)
			{
				this.ModifyPermission.Demand();
				Manager.DeleteIPAddresses(Poll.ID);

				// Rebinding first runs Edit or Insert so the view reflects the changed stored
				// data, then binds again with form input applied.
				if (!IsNewItem())
				{
					Edit(Poll.ID, false);
				}
				else
				{
					Insert(false);
				}

				this.MessageControl.Message = Messages.ReleaseBlockedIps_Message;

				DataBind(true);                
			}
		}

		/// <summary>
		/// Handles the Command event of the resetCounters control.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Web.UI.WebControls.CommandEventArgs"/> instance containing the event data.</param>
		void resetCounters_Command(object sender, CommandEventArgs e)
		{
			if (Poll != null)
			{
				this.ModifyPermission.Demand();

				Manager.ResetVotes(Poll.ID);

				if (!IsNewItem())
				{
					Edit(Poll.ID, false);
				}
				else
				{
					Insert(false);
				}

				this.MessageControl.Message = Messages.ResetVoteCounters_Message;

				DataBind(true);                
			}
		}

		/// <summary>
		/// Handles the Command event of the addQuestion control.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Web.UI.WebControls.CommandEventArgs"/> instance containing the event data.</param>
		void addQuestion_Command(object sender, CommandEventArgs e)
		{
			try
			{
				Manager.GetPermission(CrudRights.Create).Demand();
			}
			catch (System.Security.SecurityException)
			{
				ModifyPermission.Demand();
			}
			AddNewQuestion();
		}

		/// <summary>
		/// Handles the Command event of the OkButton control.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Web.UI.WebControls.CommandEventArgs"/> instance containing the event data.</param>
		void Button_Command(object sender, CommandEventArgs e)
		{
			if (e.CommandName == "Update")
			{
				try
				{
					Manager.GetPermission(CrudRights.Create).Demand();
				}
				catch (System.Security.SecurityException)
				{
					ModifyPermission.Demand();
				}

				string message = string.Empty;
				if (IsNewItem())
				{
					message = Messages.PollAddedMessage;
				}
				else
				{
					message = Messages.PollSavedMessage;
				}

				// The form is applied to the poll before it is saved, and navigation afterwards
				// shows the added or saved message in the list view.
				UpdatePoll(false);
				Manager.UpdatePoll(this.Poll);

				this.NavigateHostCommand<PollItemsList<THost>>(null, message);
			}
		}

		#endregion
	}

	#region PollItemsComparer	

	/// <summary>
	/// Implements a <see cref="System.Collections.IComparer"/> class for a QuestionItems/AnswerItems sorting
	/// </summary>
	public class SortOrderComparer : IComparer
	{
		/// <summary>
		/// Compares the specified X.
		/// </summary>
		/// <param name="x">The x.</param>
		/// <param name="y">The y.</param>
		/// <returns></returns>
		public int Compare(Object x, Object y)
		{
			// Only pairs of the same kind can be compared; a mixed pair or an unknown type throws,
			// so each list passed in must hold only answers or only questions.
			if (x is IAnswerItem && y is IAnswerItem)
			{
				return ((IAnswerItem)x).SortOrder.CompareTo(((IAnswerItem)y).SortOrder);
			}
			else if (x is IQuestionItem && y is IQuestionItem)
			{
				return ((IQuestionItem)x).SortOrder.CompareTo(((IQuestionItem)y).SortOrder);
			}
			else
			{
				throw new NotSupportedException(Messages.NotAnswerOrQuestion);
			}
		}
	}

	#endregion	

	#region PollItemNew


	/// <summary>
	/// Represents a view for creating a new poll item that opens in the content area of the host control when in 'New' mode.
	/// </summary>
	public class PollItemNew : PollItemEdit<PollItemsView>
	{
		/// <summary>
		/// Name of the template that will be loaded.
		/// </summary>
		public new const string TemplateNameConst = "Telerik.Polls.Resources.ControlTemplates.Backend.PollItemNew.ascx";

		#region Overrides

		/// <summary>
		/// Path of the template that will be loaded. Can be an embedded resource (e.g. Telerik.Polls.Resources.ControlTemplates.Backend.PollItemNew.ascx) or virtual path (e.g. ~/Polls/PollLocation/PollItemNewCustom.ascx). Attribute inherited from BaseControl&lt;THost&gt;.
		/// </summary>
		/// <value>The layout template path.</value>
		[WebSysTemplate(TemplateNameConst, "PollItemNew_Template_Desc", "/Polls/", false, "2009-01-15")]
		public override string LayoutTemplatePath
		{
			get
			{
				return base.LayoutTemplatePath;
			}
			set
			{
				base.LayoutTemplatePath = value;
			}
		}

		/// <summary>
		/// Gets the name of the template that will be loaded. This is used only if <see cref="P:Telerik.Cms.Web.UI.BaseControl`1.LayoutTemplatePath" /> is not defined.
		/// </summary>
		/// <value>The name of the layout template.</value>
		protected override string LayoutTemplateName
		{
			get
			{
				return TemplateNameConst;
			}
		}


		#endregion

		/// <summary>
		/// Gets or sets the title.
		/// </summary>
		/// <value>The title.</value>
		public override string Title
		{
			get
			{
				return Messages.NewPoll;
			}
			set
			{
                base.Title = value;
			}
		}
	}

	#endregion
}
