using System;
using System.Collections.Generic;
using System.Configuration;
using System.Configuration.Provider;
using System.Web;
using System.Web.UI;

using Telerik.Polls;
using Telerik.Polls.Security;
using Telerik.Polls.WebControls;
using Telerik.Personalization;
using Telerik.Security.Permissions;

namespace Telerik.Polls
{
    /// <summary>
    /// Manages polls, its questions, answers and IP addresses. Manages the providers information stored in Polls section of the config file.
    /// </summary>
    [System.ComponentModel.DataObject(true)]
    public class PollManager : ManagerBase<PollsProvider>
    {
        #region Fields


        /// <summary>
        /// Providers of the current module.
        /// </summary>
        private static IDictionary<string, PollsProvider> providers;
        /// <summary>
        /// Holds one GlobalPermissions per provider name. It is built lazily and shared by every
        /// manager instance and by PollModule.
        /// </summary>
        private static Dictionary<string, ISecured> securityRoots;
        private static readonly object securityRootsLock = new object();
	    private string _personalizedProviderName = string.Empty;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes the Poll Manager using the default provider specified in the configuration file.
        /// </summary>
        public PollManager()
        {
			// A module value saved through personalization replaces the configured default
			// provider. An empty or missing value falls back to configuration in DefaultProvider.
			_personalizedProviderName = PersonalizationManager.DefaultInstance.GetModuleValue<string>("defaultProvider", ModuleName);
        }

        /// <summary>
        /// Initializes the Poll Manager using the requested provider.
        /// </summary>
        /// <param name="provider">The name of the provider which is specified in the configuration file.</param>
        /// <exception cref="System.Configuration.Provider.ProviderException">Provider is not found</exception>
        public PollManager(string provider)
            : base(provider)
        {
            // Without a provider name the personalized default applies here too.
            _personalizedProviderName = PersonalizationManager.DefaultInstance.GetModuleValue<string>("defaultProvider", ModuleName);
        }
        #endregion

        #region Manager-proxy methods
        /// <summary>
        /// Sets the state variable to the selected value.   
        /// </summary>
        /// <param name="name">The name of the variable.</param>
        /// <param name="value">The new value of the variable.</param>
        public void SetVariable(Variables name, string value)
        {
            // Variable names are stored by their enum member name. Renaming a Variables member
            // therefore orphans any value stored under the old name.
            Provider.SetVariable(name.ToString(), value);
        }

        /// <summary>
        /// Returns the value of a selected variable.
        /// </summary>
        /// <param name="name">The name of the variable</param>
        /// <returns>The value of the variable.</returns>
        public string GetVariable(Variables name)
        {
            return Provider.GetVariable(name.ToString());
        }

        /// <summary>
        /// Gets the fully populated collection of polls.
        /// </summary>
        /// <param name="queryFilter">Query filter for requesting only the needed polls if any.</param>
        /// <returns>All polls in the database.</returns>
        public IList<IPollItem> GetPolls(PollsQueryFilter queryFilter)
        {
            return Provider.GetPolls(queryFilter);
        }

        /// <summary>
        /// Gets the fully populated collection of polls.
        /// </summary>
        /// <param name="queryFilter">Query filter for requesting only the needed polls if any.</param>
        /// <param name="sortExp">Defines how will be sorted the returning collection.</param>
        /// <returns>All polls in the database.</returns>
        public IList<IPollItem> GetPolls(PollsQueryFilter queryFilter, string sortExp)
        {
            return Provider.GetPolls(queryFilter, sortExp);
        }

        /// <summary>
        /// Returns all polls.
        /// </summary>
        /// <returns>A collection of all polls in the database.</returns>
        public IList<IPollItem> GetAllPolls()
        {
            return Provider.GetAllPolls();
        }

        /// <summary>
        /// Retrieves a poll agains give poll id.
        /// </summary>
        /// <param name="id">The poll id.</param>
        /// <returns>The requested poll.</returns>
        public IPollItem GetPollById(Guid id)
        {
            return Provider.GetPollById(id);
        }

        /// <summary>
        /// Gets the total number of polls in the current database.
        /// </summary>
        /// <returns>The total of polls.</returns>
        public int TotalOfPolls()
        {
            return Provider.TotalOfPolls();
        }

        /// <summary>
        /// Deletes the specified poll from database.
        /// </summary>
        /// <param name="id">The id of the poll to be deleted.</param>
        public void DeletePoll(Guid id)
        {
            Provider.DeletePoll(id);
        }

        /// <summary>
        /// Creates new polls.
        /// </summary>
        /// <returns>An instantiated poll with empty properties.</returns>
        public IPollItem CreatePoll()
        {
            return Provider.CreatePoll();

        }

        /// <summary>
        /// Updates the given poll. 
        /// </summary>
        /// <param name="UpdatedPoll">The poll with edited properties.</param>
        public void UpdatePoll(IPollItem UpdatedPoll)
        {
            Provider.UpdatePoll(UpdatedPoll);
        }

