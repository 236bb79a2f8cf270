/*
 * Exercises the database provider through PollManager against SQLite: storing whole poll graphs,
 * filtering and sorting, counters, vote addresses, per-application data and per-request object
 * reuse. NewPoll builds a poll with one question and its answers, then saves them all with a
 * single UpdatePoll. The Question, Answers and Answer helpers read that first question and its
 * answers from any loaded poll. Each test gets a fresh manager from TestDatabase.Manager, and
 * tests that filter put a fresh Guid in their titles.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web;
using Telerik.Polls.Data;
using Telerik.Polls.WebControls;
using Xunit;

namespace Telerik.Polls.Tests
{
    /// <summary>
    /// The database provider against SQLite, through PollManager.
    /// </summary>
    public class ProviderTests
    {
        private readonly PollManager manager = TestDatabase.Manager();

        /// <summary>
        /// Questions and answers are created through the manager against their parent and saved
        /// only by the one UpdatePoll on the poll. SortOrder follows argument order, so answers
        /// read back in the order given.
        /// </summary>
        private IPollItem NewPoll(string title, params string[] answers)
        {
            IPollItem poll = manager.CreatePoll();
            poll.Title = title;
            IQuestionItem question = manager.CreateQuestion(poll);
            question.Text = "Q of " + title;
            for (int i = 0; i < answers.Length; i++)
            {
                IAnswerItem answer = manager.CreateAnswer(question);
                answer.Text = answers[i];
                answer.SortOrder = i;
            }
            manager.UpdatePoll(poll);
            return poll;
        }

        private static IQuestionItem Question(IPollItem poll)
        {
            // Polls built by NewPoll have exactly one question, so index 0 is it.
            return (IQuestionItem)poll.Questions[0];
        }

        private static IAnswerItem[] Answers(IPollItem poll)
        {
            return Question(poll).Answers.Cast<IAnswerItem>().ToArray();
        }

        private static IAnswerItem Answer(IPollItem poll, int index)
        {
            return Answers(poll)[index];
        }

        [Fact]
        public void StoresReadsBackAndVotes()
        {
            IPollItem poll = NewPoll("Favourite colour", "Red", "Blue");

            IPollItem stored = manager.GetPollById(poll.ID);
            Assert.Equal("Favourite colour", stored.Title);
            Assert.Single(stored.Questions);
            Assert.Equal(new[] { "Red", "Blue" }, Answers(stored).Select(a => a.Text));

            // One voter and one vote for Blue: 1 of 1 answer votes gives Blue 100 and Red 0.
            manager.IncrementVoterCount(poll.ID, 1);
            manager.IncrementAnswerCount(Answer(stored, 1).ID, 1);
            stored = manager.GetPollById(poll.ID);
            Assert.Equal(1, stored.VoterNumber);
            Assert.Equal(100.0, Answer(stored, 1).Percentage);
            Assert.Equal(0.0, Answer(stored, 0).Percentage);
            // A random Guid names no poll, so the lookup gives null rather than throwing.
            Assert.Null(manager.GetPollById(Guid.NewGuid()));
        }

        [Fact]
        public void FiltersAndSorts()
        {
            // The fresh token limits the title filter to this test's three polls. b carries it in
            // upper case, so the match must ignore case.
            string token = Guid.NewGuid().ToString("N");
            IPollItem a = NewPoll("alpha " + token);
            // The pauses give a, b and c distinct creation times, so creation order is a reliable
            // sort key.
            Thread.Sleep(20);
            IPollItem b = NewPoll("Beta " + token.ToUpperInvariant());
            Thread.Sleep(20);
            IPollItem c = NewPoll("gamma " + token);
            NewPoll("unrelated");
            a.VoterNumber = 5; a.Owner = "Mary Smith"; manager.UpdatePoll(a);
            b.VoterNumber = 9; b.Owner = "john"; manager.UpdatePoll(b);
            c.VoterNumber = 1; c.Owner = "JOHNNY"; manager.UpdatePoll(c);

            var filter = new PollsQueryFilter { Title = token };
            Func<string, Guid[]> ids = sort => manager.GetPolls(filter, sort).Select(p => p.ID).ToArray();
            // With no sort expression, the newest poll comes first: c, b, a.
            Assert.Equal(new[] { c.ID, b.ID, a.ID }, manager.GetPolls(filter).Select(p => p.ID));
            Assert.Equal(new[] { a.ID, b.ID, c.ID }, ids("CreationDate"));
            Assert.Equal(new[] { b.ID, a.ID, c.ID }, ids("VoterNumber DESC"));
            Assert.Equal(new[] { a.ID, b.ID, c.ID }, ids("Title"));
            // An expression that is not a plain column is not applied, and the result is the
            // default newest-first order c, b, a.
            Assert.Equal(new[] { c.ID, b.ID, a.ID }, ids("Title; DROP TABLE polls_Polls"));

            // The owner filter matches case-insensitively on part of the name. "John" matches john
            // and JOHNNY but not Mary Smith, and sorting by Owner puts john before JOHNNY.
            filter.Owner = "John";
            Assert.Equal(new[] { b.ID, c.ID }, ids("Owner"));

            // The polls were created after midnight today, so an EndDate of today must include the
            // whole day for all three to match. An end of yesterday or a start of tomorrow leaves
            // none.
            filter = new PollsQueryFilter { Title = token, StartDate = DateTime.Today, EndDate = DateTime.Today };
            Assert.Equal(3, manager.GetPolls(filter).Count);
            filter.EndDate = DateTime.Today.AddDays(-1);
            Assert.Empty(manager.GetPolls(filter));
            filter = new PollsQueryFilter { Title = token, StartDate = DateTime.Today.AddDays(1) };
            Assert.Empty(manager.GetPolls(filter));
        }

        [Fact]
        public void UpdatePollStoresTheWholeGraph()
        {
            IPollItem poll = NewPoll("Graph", "one", "two", "three");
            IPollItem edited = manager.GetPollById(poll.ID);
            IAnswerItem dropped = Answer(edited, 1);
            // Removing the answer from the loaded question and saving the poll deletes its row, as
            // the null from GetAnswerById shows.
            Question(edited).Answers.Remove(dropped);
            Answer(edited, 0).Text = "uno";
            IQuestionItem added = manager.CreateQuestion(edited);
            added.Text = "Second";
            added.Layout = QuestionLayout.Checkbox;
            added.SortOrder = 1;
            manager.CreateAnswer(added).Text = "yes";
            manager.UpdatePoll(edited);

            IPollItem stored = manager.GetPollById(poll.ID);
            Assert.Equal(new[] { "uno", "three" }, Answers(stored).Select(a => a.Text));
            Assert.Null(manager.GetAnswerById(dropped.ID));
            Assert.Equal(QuestionLayout.Checkbox, manager.GetQuestionById(added.ID).Layout);
            Assert.Equal("yes", Assert.Single(manager.GetAnswers(added.ID)).Text);

            // Deleting the added question leaves only the first question from NewPoll.
            manager.DeleteQuestion(added.ID);
            Assert.Single(manager.GetQuestions(poll.ID));
        }

        [Fact]
        public void DeletePollRemovesItsQuestionsAnswersAndAddresses()
        {
            IPollItem poll = NewPoll("Doomed", "x", "y");
            IIpAddressItem ip = manager.CreateIpAddress();
            ip.PollID = poll.ID;
            ip.Address = "10.1.1.1";
            manager.UpdateIpAddress(ip);
            // TotalOfPolls counts every poll in the database, so the test compares against its own
            // count from just before the delete.
            int total = manager.TotalOfPolls();

            manager.DeletePoll(poll.ID);

            Assert.Equal(total - 1, manager.TotalOfPolls());
            Assert.Null(manager.GetPollById(poll.ID));
            // These IDs come from the in-memory graph NewPoll returned, which still holds them
            // after the delete.
            Assert.Null(manager.GetQuestionById(Question(poll).ID));
            Assert.Null(manager.GetAnswerById(Answer(poll, 0).ID));
            Assert.Empty(manager.GetIPs(poll.ID));
        }

        [Fact]
        public void CountersAddUpAndReset()
        {
            IPollItem poll = NewPoll("Counters", "a", "b", "c");
            manager.IncrementVoterCount(poll.ID, 4);
            // A negative increment subtracts: 4 then -1 leaves 3 voters.
            manager.IncrementVoterCount(poll.ID, -1);
            manager.IncrementAnswerCount(Answer(poll, 0).ID, 3);
            manager.IncrementAnswerCount(Answer(poll, 1).ID, 1);
            manager.IncrementResultsViews(poll.ID, 2);

            IPollItem stored = manager.GetPollById(poll.ID);
            Assert.Equal(3, stored.VoterNumber);
            Assert.Equal(2, ((PollItem)stored).ResultsViews);
            // Percentages are shares of all answer votes, not of voters. 3, 1 and 0 of 4 votes
            // give 75, 25 and 0, although there are 3 voters.
            Assert.Equal(new[] { 75.0, 25.0, 0.0 }, Answers(stored).Select(a => a.Percentage));

            manager.ResetVotes(poll.ID);
            stored = manager.GetPollById(poll.ID);
            Assert.Equal(0, stored.VoterNumber);
            Assert.All(Answers(stored), a => Assert.Equal(0, a.VoteCount));
            // With no votes left, the percentage reads 0.
            Assert.Equal(0.0, Answer(stored, 0).Percentage);
        }

        [Fact]
        public void AddressesAreFoundByPollAndAddress()
        {
            IPollItem poll = NewPoll("Addresses", "a");
            IPollItem other = NewPoll("Other addresses", "a");
            DateTime voted = DateTime.Now.AddMinutes(-5);
            foreach (string address in new[] { "10.0.0.1", "10.0.0.2" })
            {
                IIpAddressItem ip = manager.CreateIpAddress();
                ip.PollID = poll.ID;
                ip.Address = address;
                ip.VoteDate = voted;
                manager.UpdateIpAddress(ip);
            }

            IIpAddressItem found = manager.GetIPAddress(poll.ID, "10.0.0.1");
            // The vote date comes back within a second of what was stored and as Local kind, so
            // comparisons with DateTime.Now hold.
            Assert.Equal(voted, found.VoteDate, TimeSpan.FromSeconds(1));
            Assert.Equal(DateTimeKind.Local, found.VoteDate.Kind);
            Assert.Null(manager.GetIPAddress(poll.ID, "10.0.0.3"));
            // Addresses are kept per poll: the same address under another poll is not found.
            Assert.Null(manager.GetIPAddress(other.ID, "10.0.0.1"));
            Assert.Equal(2, manager.GetIPs(poll.ID).Count);

            // Saving a found address again stores its new date, which the next lookup returns.
            found.VoteDate = DateTime.Now;
            manager.UpdateIpAddress(found);
            Assert.Equal(found.VoteDate, manager.GetIPAddress(poll.ID, "10.0.0.1").VoteDate, TimeSpan.FromSeconds(1));

            manager.DeleteIPAddress(poll.ID, "10.0.0.1");
            Assert.Null(manager.GetIPAddress(poll.ID, "10.0.0.1"));
            manager.DeleteIPAddresses(poll.ID);
            Assert.Empty(manager.GetIPs(poll.ID));
        }

        [Fact]
        public void VariablesAndPollsAreKeptPerApplication()
        {
            PollManager other = new PollManager("other");
            string first = Guid.NewGuid().ToString(), second = Guid.NewGuid().ToString(), others = Guid.NewGuid().ToString();
            // Variables are kept per application: the second set replaces the first, and the
            // "other" manager keeps its own value.
            other.SetVariable(Variables.SecurityRootID, others);
            manager.SetVariable(Variables.SecurityRootID, first);
            manager.SetVariable(Variables.SecurityRootID, second);
            Assert.Equal(second, manager.GetVariable(Variables.SecurityRootID));
            Assert.Equal(others, other.GetVariable(Variables.SecurityRootID));
            // A variable name that was never set reads as null.
            Assert.Null(manager.Provider.GetVariable("never set"));

            IPollItem poll = NewPoll("Mine", "a");
            // A poll stored by one application is invisible to a manager for another, whether
            // looked up by ID or listed.
            Assert.Null(other.GetPollById(poll.ID));
            Assert.Null(other.GetAnswerById(Answer(poll, 0).ID));
            Assert.DoesNotContain(other.GetAllPolls(), p => p.ID == poll.ID);
        }

        [Fact]
        public void SameObjectsWithinOneRequest()
        {
            IPollItem poll = NewPoll("Request", "a", "b");
            // With an HttpContext present, the manager hands back the same objects within the
            // request. The finally clears it, so later loads and other tests are not served from
            // it.
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(new StringWriter()));
            try
            {
                IPollItem loaded = manager.GetPollById(poll.ID);
                Assert.Same(loaded, manager.GetPollById(poll.ID));
                IAnswerItem first = Answer(loaded, 0);
                Assert.Same(first, manager.GetAnswerById(first.ID));
                Assert.Same(Question(loaded), manager.GetQuestionById(Question(loaded).ID));
                // A question that was created but never saved is not found by ID, even within the
                // request.
                Assert.Null(manager.GetQuestionById(manager.CreateQuestion(loaded).ID));

                // Counter changes reach objects already loaded in this request: loaded and first
                // change in place, without a reload.
                manager.IncrementVoterCount(poll.ID, 1);
                manager.IncrementAnswerCount(first.ID, 2);
                Assert.Equal(1, loaded.VoterNumber);
                Assert.Equal(2, first.VoteCount);

                // Deleting an answer also removes it from the question already loaded in this
                // request.
                manager.DeleteAnswer(Answer(loaded, 1).ID);
                Assert.Single(Question(loaded).Answers);

                manager.ResetVotes(poll.ID);
                Assert.Equal(0, loaded.VoterNumber);
                Assert.Equal(0, first.VoteCount);
            }
            finally
            {
                HttpContext.Current = null;
            }

            // Outside a request each load gives a new object, and the delete made inside the
            // request was stored, so one answer remains.
            IPollItem fresh = manager.GetPollById(poll.ID);
            Assert.NotSame(fresh, manager.GetPollById(poll.ID));
            Assert.Single(Question(fresh).Answers);
        }
    }
}
