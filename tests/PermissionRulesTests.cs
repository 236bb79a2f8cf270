/*
 * Tests who may do what: rights are set on a PollManager's security roots, then GlobalPermission
 * demands and the settings panel's visibility are checked for each signed-in user. SignIn replaces
 * Thread.CurrentPrincipal, so every check after it runs as that user. Each test gets its own
 * manager from TestDatabase.Manager.
 */
using System.Security;
using System.Security.Principal;
using System.Threading;
using Telerik.Polls.Security;
using Telerik.Polls.WebControls;
using Telerik.Security.Permissions;
using Xunit;

namespace Telerik.Polls.Tests
{
    /// <summary>
    /// Who may do what: GlobalPermission's branches and the setting panel's visibility.
    /// </summary>
    public class PermissionRulesTests
    {
        private readonly PollManager manager = TestDatabase.Manager();

        internal static void SignIn(string user)
        {
            // The GenericPrincipal carries no roles, so IsInRole on it is false for every role
            // name.
            Thread.CurrentPrincipal = new GenericPrincipal(new GenericIdentity(user), new string[0]);
        }

        private IPollItem PollOf(string owner)
        {
            IPollItem poll = this.manager.CreatePoll();
            poll.Owner = owner;
            return poll;
        }

        [Fact]
        public void OwnersRightsAndUnrestrictedUsers()
        {
            GlobalPermissions root = this.manager.Permissions;
            root.SetRights(new Rights { { "Editors", CrudRights.View } });
            // The owner "EDITOR" differs only in case from the user "editor", so the first Modify
            // demand passes only if owners are compared without regard to case.
            IPollItem own = this.PollOf("EDITOR"), other = this.PollOf("admin");

            SignIn("editor");
            Assert.True(new GlobalPermission(root, CrudRights.Modify, own).CheckDemand());
            Assert.False(new GlobalPermission(root, CrudRights.Modify, other).CheckDemand());
            Assert.True(new GlobalPermission(root, CrudRights.View, other).CheckDemand());
            // With no poll there is no owner to match, and Editors hold only View, so Demand
            // throws for View with Delete.
            Assert.Throws<SecurityException>(() => new GlobalPermission(root, CrudRights.View | CrudRights.Delete).Demand());

            SignIn("admin");
            Assert.True(new GlobalPermission(root, CrudRights.Delete | CrudRights.ChangePermissions, other).CheckDemand());
        }

        [Fact]
        public void SettingPanelNeedsRightsToView()
        {
            // Clears every security root, so the first check runs with no rights granted anywhere.
            foreach (ISecured root in PollManager.SecurityRoots.Values)
                root.SetRights(new Rights());
            SignIn("admin");
            // No rights at all hide the panel even from admin. Editors with Create show it to
            // admin but not to editor, and Editors with View show it to admin again.
            Assert.False(new PollModulePersonalizationSetting().CanBecomeVisible);

            this.manager.Permissions.SetRights(new Rights { { "Editors", CrudRights.Create } });
            Assert.True(new PollModulePersonalizationSetting().CanBecomeVisible);
            SignIn("editor");
            Assert.False(new PollModulePersonalizationSetting().CanBecomeVisible);

            this.manager.Permissions.SetRights(new Rights { { "Editors", CrudRights.View } });
            Assert.True(new PollModulePersonalizationSetting().CanBecomeVisible);
        }
    }
}