        /// <summary>
        /// Resets the votes in the selected poll.
        /// </summary>
        /// <param name="id">The poll id.</param>
        public void ResetVotes(Guid id)
        {
            Provider.ResetVotes(id);
        }

        /// <summary>
        /// Increments the voter count of the selected poll.
        /// </summary>
        /// <param name="id">The poll id.</param>
        /// <param name="incrementNumber">The number by which the voter count of the selected poll will be increased. Can have negative value.</param>
        public void IncrementVoterCount(Guid id, int incrementNumber)
        {
            // The increment can be negative, so this call also lowers the count. Any range check
            // on the result belongs to the provider.
            Provider.IncrementVoterCount(id, incrementNumber);
        }

        /// <summary>
        /// Increments the results view count of the selected poll.
        /// </summary>
        /// <param name="id">The poll id.</param>
        /// <param name="incrementNumber">The number by which the results view count of the selected poll will be increased. Can have negative value.</param>
        public void IncrementResultsViews(Guid id, int incrementNumber)
        {
            Provider.IncrementResultsViews(id, incrementNumber);
        }

        /// <summary>
        /// Retrieves the collection of questions from selected poll.
        /// </summary>
        /// <param name="pollId">The poll id.</param>
        /// <returns>Collection of questions, contained in the selected poll.</returns>
        public IList<IQuestionItem> GetQuestions(Guid pollId)
        {
            return Provider.GetQuestions(pollId);
        }

        /// <summary>
        /// Gets the question agains a given question id.
        /// </summary>
        /// <param name="id">The question id.</param>
        /// <returns>The requested question.</returns>
        public IQuestionItem GetQuestionById(Guid id)
        {
            return Provider.GetQuestionById(id);
        }

        /// <summary>
        /// Deletes the selected question.
        /// </summary>
        /// <param name="id">The id of the question to be deleted.</param>
        public void DeleteQuestion(Guid id)
        {
            Provider.DeleteQuestion(id);
        }

        /// <summary>
        /// Creates a new question, which is not saved in the database.
        /// </summary>
        /// <param name="poll">The poll to which the new question will be added.</param>
        /// <returns>The new question.</returns>
        public IQuestionItem CreateQuestion(IPollItem poll)
        {
            return Provider.CreateQuestion(poll);
        }

        /// <summary>
        /// Updates the given question.
        /// </summary>
        /// <param name="updatedQuestion">The question with edited properties.</param>
        public void UpdateQuestion(IQuestionItem updatedQuestion)
        {
            Provider.UpdateQuestion(updatedQuestion);
        }

        /// <summary>
        /// Retrieves the collection of answers from the selected question.
        /// </summary>
        /// <param name="questionId">The question id.</param>
        /// <returns>Collection of answers.</returns>
        public IList<IAnswerItem> GetAnswers(Guid questionId)
        {
            return Provider.GetAnswers(questionId);
        }

        /// <summary>
        /// Gets a answer agains a given answer id.
        /// </summary>
        /// <param name="id">The answer id.</param>
        /// <returns>The requested answer.</returns>
        public IAnswerItem GetAnswerById(Guid id)
        {
            return Provider.GetAnswerById(id);
        }

        /// <summary>
        /// Deletes a selected answer.
        /// </summary>
        /// <param name="id">The answer id.</param>
        public void DeleteAnswer(Guid id)
        {
            Provider.DeleteAnswer(id);
        }

        /// <summary>
        /// Creates a new answer which is not saved in the database.
        /// </summary>
        /// <param name="question">The question to which the new answer will be added. It is used to retrieve the poll_id and add the answer to Answers collection of the parent poll as well as to add the answer to Answers collection of the given question.</param>
        /// <returns>The new answer.</returns>
        public IAnswerItem CreateAnswer(IQuestionItem question)
        {
            return Provider.CreateAnswer(question);
        }

        /// <summary>
        /// Increments the count of the selected answer.
        /// </summary>
        /// <param name="id">The answer id.</param>
        /// <param name="incrementNumber">The number by which the selected answer count will be increased.</param>
        public void IncrementAnswerCount(Guid id, int incrementNumber)
        {
            // The value passes through unchanged. Whether negative increments are allowed is left
            // to the provider.
            Provider.IncrementAnswerCount(id, incrementNumber);
        }

        /// <summary>
        /// Updates the given answer.
        /// </summary>
        /// <param name="updatedAnswer">The answer with edited properties.</param>
        public void UpdateAnswer(IAnswerItem updatedAnswer)
        {
            Provider.UpdateAnswer(updatedAnswer);
        }

        /// <summary>
        /// Returns the collection of IP addresses stored in the DB for a particular poll.
        /// </summary>
        /// <param name="pollId">The poll id.</param>
        /// <returns>Collection of IP addresses.</returns>
        public IList<IIpAddressItem> GetIPs(Guid pollId)
        {
            return Provider.GetIPs(pollId);
        }

