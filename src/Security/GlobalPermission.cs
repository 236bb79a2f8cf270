using System;
using Telerik.Security;
using Telerik.Security.Permissions;
using Telerik.Polls.Security;

namespace Telerik.Polls.Security
{
	/// <summary>
	/// Provides methods to Demand access on specific modules.
	/// </summary>
	public class GlobalPermission : ApplicationPermission
	{	
		/// <summary>
		/// Set only by the constructors that take a poll; it stays null otherwise, which skips the
		/// owner check.
		/// </summary>
		IPollItem poll;

		/// <summary>
		/// Demands the default global permissions.
		/// </summary>
		/// <param name="providerName">Name of the provider.</param>
		public GlobalPermission(string providerName) : this(new GlobalPermissions(providerName))
		{

		}

        /// <summary>
        /// Demands the default global permissions.
        /// </summary>
        /// <param name="secObj">Global security object.</param>
        public GlobalPermission(GlobalPermissions secObj) : base(secObj, 0) { }

		/// <summary>
		/// Demands the specified global rights.
		/// </summary>
		/// <param name="requestedRights">The requested rights.</param>
		public GlobalPermission(string providerName, int requestedRights)  : this(new GlobalPermissions(providerName), requestedRights)
		{

		}

        /// <summary>
        /// Demands the specified global rights.
        /// </summary>
        /// <param name="secObj">Global security object.</param>
        /// <param name="requestedRights">The requested rights.</param>
        public GlobalPermission(GlobalPermissions secObj, int requestedRights)
            : base(secObj, requestedRights)
        {
        }

        /// <summary>
		/// Demands the default global permissions for the specified poll.
		/// </summary>
		/// <param name="secObj">Global security object.</param>
		/// <param name="poll">The poll.</param>
        public GlobalPermission(GlobalPermissions secObj, IPollItem poll)
            : base(secObj, 0)
		{
            this.poll = poll;
		}

		/// <summary>
		/// Demands the specified global rights.
		/// </summary>
		/// <param name="secObj">Security object.</param>
		/// <param name="requestedRights">The requested rights.</param>
        public GlobalPermission(GlobalPermissions secObj, int requestedRights, IPollItem poll)
            : base(secObj, requestedRights)
		{
            this.poll = poll;
		}

        /// <summary>
        /// Passes for unrestricted users and for the poll's owner, otherwise checks the requested
        /// rights against the security object.
        /// </summary>
        public override bool CheckDemand()
        {
            // An unrestricted user passes before the poll or its owner is read, so this holds even
            // when the poll is null.
            if (SecurityManager.IsCurrentUserUnrestricted())
                return true;

            if (poll != null)
            {
                string owner = poll.Owner;
                string currentUser = SecurityManager.GetCurrentUserName();

                if (!string.IsNullOrEmpty(owner))
                {
                    // The owner match ignores case, so an owner stored as "Admin" still matches a
                    // current user "admin". A non-owner falls back to the requested rights.
                    if (currentUser.Equals(owner, StringComparison.OrdinalIgnoreCase) || base.CheckDemand())
                    {
                        return true;
                    }

                    // When the poll has an owner, only that owner or the requested rights grant
                    // access.
                    return false;
                }
            }

            // With no poll or an empty owner, only the requested rights decide.
            return base.CheckDemand();
        }
	}
}
