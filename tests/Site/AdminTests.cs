/*
 * Drives the polls control panel over HTTP as a signed-in administrator and checks it through the
 * rendered HTML: listing per provider, postbacks on the new and edit screens, saving, counter and
 * address resets, preview, deletion, date filters and how a View-only editor is treated. All
 * classes of the site collection share one running site, so polls pile up across tests and each
 * title carries a fresh Guid to stay unique.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

namespace Telerik.Polls.Tests.Site
{
    /// <summary>
    /// The module's control panel: list and filters, create, edit, preview and delete.
    /// </summary>
    [Collection("site")]
    public class AdminTests
    {
        private readonly SiteFixture site;
        private readonly WebSession admin;

        public AdminTests(SiteFixture site)
        {
            this.site = site;
            // xUnit builds a new instance for each test, so every test gets its own signed-in
            // session and cookie jar.
            this.admin = new WebSession(site).SignIn("admin", "admin");
        }

        [Fact]
        public void ListShowsThePollsOrTheWelcome()
        {
            // Expects the Archive provider to hold no polls yet; in these tests only the lines
            // below create polls under Archive.
            Assert.Contains("There are no polls yet.", this.admin.Get("Admin/Default.aspx?Provider=Archive").Text);

            // Each provider lists its own polls.
            string title = "Listed " + Guid.NewGuid(), archived = "Archived " + Guid.NewGuid();
            this.admin.CreatePoll(title, "Up or down?", "Up", "Down");
            this.admin.CreatePollWith("Archive", null, archived, "Then or now?", "Then", "Now");
            string polls = this.admin.Get("Admin/Default.aspx?Provider=Polls").Text;
            Assert.Contains(title, polls);
            Assert.DoesNotContain(archived, polls);
            string archive = this.admin.Get("Admin/Default.aspx?Provider=Archive").Text;
            Assert.Contains(archived, archive);
            Assert.DoesNotContain(title, archive);
        }

        [Fact]
        public void UnsavedAnswerIsDeleted()
        {
            this.admin.Get("Admin/Default.aspx?View=all/PollItemNew");

            // The new poll screen starts with three answer rows, ctl00 to ctl02; deleting the
            // third before any save must leave two, counted by their rendered text boxes.
            this.admin.Post(target: this.admin.Target("questionFields$ctl00$answerFields$ctl02$deleteAnswer"));

            Assert.Equal(2, Regex.Matches(this.admin.Page, "answerTxtBox\" id=").Count);
        }

        [Fact]
        public void NewPollWithTwoQuestionsIsSaved()
        {
            string title = "Two questions " + Guid.NewGuid();
            this.admin.Get("Admin/Default.aspx?View=all/PollItemNew");
            // Adding a question is a postback, so the title and first question text go with it and
            // survive into the screen that now has a second question block, ctl01.
            this.admin.Post(new Dictionary<string, string> { { "pollTitle", title }, { "questionFields$ctl00$questionText", "First?" } }, target: this.admin.Target("addQuestion"));
            var values = new Dictionary<string, string> { { "questionFields$ctl01$questionText", "Second?" }, { "questionFields$ctl01$qtypes", "Checkbox" } };
            // Fills three answers for each question; the ctl0 prefix only forms the right names
            // for indexes under ten.
            for (int i = 0; i < 3; i++)
            {
                values["questionFields$ctl00$answerFields$ctl0" + i + "$answerTxtBox"] = "One" + i;
                values["questionFields$ctl01$answerFields$ctl0" + i + "$answerTxtBox"] = "Two" + i;
            }
            // The leading $ makes the button name match only a field ending in $okBtn.
            this.admin.Post(values, button: "$okBtn");

            Assert.Contains("The poll was created.", this.admin.Text);
            this.site.PlacePoll(this.admin.PollId(title));
            WebSession visitor = new WebSession(this.site).Get("Default.aspx");
            // Text folds tags and white space, so the question and its answers read as one line;
            // only the second question, set to Checkbox, gives the three check boxes.
            Assert.Contains("First? One0 One1 One2", visitor.Text);
            Assert.Equal(3, Regex.Matches(visitor.Page, "type=\"checkbox\"").Count);
        }

        [Fact]
        public void EditAddsAnAnswerDeletesAQuestionAndChangesAColour()
        {
            string id = this.admin.CreatePoll("Edited " + Guid.NewGuid(), "Keep?", "A", "B", "C");
            string edit = "Admin/Default.aspx?View=all/PollItemEdit&Param=" + id;
            // Adds a second question and saves it as Drop?, so the later edit has a question to
            // delete.
            this.admin.Get(edit).Post(target: this.admin.Target("addQuestion"));
            this.admin.Post(new Dictionary<string, string> { { "questionFields$ctl01$questionText", "Drop?" } }, button: "$okBtn");

            // The title typed before adding an answer survives the postback and is saved.
            this.admin.Get(edit).Post(new Dictionary<string, string> { { "pollTitle", "Renamed " + id } }, target: this.admin.Target("questionFields$ctl00$addAnswer"));
            // Deletes that second question by postback; the answer added just before is the first
            // question's fourth row, ctl03, filled in the save below.
            this.admin.Post(target: this.admin.Target("questionFields$ctl01$deleteQuestion"));
            this.admin.Post(new Dictionary<string, string> { { "questionFields$ctl00$answerFields$ctl03$answerTxtBox", "D" }, { "questionFields$ctl00$answerFields$ctl00$colorPicker", "#ff0000" } }, button: "$okBtn");

            Assert.Contains("The poll was saved.", this.admin.Text);
            Assert.Contains("Renamed " + id, this.admin.Text);
            this.admin.Get(edit);
            Assert.DoesNotContain("Drop?", this.admin.Page);
            // Reloading the edit screen shows what was stored: one question with four answer
            // boxes, D among them, and the first answer's new colour.
            Assert.Equal(4, Regex.Matches(this.admin.Page, "answerTxtBox\" id=").Count);
            Assert.Contains("value=\"D\"", this.admin.Page);
            Assert.Contains("value=\"#ff0000\"", this.admin.Page);
        }

        [Fact]
        public void ResetVotesAndReleaseAddresses()
        {
            string id = this.admin.CreatePoll("Reset " + Guid.NewGuid(), "Yes?", "Yes", "No");
            this.site.PlacePoll(id);
            new WebSession(this.site).Get("Default.aspx").Vote("Yes");

            this.admin.Get("Admin/Default.aspx?View=all/PollItemEdit&Param=" + id);
            // Resets the counters from the edit screen; a fresh session then finds the public page
            // without votes.
            Assert.Contains("The votes were reset.", this.admin.Post(target: this.admin.Target("resetCounters")).Text);
            Assert.Contains("No votes so far.", new WebSession(this.site).Get("Default.aspx").Text);

            Assert.Contains("Blocked addresses were released", this.admin.Post(target: this.admin.Target("releaseBlockedIps")).Text);
            Assert.Contains("voteBtn", new WebSession(this.site).Get("Default.aspx").Page);
        }

        [Fact]
        public void PreviewShowsThePoll()
        {
            string title = "Preview " + Guid.NewGuid();
            this.admin.CreatePoll(title, "Seen?", "Seen", "Unseen");

            // The link is searched in the raw HTML, where & appears as &amp;; Link decodes the
            // href it finds.
            string preview = this.admin.Get(this.admin.Link("PollItemPreview&amp;Param=" + this.admin.PollId(title))).Text;

            Assert.Contains("Seen? Seen Unseen", preview);
            Assert.Contains("Edit this poll", preview);

            // A poll that does not exist leaves the panel its own title.
            Assert.Contains("<h1>Polls</h1>", this.admin.Get("Admin/Default.aspx?View=all/PollItemPreview&Param=" + Guid.NewGuid()).Page);
        }

        [Fact]
        public void DeleteRemovesThePoll()
        {
            string title = "Deleted " + Guid.NewGuid();
            this.admin.CreatePoll(title, "Gone?", "Yes", "No");

            // Takes the first postback target ending in delete after the title's anchor, which is
            // that row's delete link; [^&]* stops at the encoded quote.
            string row = Regex.Match(this.admin.Page, Regex.Escape(title) + @"</a>.*?__doPostBack\(&#39;([^&]*delete)&#39;", RegexOptions.Singleline).Groups[1].Value;
            this.admin.Post(target: row);

            Assert.DoesNotContain(title, this.admin.Get("Admin/Default.aspx").Text);
        }

        [Fact]
        public void FiltersByDateRange()
        {
            string title = "Dated " + Guid.NewGuid();
            this.admin.CreatePoll(title, "When?", "Now", "Later");
            // Polls carry the date they were created, so a range of today alone must include the
            // new one.
            string today = DateTime.Now.ToString("yyyy-MM-dd");

            this.admin.Post(new Dictionary<string, string> { { "fromDatePicker", today }, { "toDatePicker", today } }, button: "pollsByDateViewCommand");
            Assert.Contains(title, this.admin.Text);
            this.admin.Post(new Dictionary<string, string> { { "fromDatePicker", "2001-01-01" }, { "toDatePicker", "2001-01-31" } }, button: "pollsByDateViewCommand");
            Assert.DoesNotContain(title, this.admin.Text);

            // An inverted range is refused where it was entered.
            this.admin.Post(new Dictionary<string, string> { { "fromDatePicker", today }, { "toDatePicker", "2001-01-31" } }, button: "pollsByDateViewCommand");
            Assert.Contains("Pick both dates, the second not before the first.", this.admin.Text);
        }

        [Fact]
        public void EditorWithoutRightsIsNotOfferedCreateOrDelete()
        {
            // Leaves the Editors role with View only, column 0, before the editor signs in.
            this.admin.SetEditorRights(0);
            string title = "Not yours " + Guid.NewGuid();
            string edit = "Admin/Default.aspx?View=all/PollItemEdit&Param=" + this.admin.CreatePoll(title, "Mine?", "Yes", "No");

            WebSession editor = new WebSession(this.site).SignIn("editor", "editor").Get("Admin/Default.aspx");

            Assert.DoesNotContain("Create a poll", editor.Text);
            // The row runs from the title to its closing </tr>; it still shows the word Delete,
            // but no postback target ending in delete, so there is no live delete link.
            string row = Regex.Match(editor.Page, Regex.Escape(title) + ".*?</tr>", RegexOptions.Singleline).Value;
            Assert.Contains("Delete", row);
            Assert.DoesNotContain("delete&#39;", row);

            // Deleting a question or an answer posted back from the edit screen is refused.
            foreach (string command in new[] { "questionFields$ctl00$answerFields$ctl00$deleteAnswer", "questionFields$ctl00$deleteQuestion" })
            {
                // Each pass hands the admin's freshly rendered edit screen and its URL to the
                // editor session, so the editor posts that form under its own cookies; the server
                // must answer with a status other than 200, which Send turns into
                // InvalidOperationException.
                editor.Page = this.admin.Get(edit).Page;
                editor.Url = this.admin.Url;
                Assert.Throws<InvalidOperationException>(() => editor.Post(target: editor.Target(command)));
            }
            Assert.Contains("Mine?", this.admin.Get(edit).Page);
            Assert.Contains("value=\"Yes\"", this.admin.Page);
        }
    }
}