        /// <summary>
        /// Returns the entrance of the given ipAddress and pollId.
        /// </summary>
        /// <param name="pollId">The poll id.</param>
        /// <param name="ipAddress">The IP address.</param>
        /// <returns>The entrance with the given properties. If no such IP address or poll exists, null is returned.</returns>
        public IIpAddressItem GetIPAddress(Guid pollId, string ipAddress)
        {
            // Returns null when the poll has no entry for this address. Callers must check for
            // null before use.
            return Provider.GetIPAddress(pollId, ipAddress);
        }

        /// <summary>
        /// Creates a new entrance of an IP address, which is not stored in the database.
        /// </summary>
        /// <returns>The new entrance.</returns>
        public IIpAddressItem CreateIpAddress()
        {
            return Provider.CreateIpAddress();
        }

        /// <summary>
        /// Deletes a particular IP address from an IP address collection of a specified poll.
        /// </summary>
        /// <param name="pollId">The poll id.</param>
        /// <param name="ipAddress">The IP address.</param>
        public void DeleteIPAddress(Guid pollId, string ipAddress)
        {
            Provider.DeleteIPAddress(pollId, ipAddress);
        }

        /// <summary>
        /// Deletes all IP addresses of specified poll.
        /// </summary>
        /// <param name="pollId">The poll id.</param>
        public void DeleteIPAddresses(Guid pollId)
        {
            Provider.DeleteIPAddresses(pollId);
        }

        /// <summary>
        /// Updates the given IP address.
        /// </summary>
        /// <param name="ip">The IP address with edited properties.</param>
        public void UpdateIpAddress(IIpAddressItem ip)
        {
            Provider.UpdateIpAddress(ip);
        }
        #endregion

        /// <summary>
        /// Creates a permission object for the permissions of the current provider.
        /// </summary>
        /// <returns>The permission.</returns>
        public GlobalPermission GetPermission()
        {
            // Permissions are always taken from the provider this manager is bound to, not from
            // the module default.
            return new GlobalPermission(Permissions);
        }

        /// <summary>
        /// Creates a permission object for the permissions of the current provider and the requested rights.
        /// </summary>
        /// <param name="requestRights">The requested rights.</param>
        /// <returns>The permission.</returns>
        public GlobalPermission GetPermission(int requestRights)
        {
            return new GlobalPermission(Permissions, requestRights);
        }

        /// <summary>
        ///	Gets the name of the module associated with this manager.
        /// </summary>
        /// <returns>The name.</returns>
        public override string ModuleName
        {
            get { return "Polls"; }
        }

        #region Overwriden methods

        /// <summary>
        /// Provider entries come from the "providers" element of the polls section, so
        /// configuration must declare at least one.
        /// </summary>
        protected override ProviderSettingsCollection ProvidersSettings
        {
            get
            {
                return ConfigHelper.PollsHandler.Providers;
            }
        }

        public override string DefaultProvider
        {
            get
            {
                // A personalized name wins only when it is non-empty. It must still match a
                // configured provider name, or resolving the provider fails.
                if (!string.IsNullOrEmpty(_personalizedProviderName))
                    return _personalizedProviderName;

                return ConfigHelper.PollsHandler.DefaultProvider;
            }
        }
        #endregion

        #region Permissions

        /// <summary>
        /// Gets the permission information for the current provider
        /// </summary>
        public GlobalPermissions Permissions
        {
            get
            {
                // The lookup is keyed by provider name. A provider created after SecurityRoots was
                // first built is not in the dictionary and throws KeyNotFoundException.
                return (GlobalPermissions)SecurityRoots[this.Provider.Name];
            }
        }

        /// <summary>
        /// Gets the providers for this manager
        /// </summary>
        public static IDictionary<string, PollsProvider> Providers
        {
            get
            {
                // Creating a PollManager here runs the personalization lookup once. The resulting
                // dictionary is cached for the life of the application domain. The check is not
                // locked, so concurrent first calls may each build it.
                if (providers == null)
                    providers = new PollManager().GetProviders();

                return providers;
            }
        }


        public static Dictionary<string, ISecured> SecurityRoots
        {
            get
            {
                // The table is built under a lock, so no other thread reads it half filled.
                lock (securityRootsLock)
                {
                    if (securityRoots == null)
                    {
                        // Capacity matches the provider count because exactly one entry is added per
                        // provider.
                        securityRoots = new Dictionary<string, ISecured>(Providers.Count);
                        foreach (string providerName in Providers.Keys)
                        {
                            // Add throws on a duplicate key. Provider names are the dictionary's own
                            // keys, so each name appears once.
                            securityRoots.Add(providerName, new GlobalPermissions(providerName));
                        }
                    }
                }
                return securityRoots;
            }
        }
        #endregion
    }
}
