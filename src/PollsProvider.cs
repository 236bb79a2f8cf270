using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration.Provider;

using Telerik.Polls.WebControls;

namespace Telerik.Polls
{

	/// <summary>
	/// Base class for all polls providers.
	/// </summary>
	public abstract class PollsProvider : ProviderBase
	{
        /// <summary>
        /// Read from the "securityProvider" attribute. It is null when that attribute is absent,
        /// because no default is applied.
        /// </summary>
        private string securityProviderName;

        /// <summary>
        /// Polls edit template.
        /// </summary>
        private string editTemplate;

        /// <summary>
        /// Polls insert template.
        /// </summary>
        private string insertTemplate;

        /// <summary>
        /// Polls list template.
        /// </summary>
        private string listTemplate;

        /// <summary>
        /// Poll view template.
        /// </summary>
        private string viewTemplate;

        /// <summary>
        /// Polls command template.
        /// </summary>
        private string commandTemplate;

        /// <summary>
        /// Polls permissions template.
        /// </summary>
        private string permsTemplate;

        public virtual string EditTemplate
        {
            get { return this.editTemplate; }
        }

        public virtual string InsertTemplate
        {
            get { return this.insertTemplate; }
        }

        public virtual string ListTemplate
        {
            get { return this.listTemplate; }
        }

        public virtual string ViewTemplate
        {
            get { return this.viewTemplate; }
        }

        public virtual string CommandTemplate
        {
            get { return this.commandTemplate; }
        }

        public virtual string PermissionsTemplate
        {
            get { return this.permsTemplate; }
        }

        public virtual string SecurityProviderName
        {
            get { return this.securityProviderName; }
        }


        /// <summary>
        /// Gets the application associated with this provider
        /// </summary>
        public abstract string Application
        {
            get;
        }



        public override void Initialize(string name, NameValueCollection config)
        {
            // The base initialization runs first so it can validate the name and config before
            // provider-specific attributes are read.
            base.Initialize(name, config);
            this.securityProviderName = config["securityProvider"];
            // Templates load after the base initialization. A subclass overriding LoadTemplates
            // sees a configured Name.
            LoadTemplates(config);
        }

        /// <summary>
        /// Loads the templates.
        /// </summary>
        /// <param name="config">Configuration collection of the providers.</param>
        protected virtual void LoadTemplates(NameValueCollection config)
        {
            // Every template path defaults to this application-relative folder. An attribute in
            // the provider's config entry overrides each one separately.
            string baseTemplatesPath = "~/Sitefinity/Admin/ControlTemplates/Polls/";
        
            this.editTemplate = this.GetStringValue(config, "editTemplate",
                baseTemplatesPath + "PollsEdit.ascx");
        
            this.insertTemplate = this.GetStringValue(config, "insertTemplate",
                baseTemplatesPath + "PollsInsert.ascx");
        
            this.listTemplate = this.GetStringValue(config, "listTemplate",
                baseTemplatesPath + "PollsList.ascx");
        
            this.viewTemplate = this.GetStringValue(config, "viewTemplate",
                baseTemplatesPath + "PollView.ascx");
        
            this.commandTemplate = this.GetStringValue(config, "commandTemplate",
                baseTemplatesPath + "CommandPanel.ascx");

            // The config key is "permissionsTemplate", while the field and property use the
            // shorter "perms"/"Permissions" names.
            this.permsTemplate = this.GetStringValue(config, "permissionsTemplate",
            baseTemplatesPath + "PollsPermissions.ascx");
        }

        /// <summary>
        /// Only a missing key falls back to the default. An attribute present but set to an empty
        /// string is returned as the empty string.
        /// </summary>
        protected string GetStringValue(NameValueCollection config, string valueName, string defaultValue)
        {
            string workValue = config[valueName];

            if (workValue == null)
            {
                return defaultValue;
            }
            else
            {
                return workValue;
            }
        }

