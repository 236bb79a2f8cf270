/*
 * Provides an ASP.NET composite control that creates or edits one poll, with its questions and
 * their answers, through a PollManager, checking CRUD permissions before each change. Between
 * requests the poll being edited is not reloaded from the store alone. It is kept as a snapshot of
 * string arrays in control state: OnPreRender writes it with PersistPoll, and on postback OnLoad
 * rebuilds Poll from it through Insert or Edit and CreatePoll. CreateChildControls picks the edit
 * or insert template by the current mode, instantiates it in an EditorContainer and wires its
 * buttons and repeaters to the command handlers. Adding questions or answers changes Poll and
 * rebinds the repeaters. The whole poll is written through Manager.UpdatePoll only by the Update
 * command, and the Update, Cancel and Delete commands finish by raising Complete.
 */
#region

using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using Telerik.Cms.Web.UI;
using Telerik.Framework.Web;
using Telerik.Polls.Resources;
using Telerik.Personalization;

#endregion

namespace Telerik.Polls.WebControls
{
	/// <summary>
	/// Works in two modes: Insert starts a new poll with one question and three empty answers, and
	/// Edit loads a stored poll by ID. The mode and the poll snapshot live in control state, so
	/// they survive postbacks even with view state disabled. ProviderName, PollID and the template
	/// paths use view state instead.
	/// </summary>
	[ToolboxData("<{0}:AddEditPoll runat=server></{0}:AddEditPoll>")]
	public class PollEditor : CompositeControl
	{        		
		
		#region Fields

		/// <summary>
		/// Raised after the Update, Cancel or Delete command has run; Message holds the text to
		/// show for Update and Delete.
		/// </summary>
		public event EventHandler Complete;   
     
        /// <summary>
        /// Created on the first read of Manager for the ProviderName at that moment; a later change
        /// of ProviderName does not replace it.
        /// </summary>
        private PollManager manager;
		/// <summary>
		/// Restored from control state; OnLoad uses it to choose between Edit and Insert when
		/// rebuilding, and CreateChildControls uses it to pick the template.
		/// </summary>
		private Modes mode;
		private IButtonControl linkButton;
        private IEditableTextControl txtTitle;
        private IButtonControl ok;
		/// <summary>
		/// Plain field set by the command handlers, so it is only filled during the request in
		/// which a handler ran.
		/// </summary>
		private string message;
		/// <summary>
		/// Plain field, not kept across postbacks; the host must assign it on every request for the
		/// permission checks in CreateChildControls to see it.
		/// </summary>
		private string pollOwner;
		private MessageControl msgCtrl;  
        /// <summary>
        /// In-memory poll being edited; on postback it is rebuilt from pollState, and its changes
        /// reach the next request only through PersistPoll.
        /// </summary>
        private IPollItem poll;
        /// <summary>
        /// Index 0 holds string[3] {ID, Title, Owner}. Index 1 holds an ArrayList that alternates a
        /// question string[4] {ID, Text, SortOrder, Layout} with an ArrayList of answer string[4]
        /// {ID, Text, SortOrder, ChartColor}. It is null on a first request until OnLoad creates an
        /// empty list.
        /// </summary>
        private ArrayList pollState; //for saving control state
        /// <summary>
        /// When still null as child controls are built, it is loaded from EditTemplatePath or the
        /// provider default, or replaced by an empty DefaultTemplate if that file does not exist.
        /// </summary>
        private ITemplate editTemplate;
        private ITemplate insertTemplate;
        
		#endregion


		#region Propertirs

        /// <summary>
        /// Stored in view state; an unset value reads as an empty string. It is read when Manager
        /// is first created, so it must be set before that.
        /// </summary>
        [WebSysDescriptionAttribute("D0000")]
        [Category("Data")]
        [DefaultValue("")]
        [Themeable(false)]
        public string ProviderName
        {
            get
            {
                string h = (string)ViewState["ProviderName"];
                if (h != null)
                    return h;

                return string.Empty;
            }
            set
            {
                ViewState["ProviderName"] = value;
            }
        }
		
		public string Message
		{
			get { return message; }
		} 		
		 
		/// <summary>
		/// Calls EnsureChildControls before creating the manager, so the first read anywhere builds
		/// the template for the mode set at that moment. When CreateChildControls itself reaches
		/// this getter, ASP.NET does not start CreateChildControls a second time.
		/// </summary>
		public PollManager Manager 
		{
			get 
			{
				if (manager == null)
				{
					EnsureChildControls();
					manager = new PollManager(this.ProviderName);
				}

				return manager;
			}
		}
       	
      

        public IPollItem Poll
        {
            get { return poll; }
            set { poll = value; }
        }
        
        /// <summary>
        /// Kept in view state and reads as Guid.Empty when never set. CreatePoll uses it to decide
        /// between loading the stored poll and creating a new one.
        /// </summary>
        public Guid PollID
        {
            get
            {
                if (ViewState["pollId"] != null)
                {
                    return (Guid)ViewState["pollId"];
                }
                else
                {
                    return Guid.Empty;
                }
            }
            set { ViewState["pollId"] = value; }
        }

		public MessageControl MessageControl
		{
			get { return msgCtrl;}
		} 		 
		
		public string PollOwner
		{
			get { return pollOwner; }
			set { pollOwner = value; }
		}

        /// <summary>
        /// Only read when no EditTemplate was assigned; empty means CreateChildControls falls back
        /// to Manager.Provider.EditTemplate.
        /// </summary>
        public virtual string EditTemplatePath
        {
            get
            {
                string pathToTemplate = (string)ViewState["EditTemplatePath"];
                if (!string.IsNullOrEmpty(pathToTemplate))
                    return pathToTemplate;

                return string.Empty;
            }
            set
            {
                ViewState["EditTemplatePath"] = value;
            }
        }

        /// <summary>
        /// Only read when no InsertTemplate was assigned; empty means the provider's InsertTemplate
        /// path is used.
        /// </summary>
        public virtual string InsertTemplatePath
        {
            get
            {
                string pathToTemplate = (string)ViewState["InsertTemplatePath"];
                if (!string.IsNullOrEmpty(pathToTemplate))
                    return pathToTemplate;

                return string.Empty;
            }
            set
            {
                ViewState["InsertTemplatePath"] = value;
            }
        }

