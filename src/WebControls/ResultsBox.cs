/*
 * Shows the results of one poll as its questions, each with answers drawn as small horizontal bar
 * charts next to a percentage. CreateChildControls lets the base class build the layout template
 * and then, when PollId is set, can clear the chart image folder before it loads the poll through
 * a PollManager for ProviderName. It then either shows a no-votes message and stops, or writes the
 * vote total and binds the sorted questions to the outer repeater. Each question item binds its
 * sorted answers to a nested repeater, and each answer item gets its own chart whose bar length
 * comes from a right margin sized to the answer's share of its question's votes. PollId,
 * ProviderName, PercentageFormat and the bar sizes live in ViewState; the other settings are plain
 * fields.
 */
using System;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;

using Telerik.Personalization;
using Telerik.Security;
using Telerik.Framework;
using Telerik.Utilities;
using Telerik.Web.UI;
using Telerik.Charting;
using Telerik.Cms.Web.UI;
using Telerik.Polls.Resources;

using System.Resources;
using System.IO;
using System.Drawing;

namespace Telerik.Polls.WebControls
{
    /// <summary>
    /// Control for rendering the results of a poll.
    /// </summary>
    [DefaultProperty("PollId"), ToolboxData("<{0}:ResultsBox runat=server></{0}:ResultsBox>")]
    public class ResultsBox : SimpleControl
    {
        /// <summary>
        /// LayoutTemplateName returns this resource name, and the WebSysTemplate attribute on
        /// LayoutTemplatePath names it too.
        /// </summary>
        public const string PollsLayoutTemplateName = "Telerik.Polls.Resources.ControlTemplates.Frontend.ResultsBoxNoLegend.ascx";
   
        /// <summary>
        /// Every chart writes its images to this folder, which CleanUpPollsTempDirectory clears
        /// when CleanUpPollsTempDir is set.
        /// </summary>
        protected const string PollsTempDir = "~/App_Data/Polls_Temp";
        /// <summary>
        /// The one file the cleanup keeps, matched without regard to case.
        /// </summary>
        protected const string PollsTempDirReadme = "ReadMe.txt";

        private PollManager manager;
        private bool showTitle = true;
        private bool showInOneColor = false;
        private bool useAutomaticHeight = true;
        private ITemplate itemTemplate;
        /// <summary>
        /// {0} receives poll.VoterNumber, so 12 voters yield "Total of votes : 12 ".
        /// </summary>
        private string totalOfVotesText = "Total of votes : {0} ";
        private string templatePath = null;
        private System.Drawing.Color itemsColor = System.Drawing.Color.LightGreen;
        /// <summary>
        /// Loaded in CreateChildControls and held for the rest of the request.
        /// </summary>
        private IPollItem poll;

