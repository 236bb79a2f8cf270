/*
 * Renders a web poll for the poll chosen by PollId and records votes on postback.
 * CreateChildControls loads the poll through a lazily created manager. If the visitor's IP is
 * locked, or results were already shown on an earlier request, the poll content is replaced by a
 * ResultsBox or a thank-you span. Otherwise the sorted questions are bound to a repeater, whose
 * ItemCreated handler builds one answer list per question and fills two index-aligned arrays that
 * the vote handler later reads. IP locking stores one address and vote time per poll, and the
 * address counts as locked until IPReleaseTimeOut minutes have passed.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Resources;
using System.Security;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Telerik.Polls.Resources;
using Telerik.Cms.Web.UI;
using Telerik.Web.UI;
using Telerik.WebControls;

namespace Telerik.Polls.WebControls
{
	[DefaultProperty("PollId"), ToolboxItem(typeof(PollBoxToolboxItem)), ToolboxData("<{0}:PollBox runat=server></{0}:PollBox>")]
	public class PollBox : SimpleControl, IEmptyControl
	{
		/// <summary>
		/// Served as LayoutTemplateName and named in the WebSysTemplate attribute of
		/// LayoutTemplatePath.
		/// </summary>
		public const string PollsLayoutTemplateName = "Telerik.Polls.Resources.ControlTemplates.Frontend.PollBox.ascx";
		#region Private Variables
		/// <summary>
		/// Only the Manager property fills this field, on first use.
		/// </summary>
		private PollManager manager;
		private ResultsBox resultsBox;

		/// <summary>
		/// Sized to the question count in CreateChildControls and filled per repeater item by
		/// QuestionsList_ItemCreated. Button_Click walks it with a counter that also indexes
		/// listControls, so both arrays must keep the same length and order.
		/// </summary>
		private ITextControl[] validatorLabels;
		/// <summary>
		/// Stays null until questions are bound, which is how IsEmpty tells that no poll form was
		/// built.
		/// </summary>
		private ListControl[] listControls;
		[Obsolete("This field is obsolete. Please us base.Container property instead.")]
		private PollBoxContainer cnt;
		private ITemplate itemTemplate;
		private string templatePath;
		private PlaceHolder[] placeHolders;
		/// <summary>
		/// Minutes an IP address stays locked after voting; CheckVisitorStatus reads it through
		/// IPReleaseTimeOut.
		/// </summary>
		private int ipReleaseTimeOut = 120;
		private bool ipBlocking = true;
		private bool showTotalVotesPreview = true;
		private bool showResultsLink = true;
		private bool validation = true;
		private string buttonText = "Vote!";
		private string radioButtonListCssClass = "RadioButtonListCssClass";
		private string dropDownListCssClass = "DropDownListCssClass";
		private string checkBoxListCssClass = "CheckBoxListCssClass";
		private string redirectionURL = string.Empty;
		/// <summary>
		/// Used as a format string whose {0} receives the poll's voter number.
		/// </summary>
		private string totalVotersText = Resources.Messages.TotalVoters;
		#endregion Private variables

		#region Private properties

		/// <summary>
		/// The manager is built with the ProviderName current at first access; later changes to
		/// ProviderName do not reach the cached instance.
		/// </summary>
		private PollManager Manager
		{
			get
			{
				if (this.manager == null)
				{
					manager = new PollManager(this.ProviderName);
				}
				return this.manager;
			}
		}

		/// <summary>
		/// Kept in view state so that later postbacks go straight to the results branch of
		/// CreateChildControls; an absent entry reads as false.
		/// </summary>
		private bool IsResultsBoxRendered
		{
			get
			{
				object value = this.ViewState["isResultsBoxRendered"];
				return value != null && (bool)value;
			}
			set
			{
				this.ViewState["isResultsBoxRendered"] = value;
			}
		}

		#endregion Private properties

		#region Public properties
		#region File Selectors

		public CssFileLink CssFileLink1
		{
			// Callers test this for null, so the template may omit it.
			get { return this.Container.GetControl<CssFileLink>("CssFileLink1", false); }
		}

		#endregion File Selectors
		#region Controls

		/// <summary>
		/// May be null; when present, content swaps happen inside it instead of in this control's
		/// own Controls.
		/// </summary>
		public RadAjaxControl AjaxControl
		{
			get { return this.Container.GetControl<RadAjaxControl>("ajaxControl", false); }
		}

		public ITextControl PollTitle
		{
			get { return this.Container.GetControl<ITextControl>("pollTitle", true); }
		}

		public IButtonControl VoteButton
		{
			get { return this.Container.GetControl<IButtonControl>("voteBtn", true); }
		}

		public ITextControl VoteInfo
		{
			get { return Container.GetControl<ITextControl>("voteInfo", true); }
		}

		public IButtonControl ResultsLink
		{
			get { return this.Container.GetControl<IButtonControl>("resultsLink", true); }
		}

		public Repeater QuestionsList
		{
			get { return this.Container.GetControl<Repeater>("questionsList", true); }
		}
		#endregion Controls
		#region Control Properties

		#region Render properties
		protected override HtmlTextWriterTag TagKey
		{
			get { return HtmlTextWriterTag.Div; }
		}
		#endregion Render properties
		#region Template properties

		/// <summary>
		/// Gets or sets the path to a custom layout template for the control.
		/// </summary>
		[Category("Appearance"), Browsable(true), Description("Gets or sets the path to a custom layout template for the control.")]
		[WebSysTemplate(PollsLayoutTemplateName, "PollBox_Template_Desc", "/Polls/", true, "2009-01-14")]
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

		public override string LayoutTemplateName
		{
			get { return PollsLayoutTemplateName; }
		}

		/// <summary>
		/// Returns the provider name as the extra template key, so templates can differ per
		/// provider.
		/// </summary>
		protected override string AdditionalTemplateKey
		{
			get { return this.ProviderName; }
		}

		#endregion Template properties
		#region Data properties

		/// <summary>
		/// Gets or sets the Polls Provider Name
		/// </summary>
		[Category("Data"), Themeable(false), DefaultValue(typeof(string), ""), Description("Gets or sets the Polls Provider Name")] 
		[WebSysDescription("D0000")]
		public string ProviderName
		{
			get
			{
				// An unset value reads as an empty string, never null.
				string providerName = (string)this.ViewState["ProviderName"];
				if (providerName != null)
				{
					return providerName;
				}
				return string.Empty;
			}
			set
			{
				this.ViewState["ProviderName"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the ID of the poll which will be displayed
		/// </summary>
		[Bindable(true), Category("Data"), WebSysDescription("D0001"), WebEditor("Telerik.Polls.WebControls.PollBoxEditor, Telerik.Polls"), Description("Gets or sets the ID of the poll which will be displayed")]
		public Guid PollId
		{
			get
			{
				// An unset value reads as Guid.Empty, and CreateChildControls builds nothing for
				// that value.
				object o = this.ViewState["PollId"];
				if (o != null)
				{
					return (Guid)o;
				}
				return Guid.Empty;
			}
			set
			{
				this.ViewState["PollId"] = value;
			}
		}
		#endregion Data properties
		#region ButtonTextDesctiption properties

		/// <summary>
		/// Gets or sets the Vote Button text.
		/// </summary>
		[Bindable(true), Category("Text"), DefaultValue("Vote!"), WebSysDescription("D0002"), Description("Gets or sets the Vote Button text.")]
		public string ButtonText
		{
			get
			{
				return this.buttonText;
			}
			set
			{
				this.buttonText = value;
			}
		}

		/// <summary>
		/// Gets or sets the text for the total voters number
		/// </summary>
		[Bindable(true), Category("Text"), DefaultValue("Total voters : {0}"), Description("Gets or sets the text for the total voters number")]
		public string TotalVotersText
		{
			get
			{
				return this.totalVotersText;
			}
			set
			{
				this.totalVotersText = value;
			}
		}

		#endregion ButtonTextDesctiption properties
		#region LinkProperties description properties

		/// <summary>
		/// Gets or sets a redirection Url to redirect after voting
		/// </summary>
		[Bindable(true), Category("General"), DefaultValue(""), WebSysDescription("D0003"), Description("Gets or sets a redirection Url to redirect after voting")]
		public string RedirectionURL
		{
			get
			{
				return this.redirectionURL;
			}
			set
			{
				this.redirectionURL = value;
			}
		}
		#endregion LinkProperties description properties
		#region General Properties

		/// <summary>
		/// Gets or sets whether to use validation for the polls questions
		/// </summary>
		[Browsable(true), Category("General"), DefaultValue("true"), Description("Gets or sets whether to use validation for the polls questions")]
		public bool Validation
		{
			get
			{
				return this.validation;
			}
			set
			{
				this.validation = value;
			}
		}

		/// <summary>
		/// Gets or sets the results box instance. Manages the display behaviour for the poll.
		/// </summary>
		[Browsable(true), Category("General"), PersistenceMode(PersistenceMode.InnerProperty), NotifyParentProperty(true), Description("Gets or sets the results box instance. Manages the display behaviour for the poll.")]
		public ResultsBox ResultsBox
		{
			get
			{
				if (resultsBox == null)
				{
					resultsBox = new ResultsBox();
				}

				return resultsBox;
			}
			set
			{
				this.resultsBox = value;
			}
		}

		#endregion General Properties
		#region Appearance

		/// <summary>
		/// Gets or sets whether to show total votes information.
		/// </summary>
		[Bindable(true), Category("Appearance"), DefaultValue(true), Description("Gets or sets whether to show total votes information.")]
		public bool ShowTotalVotesPreview
		{
			get
			{
				return this.showTotalVotesPreview;
			}
			set
			{
				this.showTotalVotesPreview = value;
			}
		}

		/// <summary>
		/// Gets or sets whether to show the poll title.
		/// </summary>
		[Bindable(true), Category("Appearance"), DefaultValue(true), Description("Gets or sets whether to show the poll title.")]
		public bool ShowTitle
		{
			// Stored on the ResultsBox instance, which the getter creates if needed;
			// CreateChildControls also reads it to decide whether PollTitle gets the poll title.
			get
			{
				return this.ResultsBox.ShowTitle;
			}
			set
			{
				this.ResultsBox.ShowTitle = value;
			}
		}

		/// <summary>
		/// Gets or sets the css class for a RadioButtonList if such is in use.
		/// </summary>
		[Bindable(true), Category("Appearance"), DefaultValue("RadioButtonListCssClass"), Description("Gets or sets the css class for a RadioButtonList if such is in use.")]
		public string RadioButtonListCssClass
		{
			get
			{
				return this.radioButtonListCssClass;
			}
			set
			{
				this.radioButtonListCssClass = value;
			}
		}

		/// <summary>
		/// Gets or sets the css class for a CheckBoxList if such is in use.
		/// </summary>
		[Bindable(true), Category("Appearance"), DefaultValue("CheckBoxListCssClass"), Description("Gets or sets the css class for a CheckBoxList if such is in use.")]
		public string CheckBoxListCssClass
		{
			get
			{
				return this.checkBoxListCssClass;
			}
			set
			{
				this.checkBoxListCssClass = value;
			}
		}

		/// <summary>
		/// Gets or sets the css class for a DropDownList  if such is in use.
		/// </summary>
		[Bindable(true), Category("Appearance"), DefaultValue("DropDownListCssClass"), Description("Gets or sets the css class for a DropDownList  if such is in use.")]
		public string DropDownListCssClass
		{
			get
			{
				return this.dropDownListCssClass;
			}
			set
			{
				this.dropDownListCssClass = value;
			}
		}

		/// <summary>
		/// Gets or sets whether to show a results link which redirects the user to the ResultsBox.
		/// </summary>
		[Browsable(true), Category("Appearance"), DefaultValue("true"), Description("Gets or sets whether to show a results link which redirects the user to the ResultsBox.")]
		public bool ShowResultsLink
		{
			get
			{
				return this.showResultsLink;
			}
			set
			{
				this.showResultsLink = value;
			}
		}

		/// <summary>
		/// Manages whether to show the results box after the user has voted or just show the thank you message.
		/// </summary>
		public bool ShowResults
		{
			get
			{
				// Defaults to true when never set.
				object o = this.ViewState["ShowResults"];
				if (o == null)
					return true;
				return (bool)o;
			}
			set
			{
				this.ViewState["ShowResults"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the control success message after the user has voted on the poll 
		/// </summary>
		public string ThankYouMessage
		{
			get
			{
				// Falls back to a fixed English message when never set.
				object o = this.ViewState["ThankYouMessage"];
				if (o == null)
					return "Thank you for voting on this poll!";
				return (string)o;
			}
			set
			{
				this.ViewState["ThankYouMessage"] = value;
			}
		}
		#endregion // Appearance
		#region Deprecated

		/// <summary>
		/// Gets or sets path to the template used for the rendering of the control.
		/// </summary>
		[Browsable(true), Category("Obsolete members"), Description("Gets or sets path to the template used for the rendering of the control.")]
		[Obsolete("This property is obsolete. Please use LayoutTemplatePath property instead.")]
		public string TemplatePath
		{
			get
			{
				return this.templatePath;
			}
			set
			{
				this.templatePath = value;
			}
		}

		/// <summary>
		/// Gets or sets the ItemTemplate template.
		/// </summary>
		[Browsable(false), Category("Obsolete members"), Description("Gets or sets the ItemTemplate template.")]
		[Obsolete("This property is obsolete. Please use LayoutTemplate property instead.")]
		public ITemplate ItemTemplate
		{
			get
			{
				// Forwards to LayoutTemplate, so both names share one template.
				return this.LayoutTemplate;
			}
			set
			{
				this.LayoutTemplate = value;
			}
		}

		/// <summary>
		/// This class is obsolete. Please do not use it anymore.
		/// </summary>
		[Obsolete("This class is obsolete. Please do not use it anymore.")]
		private class DefaultTemplate : ITemplate
		{
			public DefaultTemplate(PollBox parent)
			{
			}

			public void InstantiateIn(Control container)
			{
			}
		}

		/// <summary>
		/// This class is obsolete. Please use control's properties for accessing child controls.
		/// </summary>
		[Obsolete("This class is obsolete. Please use control's properties for accessing child controls.")]
		private class PollBoxContainer : GenericContainer<PollBox>
		{
			private RadAjaxControl ajaxControl;
			private ITextControl pollTitle;
			private IButtonControl voteBtn;
			private ITextControl voteInfo;
			private IButtonControl resultsLink;
			private Repeater questionsList;
			private bool optionalControlLoaded = false;

			public PollBoxContainer(PollBox owner) : base(owner) { }

			public RadAjaxControl AjaxControl
			{
				get
				{
					LoadOptionalControls();
					return this.ajaxControl;
				}
			}

			public ITextControl PollTitle
			{
				get
				{
					if (this.pollTitle == null)
					{
						this.pollTitle = (ITextControl)this.FindControl(typeof(ITextControl), "pollTitle", true);
					}

					return this.pollTitle;
				}
			}

			public IButtonControl VoteButton
			{
				get
				{
					if (this.voteBtn == null)
					{
						this.voteBtn = (IButtonControl)this.FindControl(typeof(IButtonControl), "voteBtn", true);
					}

					return this.voteBtn;
				}
			}

			public ITextControl VoteInfo
			{
				get
				{
					if (this.voteInfo == null)
					{
						this.voteInfo = (ITextControl)this.FindControl(typeof(ITextControl), "voteInfo", true);
					}

					return this.voteInfo;
				}
			}

			public IButtonControl ResultsLink
			{
				get
				{
					if (this.resultsLink == null)
					{
						this.resultsLink = (IButtonControl)this.FindControl(typeof(IButtonControl), "resultsLink", true);
					}

					return this.resultsLink;
				}
			}

			public Repeater QuestionsList
			{
				get
				{
					if (this.questionsList == null)
					{
						this.questionsList = this.FindRequiredControl<Repeater>("questionsList");
					}

					return this.questionsList;
				}
			}

			private void LoadOptionalControls()
			{
				// The flag makes the optional lookup run at most once, even when it finds nothing.
				if (!this.optionalControlLoaded)
				{
					this.ajaxControl = this.FindOptionalControl<RadAjaxControl>("ajaxControl");
					this.optionalControlLoaded = true;
				}
			}

		}
		#endregion Deprecated
		#endregion Control Properties
		#endregion Public properties

		#region Methods

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			// Sets the property itself, so the "PollBox" default stays in place after the first
			// render.
			if (string.IsNullOrEmpty(this.CssClass))
			{
				this.CssClass = "PollBox";
			}

			// Only the control style's attributes are written to the outer div.
			this.ControlStyle.AddAttributesToRender(writer);
		}

		protected override void CreateChildControls()
		{
			// The CSS link is optional in the template; when present it is given this control's
			// AssemblyInfo.
			if(this.CssFileLink1 != null)
			{
				this.CssFileLink1.AssemblyInfo = this.AssemblyInfo;
			}

			// Without a page or with an empty PollId no children are created, and IsEmpty then
			// reports true because listControls stays null.
			if (this.Page != null && this.PollId != Guid.Empty)
			{
				//check locked from resultsBox
				base.CreateChildControls();
				// Passing false only reads the lock state; no IP record is created or deleted
				// while building controls.
				if (this.CheckVisitorStatus(false) || this.IsResultsBoxRendered)
				{
					if (Manager.GetPollById(this.PollId) != null)
					{
						if (ShowResults)
						{
							ShowResultsBox();
							// Counts one results view each time this branch runs, including each
							// postback made after the results box was first shown.
							Manager.IncrementResultsViews(PollId, 1);
						}
						else
						{
							// Only the AJAX panel's contents are cleared when it exists, but the
							// span is always added to this control's own Controls.
							if (this.AjaxControl != null)
							{
								this.AjaxControl.Controls.Clear();
							}
							else
							{
								this.Controls.Clear();
							}
							HtmlGenericControl span = new HtmlGenericControl("span");
							span.InnerText = this.ThankYouMessage;
							Controls.Add(span);
						}
					}
				}
				else
				{
					if (Manager.GetPollById(this.PollId) != null)
					{
						IPollItem pollItem = Manager.GetPollById(this.PollId);
						if (ShowTitle)
						{
							PollTitle.Text = pollItem.Title;
						}

						// ArrayList.Adapter wraps the poll's Questions list, so Sort reorders it
						// in place; sorting before binding makes each repeater item index match
						// the array slots.
						ArrayList.Adapter(pollItem.Questions).Sort(new SortOrderComparer());

						// The three arrays are allocated before DataBind because the ItemCreated
						// handler writes into them by item index.
						validatorLabels = new ITextControl[pollItem.Questions.Count];
						listControls = new System.Web.UI.WebControls.ListControl[pollItem.Questions.Count];
						placeHolders = new PlaceHolder[pollItem.Questions.Count];

						QuestionsList.DataSource = pollItem.Questions;
						// The handler is attached before DataBind so it runs for every item that
						// binding creates.
						QuestionsList.ItemCreated += new RepeaterItemEventHandler(QuestionsList_ItemCreated);
						QuestionsList.DataBind();

						VoteButton.Command += new CommandEventHandler(Button_Click);
						if (ShowTotalVotesPreview)
						{
							// For example, a format of "Total voters : {0}" with a VoterNumber of
							// 42 shows "Total voters : 42".
							VoteInfo.Text = String.Format(TotalVotersText, pollItem.VoterNumber);
							if (ShowResultsLink)
							{
								// Disabling validation lets a visitor open the results without
								// answering any question.
								ResultsLink.CausesValidation = false;
								ResultsLink.Command += new CommandEventHandler(resultsLink_Command);
							}
							else
							{
								((Control)ResultsLink).Visible = false;
							}
						}
						else
						{
							((Control)VoteInfo).Visible = false;
						}

						// This also hides the results link on the path where ShowTotalVotesPreview
						// is false.
						if (!ShowResultsLink)
						{
							((Control)ResultsLink).Visible = false;
						}
					}
				}
				// Runs for every request that has a page and a non-empty PollId, whichever branch
				// was taken.
				VoteButton.Text = this.buttonText;	
			}
		}

		private void resultsLink_Command(object sender, CommandEventArgs e)
		{
			ShowResultsBox();
		}

		/// <summary>
		/// Depends on validatorLabels and listControls having been filled by CreateChildControls on
		/// this same postback.
		/// </summary>
		protected virtual void Button_Click(object sender, EventArgs e)
		{

			if (Validation)
			{
				int i = 0;
				bool isValid = false;
				// For example, with three questions and only the second unanswered, label 1 is
				// shown, labels 0 and 2 are hidden, and the method returns before counting
				// anything.
				foreach (ITextControl c in this.validatorLabels)
				{
					if (listControls[i].SelectedItem == null)
					{
						((Control)c).Visible = true;
						// Despite its name, this flag becomes true when any question has no
						// selection, and a true value stops the vote.
						isValid = true;
					}
					else
					{
						((Control)c).Visible = false;
					}
					i++;
				}
				if (isValid)
					return;//no ready tp evaluate poll yet
			}

			Manager.IncrementVoterCount(PollId, 1); //this will be done in anyway, no matter if this visitor is locked out

			// Passing true records or refreshes this visitor's IP entry; the result tells whether
			// the address was already locked before this vote.
			bool isLocked = this.CheckVisitorStatus(true);

			if (!isLocked)
			{
				// Each entry is one question. A CheckBoxList counts every checked answer. A
				// single-choice list counts just its selected value, which the validation above
				// requires to be present when Validation is on; without it an unanswered
				// question counts nothing.
				foreach (ListControl lc in this.listControls)
				{
					if (lc is CheckBoxList)
					{
						CheckBoxList cbl = (CheckBoxList)lc;
						foreach (ListItem l in cbl.Items)
						{
							if (l.Selected)
							{
								// Item values hold the answer IDs bound through DataValueField, so
								// they parse back into Guids.
								Manager.IncrementAnswerCount(new Guid(l.Value), 1);
							}
						}
					}
					else
					{
						if (lc.SelectedItem != null)
							Manager.IncrementAnswerCount(new Guid(lc.SelectedValue), 1);
					}
				}
			}

			if (!string.IsNullOrEmpty(RedirectionURL))
			{
				// Response.Redirect with a single argument ends the current response.
				Context.Response.Redirect(RedirectionURL);
			}
			else
			{
				ShowResultsBox();
			}
			if (!string.IsNullOrEmpty(RedirectionURL))
			{
				Context.Response.Redirect(RedirectionURL);
				return;
			}
			if (ShowResults)
			{
				ShowResultsBox();
			}
			else
			{
				if (this.AjaxControl != null)
				{
					this.AjaxControl.Controls.Clear();
				}
				else
				{
					this.Controls.Clear();
				}
				HtmlGenericControl span = new HtmlGenericControl("span");
				span.InnerText = ThankYouMessage;
				Controls.Add(span);
			}
		}

		private void QuestionsList_ItemCreated(object sender, RepeaterItemEventArgs e)
		{
			// DataItem is set because items are created during the DataBind call in
			// CreateChildControls.
			IQuestionItem questionItem = (IQuestionItem)e.Item.DataItem;

			ListControl answersList = null;
			// Only the three listed layouts are handled.
			switch (questionItem.Layout)
			{
					case QuestionLayout.Checkbox :
						answersList = new CheckBoxList();
						answersList.CssClass = CheckBoxListCssClass;
						((CheckBoxList)answersList).RepeatLayout = RepeatLayout.Flow;
						break;
					case QuestionLayout.DropDownList :
						answersList = new DropDownList();
						answersList.CssClass = DropDownListCssClass;
						break;
					case QuestionLayout.RadioButton :
						answersList = new RadioButtonList();
						// The radio list is the only list type that copies this control's Enabled
						// value.
						answersList.Enabled = this.Enabled;
						answersList.CssClass = RadioButtonListCssClass;
						((RadioButtonList)answersList).RepeatLayout = RepeatLayout.Flow;
						break;
			}

			// Naming the list after the question ID gives it the same ID on every request, so
			// ASP.NET can match posted selections back to it.
			answersList.ID = questionItem.ID.ToString();

			// Answers are sorted in place, in the same way as the questions.
			ArrayList.Adapter(questionItem.Answers).Sort(new SortOrderComparer());
			answersList.DataSource = questionItem.Answers;
			answersList.DataTextField = "Text";
			// The values are answer IDs; Button_Click turns each selected value back into a Guid.
			answersList.DataValueField = "ID";
			answersList.DataBind();

			// Stored at the repeater item index so it lines up with the validator label for the
			// same question.
			this.listControls[e.Item.ItemIndex] = answersList;

			// Only direct children of the repeater item are searched, for a PlaceHolder with ID
			// "answersList" and a text control with ID "validator"; if the template lacks the
			// validator, its slot stays null.
			foreach (Control c in e.Item.Controls)
			{
				if (c is PlaceHolder && c.ID == "answersList")
				{
					((PlaceHolder)c).Controls.Add(answersList);
				}
				if (c is ITextControl && c.ID == "validator")
				{
					validatorLabels[e.Item.ItemIndex] = c as ITextControl;
				}
			}
		}

		/// <summary>
		/// Manages the layout after the user has voted and redirects the user to the ResultsBox
		/// </summary>
		protected virtual void ShowResultsBox()
		{
			// Without a container nothing is replaced and the rendered flag stays unset.
			if (this.Container != null)
			{
				if (this.AjaxControl != null)
				{
					this.AjaxControl.Controls.Clear();
				}
				else
				{
					this.Controls.Clear();
				}

				//setting up the control
				this.ResultsBox.ProviderName = this.ProviderName;
				// The results box is given the same provider and poll as this control before it is
				// added.
				this.ResultsBox.PollId = this.PollId;

				if (this.AjaxControl != null)
				{
					this.AjaxControl.Controls.Add(ResultsBox);
				}
				else
				{
					this.Controls.Add(this.ResultsBox);
				}
				// Makes later postbacks rebuild the results box through the IsResultsBoxRendered
				// check in CreateChildControls.
				this.IsResultsBoxRendered = true;
			}
		}

		#region Ip Blocking
		/// <summary>
		/// Checks whether to display the poll box or the results box depending on the ip address of the local visitor
		/// </summary>
		private bool CheckVisitorStatus(bool storeStatus)
		{
			bool isLocked = false;
			if (this.ipBlocking)
			{
				bool newChange = false;
				// REMOTE_ADDR is the address of the connection the request arrived on.
				string ipAddress = this.Context.Request.ServerVariables["REMOTE_ADDR"];

				IIpAddressItem ipAddressItem;

				try
				{
					ipAddressItem = Manager.GetIPAddress(this.PollId, ipAddress);
					// Both sides use local server time from DateTime.Now.
					if (DateTime.Now > ipAddressItem.VoteDate.AddMinutes(IPReleaseTimeOut))
					{
						if (storeStatus)
						{
							Manager.DeleteIPAddress(this.PollId, ipAddress);
							newChange = true;
						}
					}
					else
					{
						isLocked = true;
					}
				}
				catch
				{
					// Any exception from the lookup or the date check is treated as having no
					// entry for this address, so a new one is written when storing.
					newChange = true;
				}

				if (newChange)
				{
					if (storeStatus)
					{
						// The new entry starts a fresh lock period from the current time.
						IIpAddressItem ipItem = Manager.CreateIpAddress();
						ipItem.PollID = this.PollId;
						ipItem.Address = ipAddress;
						ipItem.VoteDate = DateTime.Now;
						Manager.UpdateIpAddress(ipItem);
					}
				}
			}

			return isLocked;
		}

		/// <summary>
		/// Gets or sets the IP locking duration time in minutes.
		/// </summary>
		[Bindable(true), Category("Security"), DefaultValue(120), Description("Gets or sets the IP locking duration time in minutes.")]
		public int IPReleaseTimeOut
		{
			get
			{
				return this.ipReleaseTimeOut;
			}
			set
			{
				this.ipReleaseTimeOut = value;
			}
		}

		/// <summary>
		/// Gets or sets whether to use IP blocking. If true the duration is set by the IPReleaseTimeOut_Description property
		/// </summary>
		[Bindable(true), Category("Security"), DefaultValue(true), Description("Gets or sets whether to use IP blocking. If true the duration is set by the IPReleaseTimeOut_Description property")]
		public bool IPBlocking
		{
			get
			{
				return this.ipBlocking;
			}
			set
			{
				this.ipBlocking = value;
			}
		}
		#endregion
		#endregion //Methods

		#region IEmptyControl Members

		[Browsable(false)]
		public virtual bool IsEmpty
		{
			get
			{
				bool res = false;

				// True when neither the results box was shown nor any questions were bound, such
				// as with an empty PollId or a poll the manager cannot find.
				if (!IsResultsBoxRendered && listControls == null)
				{
					res = true;
				}

				return res;
			}
		}

		public virtual string SetEmptyControlDefaultMessage()
		{
			// The message comes from the polls resource strings.
			return Resources.Messages.SelectPollForEdit;
		}

		#endregion
	}
}