        /// <summary>
        /// Takes precedence over EditTemplatePath, but only if assigned before the child controls
        /// are built.
        /// </summary>
        public ITemplate EditTemplate
        {
            get
            {
                return this.editTemplate;
            }
            set
            {
                this.editTemplate = value;
            }
        }
       
        public ITemplate InsertTemplate
        {
            get
            {
                return this.insertTemplate;
            }
            set
            {
                this.insertTemplate = value;
            }
        }
        
		#endregion
			
		#region Storage methods

        /// <summary>
        /// Binds the poll editor to a new poll.
        /// </summary>
        /// <param name="updatePoll">Specifies whether to save the already entered values in the new poll.</param>
        public void Insert(bool updatePoll)
        {
            Cancel();

            // Mode is set before the first Manager access below, since that access may build the
            // child controls, and the template depends on mode.
            mode = Modes.Insert;
            // No snapshot yet: build a fresh poll with one empty question whose three answers get
            // sort orders 0, 1 and 2.
            if (this.pollState == null || this.pollState.Count == 0)
            {
                this.Poll = this.Manager.CreatePoll();
                IQuestionItem question = this.Manager.CreateQuestion(this.Poll);
                question.Text = String.Empty;
                question.SortOrder = 0;

                for (int i = 0; i < 3; i++) //3 - default number of answers
                {
                    // Reads Questions[0], so this relies on CreateQuestion having added the new
                    // question to the poll.
                    IAnswerItem answer = this.Manager.CreateAnswer((IQuestionItem)this.Poll.Questions[0]);
                    answer.Text = String.Empty;
                    answer.SortOrder = i;
                }
            }
            else
            {
                // On postback the poll comes from the control-state snapshot instead, which keeps
                // questions and answers added on earlier requests.
                this.Poll = this.CreatePoll();
            }

            // With updatePoll true the values typed into the form are copied into the poll before
            // binding; OnLoad passes false, so the snapshot values are bound as they are.
            this.DataBind(updatePoll);
        }
       

        public void Edit(Guid pollID, bool updatePoll)
        {
            // Mode is set first; Cancel then clears Poll, and the stored poll is loaded, with
            // PollID recorded for CreatePoll.
            mode = Modes.Edit;
            Cancel();
            this.Poll = this.Manager.GetPollById(pollID);
            this.PollID = pollID;

            // A non-empty snapshot wins over the stored poll: CreatePoll reloads the stored poll
            // and overlays the snapshot's title, texts, orders and colors, so unsaved edits from
            // earlier requests are kept.
            if (this.pollState != null && this.pollState.Count != 0)
            {
                this.Poll = this.CreatePoll();
            }

            this.DataBind(updatePoll);
        }
        
		/// <summary>
		/// Cancels current operation
		/// </summary>
		private void Cancel()
		{
            // If there is current record - detach it from any object context
            if (Poll != null)
            {
                // Only drops the reference; neither the store nor pollState is touched.
                this.Poll = null;
            }
		}		

		/// <summary>
		///  Adds a new question with 3 answers to the User Interface. Note that the poll record is updated immediately.
		/// </summary>
		private void AddNewQuestion()
		{
			IQuestionItem question = this.Manager.CreateQuestion(this.Poll);
			// Gets one more than the highest sort order found among the poll's questions, so the
			// new question sorts after them.
			question.SortOrder = GetHighestQuestionSortOrder(this.Poll);

		    for (int i = 0; i < 3; i++) //3 - default number of answers
		    {
		        IAnswerItem answer = this.Manager.CreateAnswer(question);
		        answer.Text = String.Empty;
		        answer.SortOrder = i;
		    }

		    // Rebinding with true first copies the form's current values into the poll, so text
		    // typed before clicking Add is kept.
		    this.DataBind(true);
		}

        private void AddNewAnswer(int questionIndex)
        {
            // questionIndex is the question's position in Poll.Questions, carried in the add
            // button's CommandArgument; the caller rebinds afterwards.
            IAnswerItem answer = this.Manager.CreateAnswer(this.Poll.Questions[questionIndex] as IQuestionItem);
            answer.SortOrder = GetHighestAnswerSortOrder(this.Poll.Questions[questionIndex] as IQuestionItem);
        }
        
		/// <summary>
		/// Collects the values from the user interface and updates the record
		/// </summary>
		private void UpdatePoll(bool commitChanges)
		{
            // Create permission is tried first; if it fails, Modify must pass, otherwise the
            // SecurityException from the second Demand propagates to the caller.
            try
            {
                this.Manager.GetPermission(Telerik.Security.Permissions.CrudRights.Create).Demand();
            }
            catch (SecurityException)
            {
                this.Manager.GetPermission(Telerik.Security.Permissions.CrudRights.Modify).Demand();
            }
		
		    Poll.Title = this.txtTitle.Text;

            //update questions
            foreach (RepeaterItem questionRepeaterItem in this.cnt.QuestionFields.Items)
            {
                IQuestionItem question = null;

                IEditableTextControl qtext = (IEditableTextControl)questionRepeaterItem.FindControl("questionText");
                ListControl qType = (ListControl)questionRepeaterItem.FindControl("qtypes");

                // The hidden field holds the question's index in Poll.Questions, written during
                // ItemDataBound; a row without it is mapped to the last question.
                HiddenField hidden = (HiddenField)questionRepeaterItem.FindControl("questionValueID");
                if (hidden != null)
                {
                    // int.Parse throws on a malformed index, and UpdateQuestion's Enum.Parse
                    // throws on an unknown layout name.
                    question = UpdateQuestion(int.Parse(hidden.Value), qtext.Text.Trim(), qType.SelectedValue);
                }
                else
                {
                    question = UpdateQuestion(this.Poll.Questions.Count - 1, qtext.Text.Trim(), qType.SelectedValue);
                }


                //update answers
                Repeater answerRepeater = (Repeater)questionRepeaterItem.FindControl("answerFields");
                foreach (RepeaterItem ai in answerRepeater.Items)
                {
                    IEditableTextControl answerText = (IEditableTextControl)ai.FindControl("answerTxtBox");
                    ColorPicker cp = (ColorPicker)ai.FindControl("colorPicker");

                    // Same mapping for answers: the hidden index points into this question's
                    // Answers, and a row without it maps to the last answer.
                    HiddenField answerId = (HiddenField)ai.FindControl("answerValueID");
                    if (answerId != null)
                    {
                        UpdateAnswer(int.Parse(answerId.Value), answerText.Text.Trim(), cp.Color, question);
                    }
                    else
                    {
                        UpdateAnswer(question.Answers.Count - 1, answerText.Text.Trim(), cp.Color, question);
                    }

                }

            }

		    // Both callers in this control pass false, so this only updates the in-memory poll;
		    // Button_Command saves separately.
		    if (commitChanges)
		    {
		        Manager.UpdatePoll(Poll);
		    }


		}//end UpdatePoll()

