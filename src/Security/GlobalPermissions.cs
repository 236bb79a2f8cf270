/*
 * Gives the polls module of one provider a stable security root ID. The constructor reads the
 * stored ID variable, or creates and saves a new GUID if none is stored, then sets up a security
 * manager for the provider's security provider.
 */
using System;
using Telerik.Security.Permissions;

namespace Telerik.Polls.Security
{
    public class GlobalPermissions : SecuredBase
    {
        Guid rootId;

        public GlobalPermissions(string providerName)
        {
            PollManager manager = new PollManager(providerName);
            string identifier = manager.GetVariable(Variables.SecurityRootID);

            if (string.IsNullOrEmpty(identifier))
            {
                // Saving the new GUID lets later instances for the same provider read back the
                // same ID, so their permissions stay tied to one root.
                rootId = Guid.NewGuid();
                manager.SetVariable(Variables.SecurityRootID, rootId.ToString());
            }
            else
            {
                // The Guid constructor throws FormatException if the stored text is not a valid
                // GUID.
                rootId = new Guid(identifier);
            }

            securityManager = new Telerik.Security.SecurityManager(manager.Provider.SecurityProviderName);
        }

        public override Guid ID
        {
            get { return this.rootId; }
        }
    }
}