        #region Poll Methods 

        /// <summary>
        /// Gets the fully populated collection of polls.
        /// </summary>
        /// <param name="queryFilter">Query filter for requesting only the needed polls if any.</param>
        /// <returns>All polls in the database.</returns>
        public abstract IList<IPollItem> GetPolls(PollsQueryFilter queryFilter);


        /// <summary>
        /// Gets the fully populated collection of polls.
        /// </summary>
        /// <param name="queryFilter">Query filter for requesting only the needed polls if any.</param>
        /// <param name="sortExp">Defines how will be sorted the returning collection.</param>
        /// <returns>All polls in the database.</returns>
        public abstract IList<IPollItem> GetPolls(PollsQueryFilter queryFilter, string sortExp);

        /// <summary>
        /// Returns all polls.
        /// </summary>
        /// <returns>A collection of all polls in the database.</returns>
        public abstract IList<IPollItem> GetAllPolls();


        /// <summary>
        /// Retrieves a poll agains give poll id.
        /// </summary>
        /// <param name="id">The poll id.</param>
        /// <returns>The requested poll.</returns>
        public abstract IPollItem GetPollById(Guid id);

        /// <summary>
        /// Gets the total number of polls in the current database.
        /// </summary>
        /// <returns>The total of polls.</returns>
        public abstract int TotalOfPolls();
       
        /// <summary>
        /// Deletes the specified poll from database.
        /// </summary>
        /// <param name="id">The id of the poll to be deleted.</param>
        public abstract void DeletePoll(Guid id);

        /// <summary>
        /// Creates new polls.
        /// </summary>
        /// <returns>An instantiated poll with empty properties.</returns>
        public abstract IPollItem CreatePoll();

        /// <summary>
        /// Updates the given poll. 
        /// </summary>
        /// <param name="UpdatedPoll">The poll with edited properties.</param>
        public abstract void UpdatePoll(IPollItem UpdatedPoll);

        /// <summary>
        /// Resets the votes in the selected poll.
        /// </summary>
        /// <param name="id">The poll id.</param>
        public abstract void ResetVotes(Guid id);

        /// <summary>
        /// Increments the voter count of the selected poll.
        /// </summary>
        /// <param name="id">The poll id.</param>
        /// <param name="incrementNumber">The number by which the voter count of the selected poll will be increased. Can have negative value.</param>
        public abstract void IncrementVoterCount(Guid id, int incrementNumber);

        /// <summary>
        /// Increments the results view count of the selected poll.
        /// </summary>
        /// <param name="id">The poll id.</param>
        /// <param name="incrementNumber">The number by which the results view count of the selected poll will be increased. Can have negative value.</param>
        public abstract void IncrementResultsViews(Guid id, int incrementNumber);
		#endregion

        #region Question Methods

        /// <summary>
        /// Retrieves the collection of questions from selected poll.
        /// </summary>
        /// <param name="pollId">The poll id.</param>
        /// <returns>Collection of questions, contained in the selected poll.</returns>
        public abstract IList<IQuestionItem> GetQuestions(Guid pollId);

        /// <summary>
        /// Gets the question agains a given question id.
        /// </summary>
        /// <param name="id">The question id.</param>
        /// <returns>The requested question.</returns>
        public abstract IQuestionItem GetQuestionById(Guid id);

        /// <summary>
        /// Deletes the selected question.
        /// </summary>
        /// <param name="id">The id of the question to be deleted.</param>
        public abstract void DeleteQuestion(Guid id);

        /// <summary>
        /// Creates a new question, which is not saved in the database.
        /// </summary>
        /// <param name="poll">The poll to which the new question will be added.</param>
        /// <returns>The new question.</returns>
        public abstract IQuestionItem CreateQuestion(IPollItem poll);

        /// <summary>
        /// Updates the given question.
        /// </summary>
        /// <param name="updatedQuestion">The question with edited properties.</param>
        public abstract void UpdateQuestion(IQuestionItem updatedQuestion);
		#endregion

