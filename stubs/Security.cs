// Stand-in for the host CMS security framework: users come from the site's Forms sign-in, their roles
// from the site's appSettings ("Roles.<user>"), and rights per secured object and role are kept in
// memory by this stand-in.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Security;
using System.Threading;
using System.Web;
using Telerik.Security.Permissions;

namespace Telerik.Security
{
    /// <summary>
    /// Stand-in for the host's security manager.
    /// </summary>
    public class SecurityManager
    {
        /// <summary>The role whose members pass every demand.</summary>
        public const string UnrestrictedRole = "Administrators";

        private static readonly Dictionary<Guid, Rights> store = new Dictionary<Guid, Rights>();

        /// <summary>
        /// One store serves every security provider.
        /// </summary>
        public SecurityManager(string providerName)
        {
        }

        public static string GetCurrentUserName()
        {
            var principal = HttpContext.Current != null ? HttpContext.Current.User : Thread.CurrentPrincipal;
            if (principal == null || principal.Identity == null || !principal.Identity.IsAuthenticated)
                return string.Empty;
            return principal.Identity.Name;
        }

        /// <summary>
        /// The roles of a user, as the site's configuration lists them.
        /// </summary>
        public static string[] GetRoles(string userName)
        {
            string roles = ConfigurationManager.AppSettings["Roles." + userName];
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(roles))
                return new string[0];
            return roles.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Every role given to a user of the site.
        /// </summary>
        public static string[] GetAllRoles()
        {
            var roles = new List<string>();
            foreach (string key in ConfigurationManager.AppSettings.AllKeys)
            {
                if (!key.StartsWith("Roles.", StringComparison.Ordinal))
                    continue;
                foreach (string role in GetRoles(key.Substring(6)))
                    if (!roles.Contains(role))
                        roles.Add(role);
            }
            return roles.ToArray();
        }

        public static bool IsCurrentUserUnrestricted()
        {
            return Array.IndexOf(GetRoles(GetCurrentUserName()), UnrestrictedRole) >= 0;
        }

        public Rights GetRights(Guid securedId)
        {
            lock (store)
            {
                Rights rights;
                return store.TryGetValue(securedId, out rights) ? new Rights(rights) : new Rights();
            }
        }

        public void SetRights(Guid securedId, Rights rights)
        {
            lock (store)
                store[securedId] = new Rights(rights);
        }
    }

    /// <summary>
    /// Stand-in for the host's user manager.
    /// </summary>
    public static class UserManager
    {
        public static string GetCurrentUserName()
        {
            return SecurityManager.GetCurrentUserName();
        }
    }
}

namespace Telerik.Security.Permissions
{
    /// <summary>
    /// Right bits held by a role on a secured object.
    /// </summary>
    public static class CrudRights
    {
        public const int View = 1;
        public const int Create = 2;
        public const int Modify = 4;
        public const int Delete = 8;
        public const int ChangePermissions = 16;
    }

    /// <summary>
    /// The rights of each role on one secured object.
    /// </summary>
    [Serializable]
    public class Rights : Dictionary<string, int>
    {
        public Rights() { }

        public Rights(IDictionary<string, int> rights) : base(rights) { }

        protected Rights(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }

    public interface ISecured
    {
        Guid ID { get; }

        Rights GetRights();

        void SetRights(Rights rights);
    }

    /// <summary>
    /// A secured object whose rights the security manager keeps.
    /// </summary>
    public abstract class SecuredBase : ISecured
    {
        protected SecurityManager securityManager;

        public abstract Guid ID { get; }

        public virtual Rights GetRights()
        {
            return this.securityManager.GetRights(this.ID);
        }

        public virtual void SetRights(Rights rights)
        {
            this.securityManager.SetRights(this.ID, rights);
        }
    }

    /// <summary>
    /// Demands rights on a secured object for the current user.
    /// </summary>
    public class ApplicationPermission
    {
        private readonly ISecured secured;
        private readonly int requestedRights;

        public ApplicationPermission(ISecured secured, int requestedRights)
        {
            this.secured = secured;
            this.requestedRights = requestedRights;
        }

        public virtual bool CheckDemand()
        {
            return this.CheckDemand(this.requestedRights);
        }

        /// <summary>
        /// Holds for an unrestricted user, or when the user's roles together hold every requested bit.
        /// </summary>
        public virtual bool CheckDemand(int rights)
        {
            if (SecurityManager.IsCurrentUserUnrestricted())
                return true;
            Rights granted = this.secured.GetRights();
            int held = 0;
            foreach (string role in SecurityManager.GetRoles(SecurityManager.GetCurrentUserName()))
            {
                int bits;
                if (granted.TryGetValue(role, out bits))
                    held |= bits;
            }
            return (held & rights) == rights;
        }

        public void Demand()
        {
            if (!this.CheckDemand())
                throw new SecurityException("The current user lacks the requested rights.");
        }
    }
}
