/*
 * Stores polls with their questions and answers, voter IP records and named variables in five
 * tables, using ADO.NET's provider-neutral connection and command types. Every statement built
 * here filters on, or fills, the Application column through the @App parameter that CreateCommand
 * adds. Initialize must run first to pick the factory and connection string; the first Open then
 * expands |DataDirectory| and runs the embedded schema script once, under a lock. Reads go through
 * LoadPolls, which builds whole poll graphs in three queries. Polls read during an HTTP request go
 * into a per-request cache, which writes and counter updates patch in place so later reads in that
 * request match the database.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Configuration.Provider;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Web;
using System.Web.Hosting;

using Telerik.Polls.WebControls;
using Telerik.Security;

namespace Telerik.Polls.Data
{
    /// <summary>
    /// Keeps polls in a database reached through ADO.NET's DbProviderFactories. The config entry names
    /// a connection string ("connectionStringName"), whose providerName picks the factory; the rows
    /// of each "applicationName" (default "/") are kept apart.
    /// </summary>
    public class DbPollsProvider : PollsProvider
    {
        /// <summary>
        /// Used when the sort is missing or unrecognised, and for single-poll lookups; it puts the
        /// newest polls first.
        /// </summary>
        private const string DefaultOrder = "CreationDate DESC";

        private string applicationName;
        private string connectionString;
        private DbProviderFactory factory;
        /// <summary>
        /// Read and set only while schemaLock is held, so concurrent first requests apply the
        /// schema once per provider instance.
        /// </summary>
        private bool schemaApplied;
        private readonly object schemaLock = new object();

        public override string Application
        {
            get { return this.applicationName; }
        }

        public override void Initialize(string name, NameValueCollection config)
        {
            if (config == null)
                throw new ArgumentNullException("config");

            base.Initialize(name, config);

            // When the attribute is absent or empty, rows are kept under "/".
            this.applicationName = config["applicationName"];
            if (string.IsNullOrEmpty(this.applicationName))
                this.applicationName = "/";

            string connectionStringName = config["connectionStringName"];
            if (string.IsNullOrEmpty(connectionStringName))
                throw new ProviderException("The attribute 'connectionStringName' is missing or empty.");

            // The lookup returns null for an unknown name; that case and a missing providerName
            // both end in the ProviderException below.
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[connectionStringName];
            if (settings == null || string.IsNullOrEmpty(settings.ProviderName))
                throw new ProviderException(string.Format(
                    "The connection string '{0}' is not configured or has no providerName.", connectionStringName));

            // GetFactory throws when no factory is registered under that invariant name, so a bad
            // providerName fails here at start-up rather than on the first query.
            this.factory = DbProviderFactories.GetFactory(settings.ProviderName);
            this.connectionString = settings.ConnectionString;
        }

        #region Poll Methods

        public override IList<IPollItem> GetPolls(PollsQueryFilter queryFilter)
        {
            return this.GetPolls(queryFilter, null);
        }

        public override IList<IPollItem> GetPolls(PollsQueryFilter queryFilter, string sortExp)
        {
            // Parameters are gathered as a flat list of name/value pairs, the form CreateCommand
            // expects, for example "@Start", date, "@End", date.
            string where = string.Empty;
            List<object> parameters = new List<object>();
            if (queryFilter != null && queryFilter.StartDate.HasValue)
            {
                where += " AND CreationDate >= @Start";
                parameters.Add("@Start");
                parameters.Add(queryFilter.StartDate.Value);
            }
            if (queryFilter != null && queryFilter.EndDate.HasValue)
            {
                // The end day is included as a whole.
                where += " AND CreationDate < @End";
                parameters.Add("@End");
                // Example: an EndDate at any hour of a day becomes midnight at the start of the
                // next day, so every time on the end day passes the < @End test.
                parameters.Add(queryFilter.EndDate.Value.Date.AddDays(1));
            }

            List<IPollItem> result = new List<IPollItem>();
            // Date criteria are applied in SQL and text criteria in memory afterwards; items are
            // appended in read order, so the ORDER BY from GetOrderBy is kept.
            foreach (PollItem poll in this.LoadPolls(where, GetOrderBy(sortExp), parameters.ToArray()))
            {
                // Text criteria are matched here, so case is ignored for any letters.
                if (queryFilter == null ||
                    (ContainsText(poll.Title, queryFilter.Title) && ContainsText(poll.Owner, queryFilter.Owner)))
                    result.Add(poll);
            }
            return result;
        }

        public override IList<IPollItem> GetAllPolls()
        {
            return this.GetPolls(null, null);
        }

        public override IPollItem GetPollById(Guid id)
        {
            // A poll already loaded in this request is returned as the same object.
            // GetQuestionById and GetAnswerById rely on this so the items they return sit in their
            // poll's lists.
            PollItem poll = this.GetCachedPoll(id);
            if (poll != null)
                return poll;

            // DefaultOrder is only there because LoadPolls needs an ORDER BY; the ID filter
            // matches at most one row.
            List<PollItem> polls = this.LoadPolls(" AND ID = @ID", DefaultOrder, "@ID", id);
            if (polls.Count == 0)
                return null;

            poll = polls[0];
            Dictionary<Guid, PollItem> cache = this.RequestCache;
            if (cache != null)
                cache[id] = poll;
            return poll;
        }

        public override int TotalOfPolls()
        {
            // Convert.ToInt32 accepts whichever integer type the provider returns for COUNT(*).
            return Convert.ToInt32(this.ExecuteScalar("SELECT COUNT(*) FROM polls_Polls WHERE Application = @App"));
        }

        public override void DeletePoll(Guid id)
        {
            using (DbConnection connection = this.Open())
            using (DbTransaction transaction = connection.BeginTransaction())
            {
                // Child rows are deleted before the poll row, all in one transaction. If any
                // statement throws, the transaction is disposed without Commit and the earlier
                // deletes roll back.
                this.Execute(connection, transaction, "DELETE FROM polls_Answers WHERE PollID = @ID AND Application = @App", "@ID", id);
                this.Execute(connection, transaction, "DELETE FROM polls_Questions WHERE PollID = @ID AND Application = @App", "@ID", id);
                this.Execute(connection, transaction, "DELETE FROM polls_IpAddresses WHERE PollID = @ID AND Application = @App", "@ID", id);
                this.Execute(connection, transaction, "DELETE FROM polls_Polls WHERE ID = @ID AND Application = @App", "@ID", id);
                transaction.Commit();
            }

            // The cached poll is dropped only after the commit, so a failed delete leaves the
            // cache as it was.
            Dictionary<Guid, PollItem> cache = this.RequestCache;
            if (cache != null)
                cache.Remove(id);
        }

        public override IPollItem CreatePoll()
        {
            // The poll exists only in memory until UpdatePoll stores it; the owner is the current
            // user and the creation time is local now.
            PollItem poll = new PollItem(Guid.NewGuid());
            poll.Owner = UserManager.GetCurrentUserName();
            poll.CreationDate = DateTime.Now;
            return poll;
        }

        /// <summary>
        /// Stores the poll with its questions and answers; stored ones no longer in it are removed.
        /// </summary>
        public override void UpdatePoll(IPollItem UpdatedPoll)
        {
            if (UpdatedPoll == null)
                throw new ArgumentNullException("UpdatedPoll");

            // These collect the id of every question and answer saved, so stored rows of this poll
            // not among them can be pruned afterwards.
            List<Guid> questionIds = new List<Guid>();
            List<Guid> answerIds = new List<Guid>();

            using (DbConnection connection = this.Open())
            using (DbTransaction transaction = connection.BeginTransaction())
            {
                // Each save is an upsert: an UPDATE by id, then an INSERT when no row matched, so
                // new and existing items go through the same path.
                this.SavePoll(connection, transaction, UpdatedPoll);
                foreach (IQuestionItem question in UpdatedPoll.Questions)
                {
                    this.SaveQuestion(connection, transaction, question, UpdatedPoll.ID);
                    questionIds.Add(question.ID);
                    foreach (IAnswerItem answer in question.Answers)
                    {
                        this.SaveAnswer(connection, transaction, answer, question.ID, UpdatedPoll.ID);
                        answerIds.Add(answer.ID);
                    }
                }

                // Every stored answer of the poll is read, including those under removed
                // questions, so pruning answers first also clears the answers of questions deleted
                // below. Example: stored A, B, C and the poll now holds A and C, so B is deleted.
                foreach (Guid id in this.ReadIds(connection, transaction, "SELECT ID FROM polls_Answers WHERE PollID = @ID AND Application = @App", UpdatedPoll.ID))
                {
                    if (!answerIds.Contains(id))
                        this.Execute(connection, transaction, "DELETE FROM polls_Answers WHERE ID = @ID AND Application = @App", "@ID", id);
                }
                foreach (Guid id in this.ReadIds(connection, transaction, "SELECT ID FROM polls_Questions WHERE PollID = @ID AND Application = @App", UpdatedPoll.ID))
                {
                    if (!questionIds.Contains(id))
                        this.Execute(connection, transaction, "DELETE FROM polls_Questions WHERE ID = @ID AND Application = @App", "@ID", id);
                }
                // Saves and deletes take effect together; an exception before this line disposes
                // the transaction uncommitted.
                transaction.Commit();
            }

            Dictionary<Guid, PollItem> cache = this.RequestCache;
            // The cache holds only PollItem, so other IPollItem implementations are saved but not
            // cached.
            if (cache != null && UpdatedPoll is PollItem)
                cache[UpdatedPoll.ID] = (PollItem)UpdatedPoll;
        }

        public override void ResetVotes(Guid id)
        {
            using (DbConnection connection = this.Open())
            using (DbTransaction transaction = connection.BeginTransaction())
            {
                // Both counters are zeroed in one transaction; the cached copy is patched only
                // after the commit.
                this.Execute(connection, transaction, "UPDATE polls_Polls SET VoterNumber = 0 WHERE ID = @ID AND Application = @App", "@ID", id);
                this.Execute(connection, transaction, "UPDATE polls_Answers SET VoteCount = 0 WHERE PollID = @ID AND Application = @App", "@ID", id);
                transaction.Commit();
            }

            PollItem poll = this.GetCachedPoll(id);
            if (poll != null)
            {
                poll.VoterNumber = 0;
                foreach (IQuestionItem question in poll.Questions)
                {
                    foreach (IAnswerItem answer in question.Answers)
                        answer.VoteCount = 0;
                }
            }
        }

        public override void IncrementVoterCount(Guid id, int incrementNumber)
        {
            // The addition happens in SQL, so concurrent votes add up rather than overwrite one
            // another; a negative incrementNumber lowers the count.
            this.ExecuteNonQuery("UPDATE polls_Polls SET VoterNumber = VoterNumber + @N WHERE ID = @ID AND Application = @App",
                "@N", incrementNumber, "@ID", id);

            // The cached copy gets the same delta, so reads later in this request match the row.
            PollItem poll = this.GetCachedPoll(id);
            if (poll != null)
                poll.VoterNumber += incrementNumber;
        }

        public override void IncrementResultsViews(Guid id, int incrementNumber)
        {
            this.ExecuteNonQuery("UPDATE polls_Polls SET ResultsViews = ResultsViews + @N WHERE ID = @ID AND Application = @App",
                "@N", incrementNumber, "@ID", id);

            PollItem poll = this.GetCachedPoll(id);
            if (poll != null)
                poll.ResultsViews += incrementNumber;
        }
        #endregion

        #region Question Methods

        public override IList<IQuestionItem> GetQuestions(Guid pollId)
        {
            List<IQuestionItem> questions = new List<IQuestionItem>();
            // The questions come from the full poll load, ordered by SortOrder; an unknown poll id
            // gives an empty list.
            IPollItem poll = this.GetPollById(pollId);
            if (poll != null)
            {
                foreach (IQuestionItem question in poll.Questions)
                    questions.Add(question);
            }
            return questions;
        }

        /// <summary>
        /// Returns the stored question as found in its poll's list, or null.
        /// </summary>
        public override IQuestionItem GetQuestionById(Guid id)
        {
            // The owning poll id is read first, then the whole poll is loaded or taken from the
            // cache, so the result is the instance held in that poll's Questions list; a missing
            // row gives null.
            object pollId = this.ExecuteScalar("SELECT PollID FROM polls_Questions WHERE ID = @ID AND Application = @App", "@ID", id);
            if (pollId == null)
                return null;

            return FindQuestion(this.GetPollById(ToGuid(pollId)), id);
        }

        public override void DeleteQuestion(Guid id)
        {
            using (DbConnection connection = this.Open())
            using (DbTransaction transaction = connection.BeginTransaction())
            {
                this.Execute(connection, transaction, "DELETE FROM polls_Answers WHERE QuestionID = @ID AND Application = @App", "@ID", id);
                this.Execute(connection, transaction, "DELETE FROM polls_Questions WHERE ID = @ID AND Application = @App", "@ID", id);
                transaction.Commit();
            }

            // Removing the question from its cached poll's list keeps later reads in this request
            // consistent with the deleted rows.
            IQuestionItem question = this.FindCachedQuestion(id);
            if (question != null)
                question.Poll.Questions.Remove(question);
        }

        public override IQuestionItem CreateQuestion(IPollItem poll)
        {
            // The question is added to the poll's list in memory only; nothing is stored until
            // UpdatePoll or UpdateQuestion.
            QuestionItem question = new QuestionItem(Guid.NewGuid(), poll);
            question.Layout = QuestionLayout.RadioButton;
            poll.Questions.Add(question);
            return question;
        }

        public override void UpdateQuestion(IQuestionItem updatedQuestion)
        {
            // A single upsert without a transaction, keyed on the question's id under its PollID;
            // answers are not saved here.
            using (DbConnection connection = this.Open())
                this.SaveQuestion(connection, null, updatedQuestion, updatedQuestion.PollID);
        }
        #endregion

        #region Answers Methods

        public override IList<IAnswerItem> GetAnswers(Guid questionId)
        {
            List<IAnswerItem> answers = new List<IAnswerItem>();
            IQuestionItem question = this.GetQuestionById(questionId);
            if (question != null)
            {
                foreach (IAnswerItem answer in question.Answers)
                    answers.Add(answer);
            }
            return answers;
        }

        /// <summary>
        /// Returns the stored answer as found in its question's list, or null.
        /// </summary>
        public override IAnswerItem GetAnswerById(Guid id)
        {
            // Same two steps as GetQuestionById, using the PollID stored on the answer row.
            object pollId = this.ExecuteScalar("SELECT PollID FROM polls_Answers WHERE ID = @ID AND Application = @App", "@ID", id);
            if (pollId == null)
                return null;

            return FindAnswer(this.GetPollById(ToGuid(pollId)), id);
        }

        public override void DeleteAnswer(Guid id)
        {
            this.ExecuteNonQuery("DELETE FROM polls_Answers WHERE ID = @ID AND Application = @App", "@ID", id);

            // The cached answer is removed from its question's list only after the delete has run.
            IAnswerItem answer = this.FindCachedAnswer(id);
            if (answer != null)
                answer.Question.Answers.Remove(answer);
        }

        public override IAnswerItem CreateAnswer(IQuestionItem question)
        {
            AnswerItem answer = new AnswerItem(Guid.NewGuid(), question);
            // New answers start with chart color 0 and are added to the question's list in memory;
            // UpdatePoll or UpdateAnswer stores them.
            answer.ChartColor = 0;
            question.Answers.Add(answer);
            return answer;
        }

        public override void IncrementAnswerCount(Guid id, int incrementNumber)
        {
            this.ExecuteNonQuery("UPDATE polls_Answers SET VoteCount = VoteCount + @N WHERE ID = @ID AND Application = @App",
                "@N", incrementNumber, "@ID", id);

            // Same pattern as the poll counters: the count is incremented in SQL, then the cached
            // answer gets the same delta.
            IAnswerItem answer = this.FindCachedAnswer(id);
            if (answer != null)
                answer.VoteCount += incrementNumber;
        }

        public override void UpdateAnswer(IAnswerItem updatedAnswer)
        {
            // The poll id comes through the answer's question, so the answer must be attached to a
            // question.
            using (DbConnection connection = this.Open())
                this.SaveAnswer(connection, null, updatedAnswer, updatedAnswer.QuestionID, updatedAnswer.Question.PollID);
        }
        #endregion

        #region Ips Methods

        public override IList<IIpAddressItem> GetIPs(Guid pollId)
        {
            // LoadIps appends this after "PollID = @ID", so every vote of the poll comes back,
            // oldest first.
            return this.LoadIps(" ORDER BY VoteDate", "@ID", pollId);
        }

        public override IIpAddressItem GetIPAddress(Guid pollId, string ipAddress)
        {
            // Newest first, so only the latest vote from this address is returned; null when there
            // is none.
            List<IIpAddressItem> ips = this.LoadIps(" AND Address = @Address ORDER BY VoteDate DESC", "@ID", pollId, "@Address", ipAddress);
            return ips.Count > 0 ? ips[0] : null;
        }

        public override IIpAddressItem CreateIpAddress()
        {
            IpAddressItem ip = new IpAddressItem(Guid.NewGuid());
            // The record is only in memory until UpdateIpAddress stores it.
            ip.VoteDate = DateTime.Now;
            return ip;
        }

        public override void DeleteIPAddress(Guid pollId, string ipAddress)
        {
            this.ExecuteNonQuery("DELETE FROM polls_IpAddresses WHERE PollID = @ID AND Address = @Address AND Application = @App",
                "@ID", pollId, "@Address", ipAddress);
        }

        public override void DeleteIPAddresses(Guid pollId)
        {
            this.ExecuteNonQuery("DELETE FROM polls_IpAddresses WHERE PollID = @ID AND Application = @App", "@ID", pollId);
        }

        public override void UpdateIpAddress(IIpAddressItem ip)
        {
            using (DbConnection connection = this.Open())
            {
                // The upsert keys on the record's own id, not on the address, so two records for
                // one address stay separate rows.
                this.Upsert(connection, null,
                    "UPDATE polls_IpAddresses SET PollID = @PollID, Address = @Address, VoteDate = @Date WHERE ID = @ID AND Application = @App",
                    "INSERT INTO polls_IpAddresses (ID, Application, PollID, Address, VoteDate) VALUES (@ID, @App, @PollID, @Address, @Date)",
                    "@ID", ip.ID, "@PollID", ip.PollID, "@Address", ip.Address, "@Date", ip.VoteDate);
            }
        }
        #endregion

        #region State variable

        public override void SetVariable(string name, string value)
        {
            using (DbConnection connection = this.Open())
            {
                // Upsert by name within the application; a null value is stored as DBNull by
                // AddParameter.
                this.Upsert(connection, null,
                    "UPDATE polls_Variables SET Value = @Value WHERE Name = @Name AND Application = @App",
                    "INSERT INTO polls_Variables (Application, Name, Value) VALUES (@App, @Name, @Value)",
                    "@Name", name, "@Value", value);
            }
        }

        public override string GetVariable(string name)
        {
            object value = this.ExecuteScalar("SELECT Value FROM polls_Variables WHERE Name = @Name AND Application = @App", "@Name", name);
            // A missing row and a stored NULL both give null, because ExecuteScalar maps DBNull to
            // null.
            return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }
        #endregion

        #region Loading and saving

        /// <summary>
        /// Loads the polls of the application matching <paramref name="where"/> (empty or starting
        /// with " AND "), each with its questions and answers.
        /// </summary>
        private List<PollItem> LoadPolls(string where, string orderBy, params object[] parameters)
        {
            List<PollItem> polls = new List<PollItem>();
            Dictionary<Guid, PollItem> pollsById = new Dictionary<Guid, PollItem>();
            Dictionary<Guid, QuestionItem> questionsById = new Dictionary<Guid, QuestionItem>();
            // inPolls repeats the polls filter as a subquery and the same parameters go to all
            // three commands, so questions and answers are limited to exactly the polls of the
            // first query. Example: with " AND ID = @ID" the child queries end in "PollID IN
            // (SELECT ID FROM polls_Polls WHERE Application = @App AND ID = @ID)".
            string pollsWhere = "Application = @App" + where;
            string inPolls = " AND PollID IN (SELECT ID FROM polls_Polls WHERE " + pollsWhere + ")";

            using (DbConnection connection = this.Open())
            {
                using (DbCommand command = this.CreateCommand(connection, null,
                    "SELECT ID, Title, Owner, CreationDate, VoterNumber, ResultsViews FROM polls_Polls WHERE " + pollsWhere + " ORDER BY " + orderBy, parameters))
                using (DbDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Columns are read by position, matching the SELECT list above.
                        PollItem poll = new PollItem(ToGuid(reader[0]));
                        poll.Title = ToText(reader[1]);
                        poll.Owner = ToText(reader[2]);
                        poll.CreationDate = ToDate(reader[3]);
                        poll.VoterNumber = Convert.ToInt32(reader[4]);
                        poll.ResultsViews = Convert.ToInt32(reader[5]);
                        polls.Add(poll);
                        pollsById[poll.ID] = poll;
                    }
                }
                // When no poll matches, the question and answer queries are skipped.
                if (polls.Count == 0)
                    return polls;

                using (DbCommand command = this.CreateCommand(connection, null,
                    "SELECT ID, PollID, Text, SortOrder, Layout FROM polls_Questions WHERE Application = @App" + inPolls + " ORDER BY SortOrder", parameters))
                using (DbDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        PollItem poll;
                        // Questions are attached by PollID to the polls just read; a row for a
                        // poll not in the map is skipped.
                        if (!pollsById.TryGetValue(ToGuid(reader[1]), out poll))
                            continue;
                        QuestionItem question = new QuestionItem(ToGuid(reader[0]), poll);
                        question.Text = ToText(reader[2]);
                        question.SortOrder = Convert.ToInt32(reader[3]);
                        // Layout is stored as the enum's integer value, the form SaveQuestion
                        // writes.
                        question.Layout = (QuestionLayout)Convert.ToInt32(reader[4]);
                        poll.Questions.Add(question);
                        questionsById[question.ID] = question;
                    }
                }

                using (DbCommand command = this.CreateCommand(connection, null,
                    "SELECT ID, QuestionID, Text, SortOrder, ChartColor, VoteCount FROM polls_Answers WHERE Application = @App" + inPolls + " ORDER BY SortOrder", parameters))
                using (DbDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        QuestionItem question;
                        // Answers are attached by QuestionID, so an answer appears only when its
                        // question was loaded; ORDER BY SortOrder sets the order within each
                        // question's list.
                        if (!questionsById.TryGetValue(ToGuid(reader[1]), out question))
                            continue;
                        AnswerItem answer = new AnswerItem(ToGuid(reader[0]), question);
                        answer.Text = ToText(reader[2]);
                        answer.SortOrder = Convert.ToInt32(reader[3]);
                        answer.ChartColor = Convert.ToInt32(reader[4]);
                        answer.VoteCount = Convert.ToInt32(reader[5]);
                        question.Answers.Add(answer);
                    }
                }
            }
            return polls;
        }

        private List<IIpAddressItem> LoadIps(string whereAndOrder, params object[] parameters)
        {
            List<IIpAddressItem> ips = new List<IIpAddressItem>();
            using (DbConnection connection = this.Open())
            using (DbCommand command = this.CreateCommand(connection, null,
                "SELECT ID, PollID, Address, VoteDate FROM polls_IpAddresses WHERE Application = @App AND PollID = @ID" + whereAndOrder, parameters))
            using (DbDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    IpAddressItem ip = new IpAddressItem(ToGuid(reader[0]));
                    ip.PollID = ToGuid(reader[1]);
                    ip.Address = ToText(reader[2]);
                    // ToDate turns the stored UTC text back into local time.
                    ip.VoteDate = ToDate(reader[3]);
                    ips.Add(ip);
                }
            }
            return ips;
        }

        private void SavePoll(DbConnection connection, DbTransaction transaction, IPollItem poll)
        {
            // Creation date and results views are written only when the poll is first stored.
            PollItem item = poll as PollItem;
            // Because ResultsViews is changed only through IncrementResultsViews, saving an older
            // copy of a poll cannot write back a lower views count. VoterNumber, however, is
            // written on every save. Items that are not PollItem are inserted with the current
            // time and zero views.
            this.Upsert(connection, transaction,
                "UPDATE polls_Polls SET Title = @Title, Owner = @Owner, VoterNumber = @Voters WHERE ID = @ID AND Application = @App",
                "INSERT INTO polls_Polls (ID, Application, Title, Owner, CreationDate, VoterNumber, ResultsViews) VALUES (@ID, @App, @Title, @Owner, @Date, @Voters, @Views)",
                "@ID", poll.ID, "@Title", poll.Title, "@Owner", poll.Owner, "@Voters", poll.VoterNumber,
                "@Date", item != null ? item.CreationDate : DateTime.Now, "@Views", item != null ? item.ResultsViews : 0);
        }

        private void SaveQuestion(DbConnection connection, DbTransaction transaction, IQuestionItem question, Guid pollId)
        {
            this.Upsert(connection, transaction,
                "UPDATE polls_Questions SET PollID = @PollID, Text = @Text, SortOrder = @Sort, Layout = @Layout WHERE ID = @ID AND Application = @App",
                "INSERT INTO polls_Questions (ID, Application, PollID, Text, SortOrder, Layout) VALUES (@ID, @App, @PollID, @Text, @Sort, @Layout)",
                "@ID", question.ID, "@PollID", pollId, "@Text", question.Text, "@Sort", question.SortOrder, "@Layout", (int)question.Layout);
        }

        private void SaveAnswer(DbConnection connection, DbTransaction transaction, IAnswerItem answer, Guid questionId, Guid pollId)
        {
            // The answer's VoteCount is written on every save, unlike the poll's ResultsViews, so
            // the stored count becomes the value held by the object being saved.
            this.Upsert(connection, transaction,
                "UPDATE polls_Answers SET PollID = @PollID, QuestionID = @QuestionID, Text = @Text, SortOrder = @Sort, ChartColor = @Color, VoteCount = @Votes WHERE ID = @ID AND Application = @App",
                "INSERT INTO polls_Answers (ID, Application, PollID, QuestionID, Text, SortOrder, ChartColor, VoteCount) VALUES (@ID, @App, @PollID, @QuestionID, @Text, @Sort, @Color, @Votes)",
                "@ID", answer.ID, "@PollID", pollId, "@QuestionID", questionId, "@Text", answer.Text,
                "@Sort", answer.SortOrder, "@Color", answer.ChartColor, "@Votes", answer.VoteCount);
        }

        private List<Guid> ReadIds(DbConnection connection, DbTransaction transaction, string sql, Guid id)
        {
            List<Guid> ids = new List<Guid>();
            // The command joins the caller's transaction, so it sees rows inserted earlier in that
            // transaction.
            using (DbCommand command = this.CreateCommand(connection, transaction, sql, "@ID", id))
            using (DbDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                    ids.Add(ToGuid(reader[0]));
            }
            return ids;
        }

        /// <summary>
        /// Maps a grid sort expression ("Title", "CreationDate DESC") to known columns; anything
        /// else gives newest first.
        /// </summary>
        private static string GetOrderBy(string sortExp)
        {
            // Because the result is concatenated into the command text, only the mapped column
            // names and ASC/DESC get through. Examples: "title desc" gives "LOWER(Title) DESC",
            // "VoterNumber ASC" gives "VoterNumber", while "Name" or "Title DESC x" give
            // DefaultOrder.
            if (string.IsNullOrEmpty(sortExp))
                return DefaultOrder;

            string[] parts = sortExp.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || parts.Length > 2)
                return DefaultOrder;

            string column;
            switch (parts[0].ToLowerInvariant())
            {
                case "id": column = "ID"; break;
                // LOWER makes title and owner sort without regard to case.
                case "title": column = "LOWER(Title)"; break;
                case "owner": column = "LOWER(Owner)"; break;
                case "creationdate": column = "CreationDate"; break;
                case "voternumber": column = "VoterNumber"; break;
                case "resultsviews": column = "ResultsViews"; break;
                default: return DefaultOrder;
            }

            if (parts.Length == 1 || string.Equals(parts[1], "ASC", StringComparison.OrdinalIgnoreCase))
                return column;
            if (string.Equals(parts[1], "DESC", StringComparison.OrdinalIgnoreCase))
                return column + " DESC";
            return DefaultOrder;
        }

        private static bool ContainsText(string text, string part)
        {
            // A null or empty criterion matches every poll; otherwise null text never matches.
            // Example: "poll" matches "My Poll".
            return string.IsNullOrEmpty(part) || (text != null && text.IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0);
        }
        #endregion

        #region Request cache

        /// <summary>
        /// Polls already loaded in the current HTTP request, by id; null outside a request.
        /// </summary>
        private Dictionary<Guid, PollItem> RequestCache
        {
            get
            {
                HttpContext context = HttpContext.Current;
                // Without a request, callers skip every cache step and read or write only the
                // database.
                if (context == null)
                    return null;

                // HttpContext.Items lives for one request. Provider name and application are part
                // of the key, so providers or applications in the same request keep separate
                // caches.
                string key = "Telerik.Polls.Data.DbPollsProvider/" + this.Name + "/" + this.applicationName;
                Dictionary<Guid, PollItem> cache = context.Items[key] as Dictionary<Guid, PollItem>;
                if (cache == null)
                {
                    cache = new Dictionary<Guid, PollItem>();
                    context.Items[key] = cache;
                }
                return cache;
            }
        }

        private PollItem GetCachedPoll(Guid id)
        {
            Dictionary<Guid, PollItem> cache = this.RequestCache;
            PollItem poll;
            if (cache != null && cache.TryGetValue(id, out poll))
                return poll;
            return null;
        }

        private IQuestionItem FindCachedQuestion(Guid id)
        {
            Dictionary<Guid, PollItem> cache = this.RequestCache;
            if (cache == null)
                return null;

            // A linear search through the cached polls; the first poll holding the id wins.
            foreach (PollItem poll in cache.Values)
            {
                IQuestionItem question = FindQuestion(poll, id);
                if (question != null)
                    return question;
            }
            return null;
        }

        private IAnswerItem FindCachedAnswer(Guid id)
        {
            Dictionary<Guid, PollItem> cache = this.RequestCache;
            if (cache == null)
                return null;

            foreach (PollItem poll in cache.Values)
            {
                IAnswerItem answer = FindAnswer(poll, id);
                if (answer != null)
                    return answer;
            }
            return null;
        }

        /// <summary>
        /// The question with this id in the poll's list, or null.
        /// </summary>
        private static IQuestionItem FindQuestion(IPollItem poll, Guid id)
        {
            if (poll != null)
            {
                foreach (IQuestionItem question in poll.Questions)
                {
                    if (question.ID == id)
                        return question;
                }
            }
            return null;
        }

        /// <summary>
        /// The answer with this id in the lists of the poll's questions, or null.
        /// </summary>
        private static IAnswerItem FindAnswer(IPollItem poll, Guid id)
        {
            if (poll != null)
            {
                foreach (IQuestionItem question in poll.Questions)
                {
                    foreach (IAnswerItem answer in question.Answers)
                    {
                        if (answer.ID == id)
                            return answer;
                    }
                }
            }
            return null;
        }
        #endregion

        #region Database access

        /// <summary>
        /// Opens a connection; the first call also resolves |DataDirectory| and applies the schema
        /// shipped with the module.
        /// </summary>
        private DbConnection Open()
        {
            // If ApplySchema throws, schemaApplied stays false and the next Open tries again. The
            // connection string is already expanded by then, and a second expansion leaves it
            // unchanged because the token is gone.
            lock (this.schemaLock)
            {
                if (!this.schemaApplied)
                {
                    this.connectionString = ExpandDataDirectory(this.connectionString);
                    using (DbConnection connection = this.Connect())
                        this.ApplySchema(connection);
                    this.schemaApplied = true;
                }
            }
            // Each call returns a new open connection, which the caller must dispose.
            return this.Connect();
        }

        private DbConnection Connect()
        {
            DbConnection connection = this.factory.CreateConnection();
            try
            {
                connection.ConnectionString = this.connectionString;
                // If Open fails, the connection object is disposed before the exception is passed
                // on, so no half-made connection is left.
                connection.Open();
                return connection;
            }
            catch
            {
                connection.Dispose();
                throw;
            }
        }

        private void ApplySchema(DbConnection connection)
        {
            string script;
            // The script is an embedded resource of this assembly, read whole before it is split.
            using (Stream stream = typeof(DbPollsProvider).Assembly.GetManifestResourceStream("Telerik.Polls.Data.Schema.sql"))
            using (StreamReader reader = new StreamReader(stream))
                script = reader.ReadToEnd();

            // The script holds no semicolons other than those ending its statements.
            foreach (string statement in script.Split(';'))
            {
                // Blank pieces, such as the one after the final semicolon, are skipped; each
                // statement runs on its own without a transaction.
                if (statement.Trim().Length > 0)
                    this.Execute(connection, null, statement);
            }
        }

        /// <summary>
        /// Replaces |DataDirectory| with the application's data folder (App_Data in a web site).
        /// </summary>
        private static string ExpandDataDirectory(string connectionString)
        {
            const string token = "|DataDirectory|";
            if (connectionString.IndexOf(token, StringComparison.OrdinalIgnoreCase) < 0)
                return connectionString;

            // A DataDirectory value set on the AppDomain wins. Otherwise App_Data is used under a
            // web host and the application's base directory elsewhere.
            string directory = AppDomain.CurrentDomain.GetData("DataDirectory") as string;
            if (string.IsNullOrEmpty(directory))
                directory = HostingEnvironment.IsHosted ? HostingEnvironment.MapPath("~/App_Data") : AppDomain.CurrentDomain.BaseDirectory;
            // The folder is created so file-based databases can be made there on first use.
            Directory.CreateDirectory(directory);

            int index = connectionString.IndexOf(token, StringComparison.OrdinalIgnoreCase);
            // Only the first occurrence is replaced. Trailing separators are trimmed because one
            // usually follows the token, so "|DataDirectory|\polls.db" with "/srv/site/App_Data/"
            // gives "/srv/site/App_Data\polls.db" without a doubled slash.
            return connectionString.Substring(0, index) + directory.TrimEnd('/', '\\') + connectionString.Substring(index + token.Length);
        }

        /// <summary>
        /// Creates a command with the @App parameter and the given name/value pairs.
        /// </summary>
        private DbCommand CreateCommand(DbConnection connection, DbTransaction transaction, string sql, params object[] parameters)
        {
            DbCommand command = connection.CreateCommand();
            command.CommandText = sql;
            command.Transaction = transaction;
            // @App is added to every command, including schema statements that do not use it.
            AddParameter(command, "@App", this.applicationName);
            // Arguments are read as pairs, name at even and value at odd positions; an odd count
            // makes parameters[i + 1] throw.
            for (int i = 0; i < parameters.Length; i += 2)
                AddParameter(command, (string)parameters[i], parameters[i + 1]);
            return command;
        }

        private static void AddParameter(DbCommand command, string name, object value)
        {
            // Guids are kept as text and dates as sortable UTC text.
            if (value is Guid)
                value = ((Guid)value).ToString();
            else if (value is DateTime)
                value = ((DateTime)value).ToUniversalTime().ToString("o", CultureInfo.InvariantCulture);

            // DbParameter needs DBNull rather than null for a database NULL.
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = value ?? DBNull.Value;
            command.Parameters.Add(parameter);
        }

        private int Execute(DbConnection connection, DbTransaction transaction, string sql, params object[] parameters)
        {
            using (DbCommand command = this.CreateCommand(connection, transaction, sql, parameters))
                return command.ExecuteNonQuery();
        }

        private void Upsert(DbConnection connection, DbTransaction transaction, string update, string insert, params object[] parameters)
        {
            // The INSERT runs only when the UPDATE touched no row; both statements receive the
            // same parameter list, including names only one of them uses.
            if (this.Execute(connection, transaction, update, parameters) == 0)
                this.Execute(connection, transaction, insert, parameters);
        }

        private void ExecuteNonQuery(string sql, params object[] parameters)
        {
            using (DbConnection connection = this.Open())
                this.Execute(connection, null, sql, parameters);
        }

        /// <summary>
        /// Returns the first column of the first row, or null when there is none.
        /// </summary>
        private object ExecuteScalar(string sql, params object[] parameters)
        {
            using (DbConnection connection = this.Open())
            using (DbCommand command = this.CreateCommand(connection, null, sql, parameters))
            {
                object value = command.ExecuteScalar();
                // Both an empty result (null) and a NULL value come back as null.
                return value == DBNull.Value ? null : value;
            }
        }

        private static Guid ToGuid(object value)
        {
            // Works whether the provider returns a Guid or its text, since Convert.ToString gives
            // the standard form either way.
            return new Guid(Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        private static string ToText(object value)
        {
            return value == DBNull.Value ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static DateTime ToDate(object value)
        {
            // RoundtripKind keeps the UTC marker written by AddParameter, so ToLocalTime converts
            // the value back into the server's local time.
            return DateTime.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture,
                DateTimeStyles.RoundtripKind).ToLocalTime();
        }
        #endregion
    }
}