		/// <summary>
		/// Color.ToArgb packs alpha and RGB into one int, the form ChartColor is kept in and later
		/// unpacked with Color.FromArgb.
		/// </summary>
		private IAnswerItem UpdateAnswer(int answerIndex, string text, Color color, IQuestionItem question)
		{
			IAnswerItem answer = question.Answers[answerIndex] as IAnswerItem;
			answer.ChartColor = color.ToArgb();
			answer.Text = text;
			return answer;

		}

		private IQuestionItem UpdateQuestion(int questionIndex, string text, string selValue)
		{
			IQuestionItem question = (IQuestionItem)this.Poll.Questions[questionIndex];
			question.Text = text;
			// selValue must be a QuestionLayout name or number as rendered by the qtypes list;
			// Enum.Parse throws otherwise.
			question.Layout = (QuestionLayout) Enum.Parse(typeof (QuestionLayout), selValue);
			return question;
		}
		
		/// <summary>
		/// Returns the largest SortOrder plus one, counting up from 0: orders 0, 1 and 2 give 3, an
		/// empty list gives 1, and negative orders count as 0.
		/// </summary>
		private int GetHighestAnswerSortOrder(IQuestionItem question)
		{
			int sortNumber = 0;

			foreach (IAnswerItem answer in question.Answers)
			{
				if (answer.SortOrder > sortNumber)
				{
					sortNumber = answer.SortOrder;
				}
			}

			return sortNumber + 1;			
		}

		/// <summary>
		/// Same rule over the poll's questions: orders 0 and 4 give 5.
		/// </summary>
		private int GetHighestQuestionSortOrder(IPollItem poll)
		{
			int sortNumber = 0;

			foreach (IQuestionItem question in poll.Questions)
			{
				if (question.SortOrder > sortNumber)
				{
					sortNumber = question.SortOrder;
				}
			}

			return sortNumber + 1;			
		}

        /// <summary>
        /// Rebuilds Poll from pollState, reusing stored entities whose IDs are found and creating
        /// new ones otherwise, then overwriting their fields with the snapshot values.
        /// </summary>
        private IPollItem CreatePoll()
        {
            // pol[0], the saved poll ID, is not read here; PollID decides which poll is loaded.
            string[] pol = this.pollState[0] as string[];

            IPollItem poll = null;
            // No stored poll for PollID, as with Guid.Empty in insert mode: a new poll is created
            // and its question list cleared, so only snapshot questions are added.
            if ((this.Manager.GetPollById(this.PollID) == null))
            {
                poll = this.Manager.CreatePoll();
                poll.Questions.Clear();
            }
            else
            {
                poll = this.Manager.GetPollById(this.PollID);  
            }
            
            poll.Title = pol[1];
            poll.Owner = pol[2];

            ArrayList questions = (ArrayList)this.pollState[1];

            // Entries come in pairs, questions[i] being the question array and questions[i + 1]
            // its answer list, hence the step of 2.
            for (int i=0; i < questions.Count; i+=2)
            {
                string[] que = questions[i] as string[];

                IQuestionItem question = null;
                // new Guid throws on a malformed ID string. A question not in the store is created
                // on the poll and its answer list emptied before the snapshot answers are added.
                if ((this.Manager.GetQuestionById(new Guid(que[0])) == null))
                {
                    question = this.Manager.CreateQuestion(poll);
                    question.Answers.Clear();
                }
                else
                {
                    question = this.Manager.GetQuestionById(new Guid(que[0]));
                }
                
                question.Text = que[1];
                // int.Parse and Enum.Parse read back the strings PersistPoll wrote with ToString.
                question.SortOrder = int.Parse(que[2]);
                question.Layout = (QuestionLayout)System.Enum.Parse(typeof(QuestionLayout), que[3]);

                ArrayList answers = (ArrayList)questions[i + 1];
                
                foreach (object ans in answers)
                {
                    string[] an = ans as string[];

                    IAnswerItem answer = null;
                    // Answers follow the same rule: the stored answer when its ID is found,
                    // otherwise a new one on this question.
                    if ((this.Manager.GetAnswerById(new Guid(an[0])) == null))
                    {
                        answer = this.Manager.CreateAnswer(question);
                    }
                    else
                    {
                        answer = this.Manager.GetAnswerById(new Guid(an[0]));
                    }
                    
                    answer.Text = an[1];
                    answer.SortOrder = int.Parse(an[2]);
                    // ChartColor was saved as its decimal ToString, so int.Parse restores the
                    // packed ARGB value.
                    answer.ChartColor = int.Parse(an[3]);
                }
            }

            return poll;
        }
		#endregion
		
        
		#region State methods
       