        #region Answers Methods

        /// <summary>
        /// Retrieves the collection of answers from the selected question.
        /// </summary>
        /// <param name="questionId">The question id.</param>
        /// <returns>Collection of answers.</returns>
        public abstract IList<IAnswerItem> GetAnswers(Guid questionId);

        /// <summary>
        /// Gets a answer agains a given answer id.
        /// </summary>
        /// <param name="id">The answer id.</param>
        /// <returns>The requested answer.</returns>
        public abstract IAnswerItem GetAnswerById(Guid id);

        /// <summary>
        /// Deletes a selected answer.
        /// </summary>
        /// <param name="id">The answer id.</param>
        public abstract void DeleteAnswer(Guid id);
		
        /// <summary>
        /// Creates a new answer which is not saved in the database.
        /// </summary>
        /// <param name="question">The question to which the new answer will be added. It is used to retrieve the poll_id and add the answer to Answers collection of the parent poll as well as to add the answer to Answers collection of the given question.</param>
        /// <returns>The new answer.</returns>
        public abstract IAnswerItem CreateAnswer(IQuestionItem question);
		
        /// <summary>
        /// Increments the count of the selected answer.
        /// </summary>
        /// <param name="id">The answer id.</param>
        /// <param name="incrementNumber">The number by which the selected answer count will be increased.</param>
        public abstract void IncrementAnswerCount(Guid id, int incrementNumber);

        /// <summary>
        /// Updates the given answer.
        /// </summary>
        /// <param name="updatedAnswer">The answer with edited properties.</param>
        public abstract void UpdateAnswer(IAnswerItem updatedAnswer);
		#endregion

        #region Ips Methods

        /// <summary>
        /// Returns the collection of IP addresses stored in the DB for a particular poll.
        /// </summary>
        /// <param name="pollId">The poll id.</param>
        /// <returns>Collection of IP addresses.</returns>
        public abstract IList<IIpAddressItem> GetIPs(Guid pollId);

        /// <summary>
        /// Returns the entrance of the given ipAddress and pollId.
        /// </summary>
        /// <param name="pollId">The poll id.</param>
        /// <param name="ipAddress">The IP address.</param>
        /// <returns>The entrance with the given properties. If no such IP address or poll exists, null is returned.</returns>
        public abstract IIpAddressItem GetIPAddress(Guid pollId, string ipAddress);

        /// <summary>
        /// Creates a new entrance of an IP address, which is not stored in the database.
        /// </summary>
        /// <returns>The new entrance.</returns>
        public abstract IIpAddressItem CreateIpAddress();
        
        /// <summary>
        /// Deletes a particular IP address from an IP address collection of a specified poll.
        /// </summary>
        /// <param name="pollId">The poll id.</param>
        /// <param name="ipAddress">The IP address.</param>
        public abstract void DeleteIPAddress(Guid pollId, string ipAddress);
        
        /// <summary>
        /// Deletes all IP addresses of specified poll.
        /// </summary>
        /// <param name="pollId">The poll id.</param>
        public abstract void DeleteIPAddresses(Guid pollId);

        /// <summary>
        /// Updates the given IP address.
        /// </summary>
        /// <param name="ip">The IP address with edited properties.</param>
        public abstract void UpdateIpAddress(IIpAddressItem ip);
		#endregion

        #region State variable
        /// <summary>
        /// Sets the state variable to the selected value.   
        /// </summary>
        /// <param name="name">The name of the variable.</param>
        /// <param name="value">The new value of the variable.</param>
        public abstract void SetVariable(string name, string value);

        /// <summary>
        /// Returns the value of a selected variable.
        /// </summary>
        /// <param name="name">The name of the variable.</param>
        /// <returns>The value of the variable.</returns>
        public abstract string GetVariable(string name);
		#endregion


    }
}
