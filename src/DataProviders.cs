/*
 * Contracts for poll data: a poll holds a list of questions, each question holds a list of answers
 * and points back to its poll both by reference and by ID, and IP address records tie an address
 * and vote date to a poll ID.
 */
using System;
using System.Collections;

namespace Telerik.Polls
{
    public interface IPollItem
    {
        Guid ID { get;}
        string Title { get; set;}
        string Owner { get; set;}
		IList Questions { get;}
        int VoterNumber { get; set;}
    }

    public interface IQuestionItem
    {
        Guid ID { get;}
        string Text { get; set;}
		IList Answers { get;}
		/// <summary>
		/// Poll and PollID both identify the owning poll, so a question can be matched to it
		/// without loading the poll.
		/// </summary>
		IPollItem Poll {get;}
		int SortOrder { get; set;}
        QuestionLayout Layout { get; set; }
		Guid PollID {get;}
    }

    public interface IAnswerItem
    {
        Guid ID { get;}
        string Text { get; set;}
        int VoteCount { get; set;}
        int SortOrder { get; set;}
        int ChartColor { get; set;}
		IQuestionItem Question {get;}
		Guid QuestionID {get;}
        double Percentage {get;}
    }

    public interface IIpAddressItem
    {
        Guid ID { get;}
        DateTime VoteDate { get; set;}
        Guid PollID { get; set;}
        string Address { get; set;}
    }
}