        /// <summary>
        /// Writes the current Poll into pollState in exactly the layout CreatePoll reads, replacing
        /// the previous snapshot.
        /// </summary>
        private void PersistPoll()
        {
            // Clear the state
            this.pollState.Clear();

            ArrayList questions = new ArrayList();
            
            string[] pol = new string[3];
            pol[0] = this.Poll.ID.ToString();
            pol[1] = this.Poll.Title;
            pol[2] = this.Poll.Owner;
            
            this.pollState.Add(pol);
            
            foreach (IQuestionItem questionItem in this.Poll.Questions)
            {
                ArrayList answers = new ArrayList();
                
                string[] que = new string[4];
                que[0] = questionItem.ID.ToString();
                que[1] = questionItem.Text;
                que[2] = questionItem.SortOrder.ToString();
                que[3] = questionItem.Layout.ToString();

                questions.Add(que);

                foreach (IAnswerItem answer in questionItem.Answers)
                {
                    string[] ans = new string[4];
                    
                    ans[0] = answer.ID.ToString();
                    ans[1] = answer.Text;
                    ans[2] = answer.SortOrder.ToString();
                    ans[3] = answer.ChartColor.ToString();
                    
                    answers.Add(ans);
                }

                // The answer list is added right after its question, forming the pair CreatePoll
                // steps over.
                questions.Add(answers);
            
			}

            this.pollState.Add(questions);

        }

        /// <summary>
        /// Saves a two-slot array of mode and snapshot; base control state is not included, and
        /// LoadControlState expects exactly this shape.
        /// </summary>
        protected override object SaveControlState()
        {
            // Save parameters           
            object[] state = new object[2];
            state[0] = this.mode;
      
            //save polls in control state 
            state[1] = this.pollState;
            
            return state;
        }

        /// <summary>
        /// Runs only on postbacks, before OnLoad, which is how OnLoad tells a postback (pollState
        /// set) from a first request (pollState null).
        /// </summary>
        protected override void LoadControlState(object savedState)
        {
            object[] state = (object[])savedState;

            this.mode = (Modes)state[0];

            //poll
            this.pollState = (ArrayList)state[1]; 
        }
    	#endregion
		
		#region Event handlers

        /// <summary>
        /// Registers the control for control state and registers the client script.
        /// </summary>
        /// <param name="e">Contains information about the arguments passed.</param>
	    protected override void OnInit(EventArgs e)
	    {
            base.OnInit(e);

            if (this.Page != null)
            {
                // Without this registration ASP.NET does not call SaveControlState and
                // LoadControlState for this control.
                this.Page.RegisterRequiresControlState(this);

                // Registers the polls.js script embedded in the assembly; the text-limit handlers
                // set on question boxes call a client function named limitTextareaLength.
                this.Page.ClientScript.RegisterClientScriptResource(
                    typeof(PollEditor),
                    "Telerik.Polls.Resources.polls.js");

            }
	    }

	    protected override void OnLoad(EventArgs e)
	    {
            base.OnLoad(e);
            
            //load poll from state
            if (this.pollState != null)
            {
                // Postback: rebuild Poll from the snapshot in the saved mode, using PollID from
                // view state in edit mode.
                if (this.mode == Modes.Edit)
                {
                    Edit(this.PollID, false);
                }
                else
                {
                    this.Insert(false);
                }
            }
            //save polls in state
            else
            {
                // First request: start an empty snapshot; Poll stays null until Insert or Edit is
                // called.
                this.pollState = new ArrayList();
            }
	    }

	    /// <summary>
	    /// Template container; null until CreateChildControls runs, which DataBind checks before
	    /// binding the repeater.
	    /// </summary>
	    private EditorContainer cnt;

        protected override HtmlTextWriterTag TagKey 
        {
            get { return HtmlTextWriterTag.Div; }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            // Overwrites any CssClass set by the host on every render.
            CssClass = "wrapper";
            base.AddAttributesToRender(writer);
        }
        