        /// <summary>
        /// Gets or sets whether files within the Polls temp directory will be deleted upon page request.
        /// </summary>
        [WebSysDescription("ResultsBox_Desc"), Category("Behavior")]
        public bool CleanUpPollsTempDir { get; set; }
        /// <summary>
        /// Gets or sets the ID of the poll which will be displayed
        /// </summary>
        [
        Bindable(true),
        Category("Data"),
        WebSysDescription("D0001"),
        Description("Gets or sets the ID of the poll which will be displayed")
        ]
        public Guid PollId
        {
            // An unset ID reads as Guid.Empty, which CreateChildControls treats as no poll and so
            // builds no results.
            get
            {
                object o = this.ViewState["PollId"];

                if (o != null)
                    return (Guid)o;

                return Guid.Empty;
            }
            set
            {
                this.ViewState["PollId"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the Polls Provider Name
        /// </summary>
        [
        Category("Data"),
        Themeable(false),
        WebSysDescription("D0000"),
        DefaultValue(""),
        Description("Gets or sets the Polls Provider Name")
        ]
        public string ProviderName
        {
            // Null reads as empty; the value selects the PollManager provider and also serves as
            // the additional template key.
            get
            {
                string providerName = (string)this.ViewState["ProviderName"];

                if (providerName != null)
                    return providerName;
                else
                    return string.Empty;
            }
            set
            {
                this.ViewState["ProviderName"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the text for the total voters number
        /// </summary>
        [
        Bindable(true),
        Category("Text"),
        DefaultValue("Total of votes : {0}"),
        Description("Gets or sets the text for the total voters number")
        ]
        public string TotalOfVotesText
        {
            // Held in a field and not in ViewState, so it has to be set again on every request,
            // for example in markup.
            get
            {
                return totalOfVotesText;
            }
            set
            {
                totalOfVotesText = value;
            }
        }

        /// <summary>
        /// Gets or sets whether to show the poll title.
        /// </summary>
        [
        Bindable(true),
        Category("Appearance"),
        DefaultValue(true),
        Description("Gets or sets whether to show the poll title."),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        PersistenceMode(PersistenceMode.Attribute)
        ]
        public bool ShowTitle
        {
            get
            {
                return showTitle;
            }
            set
            {
                showTitle = value;
            }
        }       

        /// <summary>
        /// Gets or sets whether to use one color for the chart items. If true the ItemsColor property is used to set the color.
        /// </summary>
        [
        Category("Appearance"),
        DefaultValue(false),
        Description("Gets or sets whether to use one color for the chart items. If true the ItemsColor property is used to set the color.")
        ]
        public bool ShowInOneColor
        {
            get
            {
                return showInOneColor;
            }
            set
            {
                showInOneColor = value;
            }
        }

        /// <summary>
        /// Gets or sets the color for the answer items if the ShowInOneColor property is set to true.
        /// </summary>
        [
        Category("Appearance"),
        Description("Gets or sets the color for the answer items if the ShowInOneColor property is set to true.")
        ]
        public Color ItemsColor
        {
            get
            {
                return itemsColor;
            }
            set
            {
                itemsColor = value;
            }
        }

        /// <summary>
        /// Gets or sets whether to automtically resize the chart height if the UseLegend property is set to true. The height is calculated through the BarsHeight property.
        /// </summary>
        [
        Browsable(true),
        Category("Appearance"),
        Description("Gets or sets whether to automtically resize the chart height if the UseLegend property is set to true. The height is calculated through the BarsHeight property."),
        DefaultValue("true")
        ]
        public bool UseAutomaticHeight
        {
            get
            {
                return useAutomaticHeight;
            }
            set
            {
                useAutomaticHeight = value;
            }
        }

        /// <summary>
        /// Gets or sets path to the template used for the rendering of the control.
        /// </summary>
        [
        Browsable(true),
        Category("Obsolete members"),
        Obsolete("This property is obsolete. Please use LayoutTemplatePath instead."),
        Description("Gets or sets path to the template used for the rendering of the control.")
        ]
        public string TemplatePath
        {
            get
            {
                return templatePath;
            }
            set
            {
                templatePath = value;
            }
        }

        /// <summary>
        /// Gets or sets the ItemTemplate template.
        /// </summary>
        [
        Browsable(false),
        Category("Obsolete members"),
        Obsolete("This property is obsolete. Please use LayoutTemplate property instead."),
        Description("Gets or sets the ItemTemplate template.")
        ]
        public ITemplate ItemTemplate
        {
            // Forwards to LayoutTemplate, so both properties read and write the same template.
            get
            {
                return LayoutTemplate;
            }
            set
            {
                LayoutTemplate = value;
            }
        }

        #region SimpleControl implementation

        /// <summary>
        /// Gets or sets the path to a custom layout template for the control.
        /// </summary>
        [WebSysTemplate(PollsLayoutTemplateName, "ResultsBox_Template_Desc", "/Polls/", true, "2009-01-14"),
        Category("Appearance"),
        Browsable(true),
        Description("Gets or sets the path to a custom layout template for the control.")
        ]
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
        /// Gets the name of the file containing a control layout template.
        /// </summary>
        public override string LayoutTemplateName
        {
            get
            {
                return ResultsBox.PollsLayoutTemplateName;
            }
        }

        #endregion

        /// <summary>
        /// Gets or sets the format of the polls results.
        /// </summary>
        [
        Category("Appearance"),
        Description("Gets or sets the format of the polls results."),
        DefaultValue("{0:F2}")
        ]
        public string PercentageFormat
        {
            // A null or empty stored format falls back to "{0:F2}", which shows a percentage of
            // 33.333 as "33.33".
            get
            {
                string format = (string)this.ViewState["PercentageFormat"];

                if (!String.IsNullOrEmpty(format))
                    return format;

                return "{0:F2}";
            }
            set
            {
                this.ViewState["PercentageFormat"] = value;
            }
        }


        /// <summary>
        /// Gets or sets chart width.
        /// </summary>
        [
        Category("Appearance"),
        Description("Gets or sets chart width."),
        DefaultValue(typeof(Unit), "150px")
        ]
        public Unit BarsWidth
        {
            // The stored Unit is turned into a string and parsed back; when unset, the chart is
            // 150px wide.
            get
            {
                object w = this.ViewState["BarsWidth"];
                if (w != null)
                    return Unit.Parse(w.ToString());

                return Unit.Parse("150px");
            }
            set
            {
                this.ViewState["BarsWidth"] = value;
            }
        }

        /// <summary>
        /// Gets or sets chart height.
        /// </summary>
        [
        Category("Appearance"),
        Description("Gets or sets chart height."),
        DefaultValue(typeof(Unit), "40px")
        ]
        public Unit BarsHeight
        {
            // When unset, the chart is 40px high.
            get
            {
                object h = this.ViewState["BarsHeight"];
                if (h != null)
                    return Unit.Parse(h.ToString());

                return Unit.Parse("40px");
            }
            set
            {
                this.ViewState["BarsHeight"] = value;
            }
        }

        /// <summary>
        /// Gets the provider name used as an additional template key.
        /// </summary>
        protected override string AdditionalTemplateKey
        {
            get
            {
                return this.ProviderName;
            }
        }


        /// <summary>
        /// Created once per control instance, so a change to ProviderName after the first use does
        /// not change the provider.
        /// </summary>
        private PollManager Manager
        {
            get
            {
                if (manager == null)
                {
                    manager = new PollManager(this.ProviderName);
                }

                return manager;
            }
        }

        /// <summary>
        /// Suppresses rendering of the begin tag.
        /// </summary>
        /// <param name="writer"> The HTML writer to write out to </param>
        public override void RenderBeginTag(HtmlTextWriter writer)
        {
        }

        /// <summary>
        /// Paired with RenderBeginTag, so no closing tag is written either.
        /// </summary>
        public override void RenderEndTag(HtmlTextWriter writer)
        {
        }

        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                return HtmlTextWriterTag.Div;
            }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            this.CssClass = String.IsNullOrEmpty(this.CssClass) ? "ResultsBox" : this.CssClass;
        }

       
        /// <summary>
        /// Gets the CSS file link control.
        /// </summary>
        public CssFileLink CssFileLink1
        {
            get
            {
                // The title, vote text and CSS link getters are checked for null before use, while
                // QuestionList and InitialMessage are used without a check, so the template must
                // supply those two IDs.
                return this.Container.GetControl<CssFileLink>("CssFileLink1", false);
            }
        }

        /// <summary>
        /// Gets the ITextControl.
        /// </summary>
        public ITextControl PollTitle
        {
            get
            {
                return this.Container.GetControl<ITextControl>("pollTitle", false);
            }
        }

        /// <summary>
        /// Gets the QuestionList.
        /// </summary>
        public Repeater QuestionList
        {
            get
            {
                return this.Container.GetControl<Repeater>("questionsList", true);
            }
        }

        /// <summary>
        /// Gets the votes text control.
        /// </summary>
        public ITextControl VotesText
        {
            get
            {
                return this.Container.GetControl<ITextControl>("votesText", false);
            }
        }

        /// <summary>
        /// Gets the initial messages control.
        /// </summary>
        public ITextControl InitialMessage
        {
            get
            {
                return this.Container.GetControl<ITextControl>("initialMessage", true);
            }
        }

        #region Obsollete Container Wrapper

        [Obsolete("This field is obsolete. Please us base.Container property instead.")]
        private ResultsBoxContainer cnt;

        [Obsolete("This class is obsolete. Please use control properties to access child controls.")]
        private class ResultsBoxContainer : GenericContainer<ResultsBox>
        {
            public ResultsBoxContainer(ResultsBox owner) : base(owner) { }

            private ITextControl initialMessage;
            public ITextControl InitialMessage
            {
                get
                {
                    if (initialMessage == null)
                    {
                        initialMessage = (ITextControl)FindControl(typeof(ITextControl), "initialMessage", true);
                    }

                    return initialMessage;
                }
            }

            private ITextControl votesText;
            public ITextControl VotesText
            {
                get
                {
                    if (votesText == null)
                    {
                        votesText = (ITextControl)FindControl(typeof(ITextControl), "votesText", false);
                    }

                    return votesText;
                }
            }

            private Repeater questionsList;
            public Repeater QuestionList
            {
                get
                {
                    if (questionsList == null)
                    {
                        questionsList = FindRequiredControl<Repeater>("questionsList");
                    }

                    return questionsList;
                }
            }

            private ITextControl pollTitle;
            public ITextControl PollTitle
            {
                get
                {
                    if (pollTitle == null)
                    {
                        pollTitle = (ITextControl)FindControl(typeof(ITextControl), "pollTitle", false);
                    }

                    return pollTitle;
                }
            }
        }

        [Obsolete("This class is obsolete. Please do not use it anymore.")]
        private class DefaultTemplate : ITemplate
        {
            public void InstantiateIn(Control container)
            {
            }
        }

        #endregion   

        /// <summary>
        /// The base call builds the layout template first, so the child getters below can find
        /// their controls.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            if (PollId != Guid.Empty)
            {
                if (CleanUpPollsTempDir)
                    CleanUpPollsTempDirectory();

                if (this.CssFileLink1 != null)
                {
                    // GetType gives the runtime type, so a subclass passes its own type.
                    this.CssFileLink1.AssemblyInfo = this.GetType();
                }

                poll = Manager.GetPollById(this.PollId);

                if (ShowTitle && PollTitle != null)
                {
                    PollTitle.Text = poll.Title;
                }

                // If no answer has a vote, only the no-votes message is set; the vote total and
                // the question list stay unbound.
                bool voted = HasVoted(poll);

                if (!voted)
                {
                    this.InitialMessage.Text = Messages.NoVotesSoFar;
                    return;
                }

                if (this.VotesText != null)
                    this.VotesText.Text = string.Format(TotalOfVotesText, poll.VoterNumber);

                // The handler is attached before DataBind so that it runs for each question item.
                this.QuestionList.ItemDataBound += new RepeaterItemEventHandler(this.QuestionList_ItemDataBound);
                // ArrayList.Adapter wraps the questions list, so Sort reorders poll.Questions in
                // place with SortOrderComparer before the repeater enumerates it.
                System.Collections.ArrayList.Adapter(poll.Questions).Sort(new SortOrderComparer());
                this.QuestionList.DataSource = poll.Questions;
                this.QuestionList.DataBind();
            }
        }

        /// <summary>
        /// Only files directly in the folder are deleted; subfolders are left alone. The inner
        /// catch logs a failed delete and goes on to the next file, while the outer catch logs a
        /// failure to list the folder. Because this runs before binding, images written by this
        /// request's charts come after the cleanup.
        /// </summary>
        protected virtual void CleanUpPollsTempDirectory()
        {
            //Files in the directory Polls_Temp are deleted, except ReadMe.txt 
            if (this.Page != null)
            {
                string temp_Directory = this.Page.Server.MapPath(PollsTempDir);
                DirectoryInfo temp_Info = new DirectoryInfo(temp_Directory);

                if (temp_Info.Exists)
                {
                    try
                    {
                        foreach (FileInfo fi in temp_Info.GetFiles())
                        {
                            if (!fi.Name.Equals(PollsTempDirReadme, StringComparison.OrdinalIgnoreCase))
                            {
                                try
                                {
                                    fi.Delete();
                                }
                                catch (Exception ex)
                                {
                                    Log.Exception(ex);
                                }
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        Log.Exception(exc);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a chart with one series holding one item, with no legend, title, X axis, border
        /// or plot margins, so the single bar can fill the whole BarsWidth by BarsHeight area.
        /// Images go to PollsTempDir without session storage. An override must keep at least one
        /// series with one item, or repeater_ItemDataBound throws.
        /// </summary>
        protected virtual RadChart CreateRadChart()
        {
            RadChart chart = new RadChart();
            chart.ID = "answerChart";
            chart.EnableViewState = false;
            chart.Legend.Visible = false;
            chart.ChartTitle.Visible = false;
            chart.SeriesOrientation = ChartSeriesOrientation.Horizontal;
            chart.Width = this.BarsWidth;
            chart.Height = this.BarsHeight;
            chart.UseSession = false;
            chart.TempImagesFolder = PollsTempDir;
            chart.Appearance.Border.Visible = false;
            chart.Appearance.Border.Color = Color.Transparent;
            chart.Appearance.BarWidthPercent = 100;
            chart.Appearance.FillStyle.MainColor = Color.AliceBlue;
            chart.PlotArea.Appearance.Dimensions.Margins.Bottom = Telerik.Charting.Styles.Unit.Pixel(0);
            chart.PlotArea.Appearance.Dimensions.Margins.Top = Telerik.Charting.Styles.Unit.Pixel(0);
            chart.PlotArea.Appearance.Dimensions.Margins.Right = Telerik.Charting.Styles.Unit.Pixel(0);
            chart.PlotArea.Appearance.Dimensions.Margins.Left = Telerik.Charting.Styles.Unit.Pixel(0);
            chart.PlotArea.XAxis.Visible = Telerik.Charting.Styles.ChartAxisVisibility.False;
            chart.PlotArea.Appearance.Border.Visible = false;
            chart.PlotArea.Appearance.FillStyle.FillType = Telerik.Charting.Styles.FillType.Solid;
            chart.PlotArea.Appearance.FillStyle.MainColor = Color.Transparent;
            chart.Series.Add(new ChartSeries());
            chart.Series[0].Items.Add(new ChartSeriesItem());

            return chart;
        }

        /// <summary>
        /// Unless ShowInOneColor is set, the color comes from the answer's ARGB integer. The bar is
        /// shortened by a right margin equal to the share of the width not earned by votes: at a
        /// width of 150 and 40 percent, r = 150 - 0.4 * 150 = 90, which leaves a 60px bar. At 33.33
        /// percent, r = 100.005, which the int cast truncates to 100.
        /// </summary>
        protected virtual RadChart SetChartColors(RadChart chart, IAnswerItem answer)
        {
            Color color;
            if (!this.ShowInOneColor)
            {
                color = System.Drawing.Color.FromArgb(answer.ChartColor);
            }
            else
            {
                color = this.ItemsColor;
            }

            chart.Series[0].Items[0].Appearance.FillStyle.MainColor = color;

            chart.PlotArea.Appearance.Dimensions.Margins.Bottom = Telerik.Charting.Styles.Unit.Pixel(0);
            chart.PlotArea.Appearance.Dimensions.Margins.Top = Telerik.Charting.Styles.Unit.Pixel(0);
            chart.PlotArea.Appearance.Dimensions.Margins.Left = Telerik.Charting.Styles.Unit.Pixel(0);


            int r = (int)(chart.Width.Value - this.GetAnswerPercent(answer) / 100 * chart.Width.Value);

            chart.PlotArea.Appearance.Dimensions.Margins.Right = Telerik.Charting.Styles.Unit.Pixel(r);

            return chart;
        }

        /// <summary>
        /// Sums the vote counts of every answer of the same question and returns this answer's
        /// share of that sum in percent; counts of 3 and 1 give 75 and 25. A zero total returns 0
        /// rather than dividing by zero. The result can differ from ans.Percentage, which only
        /// feeds the percentage text.
        /// </summary>
        private double GetAnswerPercent(IAnswerItem ans)
        {
            double totalVotes = 0;
            foreach (IAnswerItem answer in ans.Question.Answers)
            {
                totalVotes += answer.VoteCount;
            }

            if (totalVotes == 0)
                return 0;

            return ((ans.VoteCount / totalVotes) * 100);
        }

        /// <summary>
        /// Returns true at the first answer with a positive vote count in any question, and false
        /// when no answer has a vote or the poll has no questions.
        /// </summary>
        private bool HasVoted(IPollItem poll)
        {
            foreach (IQuestionItem question in poll.Questions)
            {
                foreach (IAnswerItem ans in question.Answers)
                {
                    if (ans.VoteCount > 0)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only data rows are handled, so header, footer and separator rows are skipped. A question
        /// item with no "answersList" repeater shows no answers. The answers are sorted in place
        /// the same way as the questions.
        /// </summary>
        private void QuestionList_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                IQuestionItem question = (IQuestionItem)e.Item.DataItem;

                if (question != null)
                {
                    Repeater repeater = e.Item.FindControl("answersList") as Repeater;

                    if (repeater != null)
                    {
                        repeater.ItemDataBound += new RepeaterItemEventHandler(this.repeater_ItemDataBound);
                        System.Collections.ArrayList.Adapter(question.Answers).Sort(new SortOrderComparer());
                        repeater.DataSource = question.Answers;
                        repeater.DataBind();
                    }
                }
            }
        }

        /// <summary>
        /// For each answer row with a "chartPanel" panel, a new chart is added to that panel and
        /// then given the answer's vote count as its single value, its color and its bar length.
        /// </summary>
        private void repeater_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                Panel chartPlaceHolder = e.Item.FindControl("chartPanel") as Panel;

                if (chartPlaceHolder != null)
                {
                    RadChart chart = this.CreateRadChart();

                    chartPlaceHolder.Controls.Add(chart);

                    if (chart.Series.Count == 0 || chart.Series[0].Items.Count == 0)
                    {
                        // The message is formatted with the chart ID.
                        throw new NotSupportedException(string.Format(Messages.NoItemInChart, "answerChart"));
                    }

                    IAnswerItem ans = (IAnswerItem)e.Item.DataItem;

                    if (ans != null)
                    {
                        ITextControl percentage = e.Item.FindControl("percentage") as ITextControl;

                        if (percentage != null)
                            percentage.Text = string.Format(PercentageFormat, ans.Percentage);

                        // Replaces the values of the one series with the answer's raw vote count;
                        // the bar's visible length comes from the right margin set in
                        // SetChartColors.
                        chart.Series[0].SetValues(new double[] { ans.VoteCount });

                        chart = SetChartColors(chart, ans);
                    }
                }
            }
        }

    }
}
