/*
 * Checks what the Editors role may do after the administrator sets its rights on the permissions
 * screen, and that the default provider saved in the settings decides which polls the control
 * panel and the picker list.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace Telerik.Polls.Tests.Site
{
    /// <summary>
    /// The permissions screen and the setting panel.
    /// </summary>
    [Collection("site")]
    public class PermissionsTests
    {
        private readonly SiteFixture site;
        private readonly WebSession admin;

        public PermissionsTests(SiteFixture site)
        {
            this.site = site;
            this.admin = new WebSession(site).SignIn("admin", "admin");
        }

        [Fact]
        public void GrantedRightsLetTheEditorCreateAndEditButNotChangePermissions()
        {
            // Columns 0 to 2 grant View, Create and Modify; Delete and ChangePermissions stay
            // cleared.
            Assert.Contains("The permissions were saved.", this.admin.SetEditorRights(0, 1, 2).Text);
            string others = "Admin's " + Guid.NewGuid();
            this.admin.CreatePoll(others, "Whose?", "Mine", "Yours");

            WebSession editor = new WebSession(this.site).SignIn("editor", "editor");
            string title = "Editor's " + Guid.NewGuid();
            string id = editor.CreatePoll(title, "Mine?", "Yes", "No");
            Assert.Contains("The poll was created.", editor.Text);
            // With Modify granted, the editor can rename the poll it created.
            editor.Get("Admin/Default.aspx?View=all/PollItemEdit&Param=" + id).Post(new Dictionary<string, string> { { "pollTitle", title + " again" } }, button: "$okBtn");
            Assert.Contains(title + " again", editor.Text);

            // My polls lists the editor's own poll only.
            string mine = editor.Post(target: editor.Target("myPollsViewCommand")).Text;
            // The admin's poll, created just before, is what My polls must leave out.
            Assert.Contains(title, mine);
            Assert.DoesNotContain(others, mine);

            // Without ChangePermissions the permissions are shown read-only.
            editor.Get("Admin/Default.aspx?View=globalPerm");
            // r1_1 is the Editors row's Create box: still ticked from above, but disabled for this
            // user.
            Assert.Contains("r1_1\" disabled=\"disabled\" checked=\"checked\"", editor.Page);
            Assert.Contains("disabled=\"disabled\" id=\"ctl03_view_ctl00_ctl00_PermissionSet1_save\"", editor.Page);
        }

        [Fact]
        public void SavedDefaultProviderIsUsedByTheControlPanelAndThePicker()
        {
            this.admin.SetEditorRights(0);
            string title = "Default provider " + Guid.NewGuid();
            this.admin.CreatePoll(title, "Where?", "Here", "There");

            this.admin.Get("Admin/Settings.aspx");
            Assert.Contains("Default provider Polls Archive", this.admin.Text);
            // Switches the default provider to Archive, which holds none of the polls created
            // here.
            this.admin.Post(new Dictionary<string, string> { { "ProviderDropDownList", "Archive" } }, button: "SavePollButton");
            // The finally block puts Polls back even when an assertion fails, since every later
            // test in the shared site creates and finds its polls on the default provider.
            try
            {
                Assert.Contains("The polls settings were saved.", this.admin.Text);
                Assert.DoesNotContain(title, this.admin.Get("Admin/Default.aspx").Text);
                Assert.DoesNotContain(title, this.admin.Get("Editor.aspx").Text);
            }
            finally
            {
                this.admin.Get("Admin/Settings.aspx").Post(new Dictionary<string, string> { { "ProviderDropDownList", "Polls" } }, button: "SavePollButton");
            }
            // With Polls restored, the picker lists the poll again.
            Assert.Contains(title, this.admin.Get("Editor.aspx").Text);
        }
    }
}