	    protected override void CreateChildControls()
        {
            cnt = new EditorContainer(this);

			// The template follows mode as it is when the children are first built; a later mode
			// change does not rebuild them.
			if (mode == Modes.Edit)
			{
                if (this.editTemplate == null)
                {
                    if (this.Page != null)
                    {
                        // An explicit path wins, otherwise the provider's default; a path whose
                        // mapped file is missing yields an empty DefaultTemplate instead of an
                        // error.
                        string path = string.IsNullOrEmpty(this.EditTemplatePath) ? Manager.Provider.EditTemplate : this.EditTemplatePath;
                        if (File.Exists(this.Page.MapPath(path)))
                        {
                            editTemplate = this.Page.LoadTemplate(path);
                        }
                        else
                        {
                            editTemplate = new DefaultTemplate();
                        }
                    }
                }

			    editTemplate.InstantiateIn(cnt);

			}
           
            else if (mode == Modes.Insert)
            {
                if (this.insertTemplate == null)
                {
                    if (this.Page != null)
                    {
                        string path = string.IsNullOrEmpty(this.InsertTemplatePath) ? Manager.Provider.InsertTemplate : this.InsertTemplatePath;
                        if (File.Exists(this.Page.MapPath(path)))
                        {
                            insertTemplate = this.Page.LoadTemplate(path);
                        }
                        else
                        {
                            insertTemplate = new DefaultTemplate();
                        }
                    }
                }

                insertTemplate.InstantiateIn(cnt);
            }

            // Wire up controls
            
            // If create checks passes
            if (
                this.Manager.GetPermission(Telerik.Security.Permissions.CrudRights.Create).CheckDemand() ||
                this.Manager.GetPermission(Telerik.Security.Permissions.CrudRights.Modify).CheckDemand() ||
                (!string.IsNullOrEmpty(this.pollOwner) &&
                this.Manager.GetPermission(Telerik.Security.Permissions.CrudRights.Modify).CheckDemand())
                )
            {
                ((Control)cnt.AddQuestion).Visible = true;
                // The handler is attached only when the Create or Modify check passes; otherwise
                // the button stays hidden and unwired.
                cnt.AddQuestion.Command += new CommandEventHandler(this.addQuestion_Command);
            }
            else
            {
                ((Control)cnt.AddQuestion).Visible = false;
            }


            if (this.Manager.GetPermission(Telerik.Security.Permissions.CrudRights.Create).CheckDemand() ||
                this.Manager.GetPermission(Telerik.Security.Permissions.CrudRights.Modify).CheckDemand() || 
                (!string.IsNullOrEmpty(this.pollOwner) &&
                this.Manager.GetPermission(Telerik.Security.Permissions.CrudRights.Modify).CheckDemand())                
                )
            {
                ((Control)cnt.OkButton).Visible = true;
                // The bottom and the optional top save buttons share Button_Command, which acts on
                // the Update command name set in EditorContainer.
                cnt.OkButton.Command += new CommandEventHandler(this.Button_Command);
                if (cnt.OkButton2 != null)
                {
                    cnt.OkButton2.Command += new CommandEventHandler(this.Button_Command);
                }
            }
            else
            {
                ((Control)cnt.OkButton).Visible = false;
            }
            
            // Modify checks passes
            if (this.mode == Modes.Edit)
            {
				// Reset and release are wired only in edit mode, where a stored poll exists, and only
				// when the template has them.
				if (cnt.ResetVotes != null)
					cnt.ResetVotes.Command+=new CommandEventHandler(resetCounters_Command);
				if (cnt.ReleaseIps != null)
					cnt.ReleaseIps.Command += new CommandEventHandler(releaseBlockedIps_Command);
                // Delete checks passes
                if (cnt.DeleteButton != null)
                {
                    // The delete button needs its own Delete permission.
                    if (this.Manager.GetPermission(Telerik.Security.Permissions.CrudRights.Delete).CheckDemand())
                    {
                        ((Control)cnt.DeleteButton).Visible = true;   
                        cnt.DeleteButton.Command += new CommandEventHandler(this.Delete_Command);
                    }
                    else
                    {
                        ((Control)cnt.DeleteButton).Visible = false;   
                    }
                }
            }

            // Wire on event handlers
            if (cnt.BackButton != null)
            {
                // Back and both cancel buttons carry the Cancel command name, so Button_Command
                // clears Poll and raises Complete.
                cnt.BackButton.Command += new CommandEventHandler(this.Button_Command);
            }

            if (cnt.CancelButton2 != null)
            {
                cnt.CancelButton2.Command += new CommandEventHandler(this.Button_Command);
            }

            // CancelButton and QuestionFields are used without a null check, so the template must
            // contain them.
            cnt.CancelButton.Command += new CommandEventHandler(this.Button_Command);
            cnt.QuestionFields.ItemDataBound += QuestionFields_ItemDataBound;
            cnt.QuestionFields.ItemCreated += QuestionFields_ItemCreated;
                       
            // Set up public references
            if (cnt.BackButton != null)
            {
                this.linkButton = cnt.BackButton;
            }
            // UpdatePoll and OnPreRender read and write the title through txtTitle.
            this.txtTitle = cnt.PollTitle;
            this.ok = cnt.OkButton;
            this.msgCtrl = cnt.MessageControl;

            if (cnt.FaqSection != null)
            {
                // FAQ visibility comes from the global personalization value showFaq, with true
                // passed as the fallback.
                cnt.FaqSection.Visible = PersonalizationManager.DefaultInstance.GetGlobalValue<bool>("showFaq",true);
            }

            // Add Container to control tree
            this.Controls.Add(cnt);
            
            // DataBind host controls
            this.DataBind(true);
	    }
       
	    /// <summary>
	    /// Fills each question row: adds a hidden index field, binds the nested answer repeater in
	    /// sort order, and wires the row's add and delete buttons, layout list and text-length
	    /// limit.
	    /// </summary>
	    void QuestionFields_ItemDataBound(object sender, RepeaterItemEventArgs e)
	    {
            // Rows without a data item, such as header or separator rows, are skipped.
            if (e.Item.DataItem != null)
            {
                IQuestionItem question = (IQuestionItem)e.Item.DataItem;

                HiddenField question_id = new HiddenField();
                // The index is the question's position after DataBind sorted Poll.Questions;
                // UpdatePoll maps the row back through it.
                question_id.Value = this.Poll.Questions.IndexOf(question).ToString();
                question_id.ID = "questionValueID";
                e.Item.Controls.Add(question_id);

                HtmlGenericControl questionVal = null;
                WebControl questionText = null;

                foreach (Control c in e.Item.Controls)
                {
                    if (c is Repeater && c.ID == "answerFields")
                    {
                        Repeater answerRepeater = c as Repeater;
                        // ItemCreated is attached before DataBind, so each answer row gets its
                        // hidden index, color and delete wiring while its DataItem is set.
                        answerRepeater.ItemCreated += repeater_ItemCreated;

                        // ArrayList.Adapter sorts the answer collection in place, so the bound
                        // order and the indices stored in the rows agree.
                        ArrayList.Adapter(question.Answers).Sort(new SortOrderComparer());

                        answerRepeater.DataSource = question.Answers;
                        answerRepeater.DataBind();

                    }

                    if (c is IButtonControl && c.ID == "addAnswer")
                    {
                        IButtonControl buttonControl = c as IButtonControl;
                        MonitorChanges.BypassButtons(buttonControl);
                        // CommandArgument is the question's index, which addAnswer_Command parses
                        // back.
                        buttonControl.CommandArgument = this.Poll.Questions.IndexOf(question).ToString();
                        buttonControl.Command += new CommandEventHandler(this.addAnswer_Command);

                    }

                    // Only the first question keeps its titleVal validator.
                    if (c is BaseValidator && c.ID == "titleVal" && e.Item.ItemIndex > 0)
                    {
                        c.Visible = false;
                    }

                    if (c is ListControl && c.ID == "qtypes")
                    {
                        ((ListControl)c).SelectedValue = question.Layout.ToString();
                    }

                    //add text-valid control for questions
                    if (c is HtmlGenericControl && c.ID == "questionVal")
                    {
                        questionVal = c as HtmlGenericControl;
                    }

                    if (c is IEditableTextControl && c.ID == "questionText")
                    {
                        questionText = c as WebControl;
                    }

                    if (c is LinkButton && c.ID == "deleteQuestion")
                    {
                        LinkButton deleteQuestion = c as LinkButton;
                        deleteQuestion.Attributes.Add("onclick", "return confirm('" + Messages.QuestionDeleteConfirmation + "');");
                        MonitorChanges.BypassButtons(deleteQuestion);
                        // Carries the question ID rather than its index, so deleteQuestion_Command
                        // can find it either in the store or among unsaved questions.
                        deleteQuestion.CommandArgument = question.ID.ToString();
                        deleteQuestion.Command += this.deleteQuestion_Command;
                    }
                }

                if (questionText != null && questionVal != null)
                {

                    // Question text is limited to 200 characters on the client, with the same
                    // check on key up and key down; apostrophes become backticks so the message
                    // cannot end the script string early.
                    questionText.Attributes["onkeyup"] = "limitTextareaLength('" + questionText.ClientID + "', " + 200 + ", '" + questionVal.ClientID + "', '" + Messages.LimitQuestionMaxSize.Replace('\'', '`') + "')";
                    questionText.Attributes["onkeydown"] = "limitTextareaLength('" + questionText.ClientID + "', " + 200 + ", '" + questionVal.ClientID + "', '" + Messages.LimitQuestionMaxSize.Replace('\'', '`') + "')";
                }
            }
	    }

