using System.Configuration;

namespace Telerik.Polls
{
    /// <summary>
    /// Provides easy access to configuration prooperties specified in the configuration file.
    /// </summary>
    public static class ConfigHelper
    {
        /// <summary>
        /// Gets the PollsHandler config section.
        /// </summary>
        /// <value>The PollsHandler config section.</value>
        public static PollsSectionHandler PollsHandler
        {
            get
            {
                return _pollsHandler;
            }
        }

        /// <summary>
        /// The section is read once, when the class is first used. A missing "telerik/polls"
        /// section leaves this null, and every caller of PollsHandler then fails on member access.
        /// </summary>
        private static PollsSectionHandler _pollsHandler = (PollsSectionHandler)ConfigurationManager.GetSection("telerik/polls");
    }
}
