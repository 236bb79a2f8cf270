/*
 * Plain data holders for polls, their questions and answers, and one vote per address in a poll.
 * The constructors are internal and take the immutable ID; a question keeps its poll and an answer
 * keeps its question, so PollID, QuestionID and Percentage read through those links. Child
 * collections are untyped ArrayLists handed out directly, so callers add items to them in place.
 */
using System;
using System.Collections;

namespace Telerik.Polls.Data
{
    /// <summary>
    /// A poll kept by <see cref="DbPollsProvider"/>.
    /// </summary>
    public class PollItem : IPollItem
    {
        /// <summary>
        /// Fixed by the constructor; no setter exists, so a poll's identity never changes after
        /// creation.
        /// </summary>
        private Guid id;
        private string title;
        private string owner;
        private DateTime creationDate;
        private int voterNumber;
        private int resultsViews;
        /// <summary>
        /// Returned as-is by Questions, so callers fill and reorder it directly; the class itself
        /// never reassigns the field.
        /// </summary>
        private ArrayList questions = new ArrayList();

        internal PollItem(Guid id)
        {
            this.id = id;
        }

        public Guid ID
        {
            get { return this.id; }
        }

        public string Title
        {
            get { return this.title; }
            set { this.title = value; }
        }

        public string Owner
        {
            get { return this.owner; }
            set { this.owner = value; }
        }

        public DateTime CreationDate
        {
            get { return this.creationDate; }
            // Only code in this assembly can set the creation date; other callers see it as
            // read-only.
            internal set { this.creationDate = value; }
        }

        public int VoterNumber
        {
            get { return this.voterNumber; }
            set { this.voterNumber = value; }
        }

        /// <summary>
        /// How many times the results of the poll were shown; changed only through the provider.
        /// </summary>
        public int ResultsViews
        {
            get { return this.resultsViews; }
            internal set { this.resultsViews = value; }
        }

        public IList Questions
        {
            get { return this.questions; }
        }
    }

    /// <summary>
    /// A question of a <see cref="PollItem"/>.
    /// </summary>
    public class QuestionItem : IQuestionItem
    {
        private Guid id;
        /// <summary>
        /// Held from construction with no setter; PollID reads through it and throws
        /// NullReferenceException if it was null.
        /// </summary>
        private IPollItem poll;
        private string text;
        private int sortOrder;
        private QuestionLayout layout;
        private ArrayList answers = new ArrayList();

        internal QuestionItem(Guid id, IPollItem poll)
        {
            this.id = id;
            this.poll = poll;
        }

        public Guid ID
        {
            get { return this.id; }
        }

        public string Text
        {
            get { return this.text; }
            set { this.text = value; }
        }

        public IList Answers
        {
            get { return this.answers; }
        }

        public IPollItem Poll
        {
            get { return this.poll; }
        }

        public int SortOrder
        {
            get { return this.sortOrder; }
            set { this.sortOrder = value; }
        }

        public QuestionLayout Layout
        {
            get { return this.layout; }
            set { this.layout = value; }
        }

        /// <summary>
        /// Derived on each read from the linked poll rather than stored, so it always matches
        /// Poll.ID.
        /// </summary>
        public Guid PollID
        {
            get { return this.poll.ID; }
        }
    }

    /// <summary>
    /// An answer of a <see cref="QuestionItem"/>.
    /// </summary>
    public class AnswerItem : IAnswerItem
    {
        private Guid id;
        /// <summary>
        /// Percentage and QuestionID depend on this link, so an answer created with a null question
        /// throws when either is read.
        /// </summary>
        private IQuestionItem question;
        private string text;
        private int voteCount;
        private int sortOrder;
        /// <summary>
        /// Stored and returned unchanged; nothing in this class interprets the value.
        /// </summary>
        private int chartColor;

        internal AnswerItem(Guid id, IQuestionItem question)
        {
            this.id = id;
            this.question = question;
        }

        public Guid ID
        {
            get { return this.id; }
        }

        public string Text
        {
            get { return this.text; }
            set { this.text = value; }
        }

        public int VoteCount
        {
            get { return this.voteCount; }
            set { this.voteCount = value; }
        }

        public int SortOrder
        {
            get { return this.sortOrder; }
            set { this.sortOrder = value; }
        }

        public int ChartColor
        {
            get { return this.chartColor; }
            set { this.chartColor = value; }
        }

        public IQuestionItem Question
        {
            get { return this.question; }
        }

        public Guid QuestionID
        {
            get { return this.question.ID; }
        }

        /// <summary>
        /// The share of this answer in the votes of its question, 0 to 100.
        /// </summary>
        public double Percentage
        {
            // Recomputes on every read: it sums VoteCount over all of the question's answers, then
            // divides this answer's count by that sum. With votes 3 and 1, this answer at 3 gives
            // 3 * 100.0 / 4 = 75.0.
            get
            {
                int total = 0;
                // Each element of the untyped Answers list is cast to IAnswerItem, so any other
                // object in it throws InvalidCastException.
                foreach (IAnswerItem answer in this.question.Answers)
                    total += answer.VoteCount;

                // With no votes at all, returning 0 avoids the floating division 0 / 0, which
                // would give NaN.
                if (total == 0)
                    return 0;
                return this.voteCount * 100.0 / total;
            }
        }
    }

    /// <summary>
    /// One vote of an address in a poll.
    /// </summary>
    public class IpAddressItem : IIpAddressItem
    {
        private Guid id;
        private DateTime voteDate;
        /// <summary>
        /// A bare Guid with a public setter rather than a link to a PollItem, so nothing here
        /// checks that the poll exists.
        /// </summary>
        private Guid pollId;
        private string address;

        /// <summary>
        /// Only the ID is set here; VoteDate stays DateTime.MinValue and Address stays null until
        /// assigned.
        /// </summary>
        internal IpAddressItem(Guid id)
        {
            this.id = id;
        }

        public Guid ID
        {
            get { return this.id; }
        }

        public DateTime VoteDate
        {
            get { return this.voteDate; }
            set { this.voteDate = value; }
        }

        public Guid PollID
        {
            get { return this.pollId; }
            set { this.pollId = value; }
        }

        public string Address
        {
            get { return this.address; }
            set { this.address = value; }
        }
    }
}