        private void deleteQuestion_Command(object sender, CommandEventArgs e)
        {
            try
            {
                this.Manager.GetPermission(Telerik.Security.Permissions.CrudRights.Create).Demand();
            }
            catch (SecurityException)
            {
                this.Manager.GetPermission(Telerik.Security.Permissions.CrudRights.Modify).Demand();
            }

            // A question found in the store is deleted there at once; an unsaved one is removed
            // from Poll.Questions by matching its ID text.
            IQuestionItem q = this.manager.GetQuestionById(new Guid((string)e.CommandArgument));
            if (q != null)
            {
                this.manager.DeleteQuestion(q.ID);
            }
            else
            {
                foreach (IQuestionItem question in this.Poll.Questions)
                {
                    if (question.ID.ToString() == (string)e.CommandArgument)
                    {
                        this.Poll.Questions.Remove(question);
                        break;
                    }
                }
            }

            // Rebinds with false, so text typed into other rows on this postback is not copied
            // into Poll first.
            this.DataBind(false);
        }

        /// <summary>
        /// Private overload, separate from Control.DataBind(). Does nothing while Poll is null;
        /// sorts the questions in place with SortOrderComparer before binding them.
        /// </summary>
        private void DataBind(bool updatePoll)
        {
            if (this.Poll != null)
            {
                if ( updatePoll)
                {
                    // Runs before the sort, so the row indices still match the order the rows were
                    // bound in.
                    this.UpdatePoll(false);
                }
                            
                ArrayList.Adapter(this.Poll.Questions).Sort(new SortOrderComparer());

                if (this.cnt != null)
                {
                    this.cnt.QuestionFields.DataSource = this.Poll.Questions;
                    this.cnt.QuestionFields.DataBind();
                }
            }
        }

	    protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            
            // Taken after all event handlers of this request ran, so control state carries their
            // changes.
            this.PersistPoll();

            switch (this.mode)
            {
                    // Add checks
                case Modes.Insert:
                    // Create check
                    this.Manager.GetPermission(Telerik.Security.Permissions.CrudRights.Create).Demand();
                    // A failed Demand throws, so rendering fails for a user without Create rights
                    // even if the buttons were hidden.
                    break;

                    // Edit checks
                case Modes.Edit:
                    // Modify check
                    this.Manager.GetPermission(Telerik.Security.Permissions.CrudRights.Modify).Demand();
                    
                    // Edit mode rewrites the title box from Poll on every render; insert mode
                    // leaves the posted text in place.
                    this.txtTitle.Text = this.Poll.Title;
                    break;

            }
        }

        private void QuestionFields_ItemCreated(object sender, RepeaterItemEventArgs e)
		{
			
		}

		/// <summary>
		/// Prepares each answer row; attached only just before the answer repeater binds, so
		/// DataItem holds the answer.
		/// </summary>
		private void repeater_ItemCreated(object sender, RepeaterItemEventArgs e)
		{
			IAnswerItem answerItem = e.Item.DataItem as IAnswerItem;

			//add hidden field to the repeater item
			HiddenField answer_id = new HiddenField();
			// Index within the answer's own question, read back by UpdatePoll.
			answer_id.Value = answerItem.Question.Answers.IndexOf(answerItem).ToString();
			answer_id.ID = "answerValueID";
			e.Item.Controls.Add(answer_id);

			//register answers remove events
			foreach (Control control in e.Item.Controls)
			{
				// From the third answer row on
			    if (e.Item.ItemIndex > 1 && control is BaseValidator)
                {
                    control.Visible = false;
                }

                // A ChartColor of 0 keeps the picker's own color; any other value is unpacked from
                // ARGB.
                if (control is ColorPicker && control.ID == "colorPicker" && answerItem.ChartColor != 0)
				{
					((ColorPicker)control).Color = Color.FromArgb(answerItem.ChartColor);
				}

			    if (!(control is LinkButton && control.ID == "deleteAnswer"))
			    {
			        continue;
			    }

			    LinkButton deleteAnswer = control as LinkButton;
			    deleteAnswer.Attributes.Add("onclick", "return confirm('" + Messages.AnswerDeleteConfirmation + "')");
			    MonitorChanges.BypassButtons(deleteAnswer);
			    // Carries the answer ID for deleteAnswer_Command.
			    deleteAnswer.CommandArgument = answerItem.ID.ToString();
			    deleteAnswer.Command += deleteAnswer_Command;
			}

		}

        private void deleteAnswer_Command(object sender, CommandEventArgs e)
        {
            try
            {
                this.Manager.GetPermission(Telerik.Security.Permissions.CrudRights.Create).Demand();
            }
            catch (SecurityException)
            {
                this.Manager.GetPermission(Telerik.Security.Permissions.CrudRights.Modify).Demand();
            }

            // Stored answers are deleted in the store; unsaved ones are removed from their
            // question in Poll.
            IAnswerItem answer = this.manager.GetAnswerById(new Guid((string)e.CommandArgument));
            if (answer != null)
            {
                this.manager.DeleteAnswer(answer.ID);
            }
            else
            {
                foreach (IQuestionItem question in this.Poll.Questions)
                {
                    foreach (IAnswerItem a in question.Answers)
                    {
                        if (a.ID.ToString() == (string)e.CommandArgument)

                        {
                            question.Answers.Remove(a);
                            // Ends the inner loop right after the removal, so that enumerator is
                            // not advanced over the changed list.
                            break;
                        }
                    }
                }
            }

            this.DataBind(false);
        }

