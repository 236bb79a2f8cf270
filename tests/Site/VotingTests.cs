/*
 * Places polls on the public page by writing page.txt, then votes as anonymous visitors and reads
 * the results, checking counting, validation, the address lock, the results link and the picker
 * that saves the chosen poll.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Telerik.Polls.Tests.Site
{
    /// <summary>
    /// The public page and the page editor: voting, results and the poll picker.
    /// </summary>
    [Collection("site")]
    public class VotingTests
    {
        private readonly SiteFixture site;
        private readonly WebSession admin;

        public VotingTests(SiteFixture site)
        {
            this.site = site;
            this.admin = new WebSession(site).SignIn("admin", "admin");
        }

        /// <summary>
        /// A new session loaded with the public page; it carries no cookies but shares the loopback
        /// address of every other session.
        /// </summary>
        private WebSession Visitor()
        {
            return new WebSession(this.site).Get("Default.aspx");
        }

        [Fact]
        public void VoteCountsAndShowsResults()
        {
            string title = "Lunch " + Guid.NewGuid();
            this.site.PlacePoll(this.admin.CreatePoll(title, "What do you eat?", "Soup", "Salad", "Pasta"));

            string results = this.Visitor().Vote("Salad").Text;

            // One vote out of one gives 100.00% for Salad and 0.00% for the other answers.
            Assert.Contains("Salad 100.00%", results);
            Assert.Contains("Soup 0.00%", results);
            Assert.Contains("Total of votes : 1", results);
        }

        [Fact]
        public void CheckBoxQuestionCountsEveryTickedBox()
        {
            this.site.PlacePoll(this.admin.CreatePollWith(null, "Checkbox", "Dishes " + Guid.NewGuid(), "Which dishes?", "Soup", "Salad", "Pie"));

            string results = this.Visitor().Vote("Soup", "Pie").Text;

            // Two ticked boxes in one submission each count once: 1 of 2 answer counts gives
            // 50.00% each, while the total counts the single submission.
            Assert.Contains("Soup 50.00% Salad 0.00% Pie 50.00%", results);
            Assert.Contains("Total of votes : 1", results);
        }

        [Fact]
        public void UnansweredQuestionIsRefusedAndCountsNothing()
        {
            string id = this.admin.CreatePoll("Refused " + Guid.NewGuid(), "Tea or coffee?", "Tea", "Coffee");
            this.site.PlacePoll(id);

            WebSession visitor = this.Visitor().Post(button: "voteBtn");

            Assert.Contains("Please answer this question.", visitor.Text);
            // The results link shows that the refused vote counted nothing.
            Assert.Contains("No votes so far.", visitor.Post(target: visitor.Target("resultsLink")).Text);

            // Without validation the vote is taken, and the unanswered question counts nothing.
            this.site.PlacePoll(id, "Validation=False");
            // page.txt is rewritten with Validation=False; the same empty post now goes through
            // and still shows no votes.
            Assert.Contains("No votes so far.", this.Visitor().Post(button: "voteBtn").Text);
        }

        [Fact]
        public void PickerSavesTheChosenPollForThePublicPage()
        {
            string title = "Picked " + Guid.NewGuid();
            string id = this.admin.CreatePoll(title, "Which colour?", "Red", "Blue");

            WebSession editor = this.admin.Get("Editor.aspx");
            // Group 2 is the postback argument, a row number, of the grid row whose title cell
            // holds this poll.
            string row = Regex.Match(editor.Page, @"__doPostBack\(&#39;([^&]*)&#39;,&#39;(\d+)&#39;\)[^\n]*?<td class=""gridTitle"">" + Regex.Escape(title)).Groups[2].Value;
            // Posting the grid target with that argument selects the row; savePollId then stores
            // the selection.
            editor.Post(target: editor.Target("pollsRadGrid1"), argument: row).Post(button: "savePollId");

            // The picker writes the chosen id into the copy's page.txt, which the public page then
            // shows.
            Assert.Contains("PollId=" + id, File.ReadAllText(Path.Combine(this.site.SitePath, "App_Data", "page.txt")));
            Assert.Contains(title, this.Visitor().Text);
        }

        [Fact]
        public void AddressIsLockedUntilItsTimeOut()
        {
            string id = this.admin.CreatePoll("Locked " + Guid.NewGuid(), "Rain or sun?", "Rain", "Sun");
            this.site.PlacePoll(id);
            this.Visitor().Vote("Sun");

            // A second visit from the same address gets the results, not the form.
            WebSession again = this.Visitor();
            // This session shares no cookies with the one that voted, only the address.
            Assert.DoesNotContain("voteBtn", again.Page);
            Assert.Contains("Total of votes : 1", again.Text);

            // With no time out the lock has expired by the next visit, and the vote counts.
            this.site.PlacePoll(id, "IPReleaseTimeOut=0");
            // With IPReleaseTimeOut=0 the same address gets the form again and its vote makes the
            // total 2.
            WebSession later = this.Visitor();
            Assert.Contains("voteBtn", later.Page);
            Assert.Contains("Total of votes : 2", later.Vote("Rain").Text);
        }

        [Fact]
        public void ResultsLinkAndThankYouText()
        {
            string id = this.admin.CreatePoll("Thanks " + Guid.NewGuid(), "Cats or dogs?", "Cats", "Dogs");
            // ShowResults=False is expected to replace the results after voting with a thank-you
            // text.
            this.site.PlacePoll(id, "ShowResults=False");

            WebSession looker = this.Visitor();
            Assert.Contains("No votes so far.", looker.Post(target: looker.Target("resultsLink")).Text);

            Assert.Contains("Thank you for voting on this poll!", this.Visitor().Vote("Dogs").Text);
        }
    }
}