	    /// <summary>
		/// Handles the AddAnswer command
		/// </summary>
		private void addAnswer_Command(object sender, CommandEventArgs e)
		{
			// Add new Record
			
			// Create a check
            try
            {
                this.Manager.GetPermission(Telerik.Security.Permissions.CrudRights.Create).Demand();
            }
            catch (SecurityException)
            {
                this.Manager.GetPermission(Telerik.Security.Permissions.CrudRights.Modify).Demand();
            }
				
			// The button's CommandArgument holds the question index set in ItemDataBound.
			AddNewAnswer(int.Parse((string)e.CommandArgument));
		    // True copies typed values into Poll first; the new answer has no row yet, so rows map
		    // onto the existing answers by their hidden indices.
		    this.DataBind(true);
		}
		
		
		#region Button_Command handlers

		/// <summary>
		/// Handles the Delete command
		/// </summary>
		private void Delete_Command(object sender, CommandEventArgs e)
		{
			// The poll is looked up in the store by the in-memory poll's ID; the Delete permission
			// is demanded after the lookup but before DeletePoll runs.
			Guid pollId = this.Poll.ID;
			IPollItem poll = this.Manager.GetPollById(pollId);
			
			// Delete checks
			this.Manager.GetPermission(Telerik.Security.Permissions.CrudRights.Delete).Demand();
			
			// Execute Delete statement
			this.Manager.DeletePoll(poll.ID);
			
			//set post processing action
			this.message = Messages.PollDeleteMessage;
			OnComplete(EventArgs.Empty);
		}

		/// <summary>
		/// Handles the ReleaseBlockedIps command
		/// </summary>
		private void releaseBlockedIps_Command(object sender,CommandEventArgs e)
		{
			// Nothing to release before a poll is loaded.
			if (this.Poll== null)
				return;
	
			this.Manager.GetPermission(Telerik.Security.Permissions.CrudRights.Modify).Demand();
			
			this.Manager.DeleteIPAddresses(this.Poll.ID);
			
			// Re-runs Edit or Insert to rebuild Poll from the snapshot after the store change.
			if (this.mode == Modes.Edit)
				Edit(Poll.ID, false);

			else
				Insert(false);

			message = Messages.ReleaseBlockedIps_Message;
			// Then copies the form's values back in, so unsaved edits survive the rebuild.
			DataBind(true);
		}

		/// <summary>
		/// Handles the ResetCounters command
		/// </summary>
		private void resetCounters_Command(object sender,CommandEventArgs e)
		{
			if (this.Poll == null)
				return;

			// Modify check
			this.Manager.GetPermission(Telerik.Security.Permissions.CrudRights.Modify).Demand();
			
			// Clears the stored votes, then rebuilds and rebinds the same way as releasing blocked
			// IPs.
			this.Manager.ResetVotes(this.Poll.ID);
			
			if (this.mode == Modes.Edit)
				Edit(Poll.ID, false);

			else
				Insert(false);

			message = Messages.ResetVoteCounters_Message;
			DataBind(true);            
		}

		/// <summary>
		/// Handles the AddQuestion command
		/// </summary>
		private void addQuestion_Command(object sender, CommandEventArgs e)
		{
			// Add new Record
			
			// Create a demand
            try
            {
                this.Manager.GetPermission(Telerik.Security.Permissions.CrudRights.Create).Demand();
            }
            catch (SecurityException)
            {
                this.Manager.GetPermission(Telerik.Security.Permissions.CrudRights.Modify).Demand();
            }

			// AddNewQuestion both adds the question and rebinds.
			AddNewQuestion();
		}

		/// <summary>
		/// Handles the Update, Insert & Cancel command
		/// </summary>
		private void Button_Command(object sender, CommandEventArgs e)
		{
			// Dispatches on CommandName: Update from the OK buttons, Cancel from the back and
			// cancel buttons; any other name only raises Complete.
			switch (e.CommandName)
			{
				case "Update": // User Updating
				    try
				    {
				        this.Manager.GetPermission(Telerik.Security.Permissions.CrudRights.Create).Demand();
				    }
				    catch (SecurityException)
				    {
				        this.Manager.GetPermission(Telerik.Security.Permissions.CrudRights.Modify).Demand();
				    }
				    
				    //add + update

				    //update questions/answers in the UI without commiting changes to the DB
                    if (mode == Modes.Insert)
                    {
                        message = Messages.PollAddedMessage;
                    }
                    else
                    {
                        message = Messages.PollSavedMessage;
                    }

				    // Copies the form into Poll; the explicit Manager.UpdatePoll call below is
				    // what writes it to the store.
				    this.UpdatePoll(false);//updates poll record
				
					Manager.UpdatePoll(Poll); //commits changed explicitly.

					break;

				case "Cancel": // User Cancelling
				    Cancel();

				    break;
			}

			// Complete fires for every command, after Message is set for Update.
			OnComplete(EventArgs.Empty);
		}
		
		#endregion		


		#region Complete event handler

		protected void OnComplete(EventArgs e)
		{
			if (Complete != null)
				Complete(this, e);
		}

		#endregion

		#endregion

        /// <summary>
        /// Holds the instantiated template and finds its controls by ID, caching each control after
        /// it is first found.
        /// </summary>
        private class EditorContainer : GenericContainer<PollEditor>
	    {
	        public EditorContainer(PollEditor owner)
                : base(owner, true)
	        {
	        }

            #region Required controls

            public MessageControl MessageControl
            {
                get
                {
                    if (this.msgCtrl == null)
                    {
                        // FindRequiredControl is used for the two controls the editor always
                        // needs: the message control and the question repeater.
                        this.msgCtrl = FindRequiredControl<MessageControl>("msgCtrl");
                    }

                    return this.msgCtrl;
                }
            }

            public Repeater QuestionFields
            {
                get
                {
                    if (this.qFields == null)
                    {
                        this.qFields = FindRequiredControl<Repeater>("questionFields");
                    }

                    return this.qFields;
                }
            }


            #endregion

            #region Optional controls

	        private IButtonControl okBtn;
            private IButtonControl okBtn2;
            private IButtonControl deleteBtn;
            private IButtonControl cancelBtn;
            private IButtonControl cancelBtn2;
            private IButtonControl addQuestion;
            private IButtonControl releaseIps;
            private IButtonControl resetCounters;
            private IEditableTextControl pollTitle;
            private IButtonControl backBtn;
            /// <summary>
            /// True until LoadOptionalControls has searched once; afterwards the cached results are
            /// returned, including null for a missing button.
            /// </summary>
            private bool loadOptionalControls = true;
            private MessageControl msgCtrl;
            private Repeater qFields;
            private HtmlGenericControl faqSection;
            
            public IButtonControl BackButton
            {
                get
                {
                    // Each read re-applies the Cancel command name and the
                    // MonitorChanges.BypassButtons call to the found button.
                    this.LoadOptionalControls();

                    if (this.backBtn != null)
                    {
                        this.backBtn.CommandName = "Cancel";
                        MonitorChanges.BypassButtons(this.backBtn);
                    }

                    return this.backBtn;
                }
            }

            public IEditableTextControl PollTitle
            {
                get
                {
                    if (this.pollTitle == null)
                    {
                        // The third FindControl argument is true for the controls used without a
                        // null check (title, add question, OK, cancel) and false for those checked
                        // for null.
                        this.pollTitle = (IEditableTextControl)this.FindControl(typeof(IEditableTextControl), "pollTitle", true);
                    }

                    return this.pollTitle;
                }
            }

            public IButtonControl ResetVotes
            {
                get
                {
                    if (this.resetCounters == null)
                    {
                        // Searched again on every read while absent, unlike the buttons handled by
                        // LoadOptionalControls.
                        this.resetCounters = (IButtonControl)this.FindControl(typeof(IButtonControl), "resetCounters", false);
                        MonitorChanges.BypassButtons(this.resetCounters);
                    }

                    return this.resetCounters;
                }
            }

            public IButtonControl ReleaseIps
            {
                get
                {
                    if (this.releaseIps == null)
                    {
                        this.releaseIps = (IButtonControl)this.FindControl(typeof(IButtonControl), "releaseBlockedIps", false);
                        MonitorChanges.BypassButtons(this.releaseIps);
                    }

                    return this.releaseIps;
                }
            }

            public IButtonControl AddQuestion
            {
                get
                {
                    if (this.addQuestion == null)
                    {
                        this.addQuestion = (IButtonControl)this.FindControl(typeof(IButtonControl), "addQuestion", true);
                        MonitorChanges.BypassButtons(this.addQuestion);
                    }

                    return this.addQuestion;
                }
            }

            public IButtonControl OkButton
            {
                get
                {
                    if (this.okBtn == null)
                    {
                        this.okBtn = (IButtonControl)this.FindControl(typeof(IButtonControl), "okBtn", true);
                        // Update is the command name Button_Command switches on.
                        this.okBtn.CommandName = "Update";
                        MonitorChanges.BypassButtons(this.okBtn);
                    }

                    return this.okBtn;
                }
            }

            public IButtonControl OkButton2
            {
                get
                {
                    this.LoadOptionalControls();

                    if (this.okBtn2 != null)
                    {
                        this.okBtn2.CommandName = "Update";
                        MonitorChanges.BypassButtons(this.okBtn2);
                    }

                    return this.okBtn2;
                }
            }

            public IButtonControl DeleteButton
            {
                get
                {
                    if (this.deleteBtn == null)
                    {
                        this.deleteBtn = (IButtonControl)this.FindControl(typeof(IButtonControl), "deleteBtn", false);
                        MonitorChanges.BypassButtons(this.deleteBtn);
                    }

                    return this.deleteBtn;
                }
            }

            public IButtonControl CancelButton
            {
                get
                {
                    if (this.cancelBtn == null)
                    {
                        this.cancelBtn = (IButtonControl)this.FindControl(typeof(IButtonControl), "cancelBtn", true);
                        // Routes this button to the Cancel branch of Button_Command.
                        this.cancelBtn.CommandName = "Cancel";
                        MonitorChanges.BypassButtons(this.cancelBtn);
                    }

                    return this.cancelBtn;
                }
            }

            public IButtonControl CancelButton2
            {
                get
                {
                    this.LoadOptionalControls();

                    if (this.cancelBtn2 != null)
                    {
                        this.cancelBtn2.CommandName = "Cancel";
                        MonitorChanges.BypassButtons(this.cancelBtn2);
                    }

                    return this.cancelBtn2;
                }
            }

            public HtmlGenericControl FaqSection
            {
                get
                {
                    if (this.faqSection == null)
                    {
                        // CreateChildControls checks the result for null before setting its
                        // visibility.
                        this.faqSection = FindOptionalControl<HtmlGenericControl>("divFaq");
                    }

                    return this.faqSection;
                }
            }

            /// <summary>
            /// Finds backBtn, cancelBtnUp and okBtnUp in one pass and clears the flag, so a missing
            /// button is not searched for again.
            /// </summary>
            private void LoadOptionalControls()
            {
                if (this.loadOptionalControls)
                {
                    this.backBtn = (IButtonControl)this.FindControl(typeof(IButtonControl), "backBtn", false);
                    this.cancelBtn2 = (IButtonControl)this.FindControl(typeof(IButtonControl), "cancelBtnUp", false);
                    this.okBtn2 = (IButtonControl)this.FindControl(typeof(IButtonControl), "okBtnUp", false);
                    this.loadOptionalControls = false;
                }
            }
            #endregion
	    }

        /// <summary>
        /// Fallback when no template file exists; it adds no controls to the container.
        /// </summary>
        private class DefaultTemplate : ITemplate
        {
            #region ITemplate Members

            public void InstantiateIn(Control container)
            {

            }

            #endregion
        }

	}
}
