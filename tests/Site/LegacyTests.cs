/*
 * Walks polls through the older control panel at Admin/Legacy.aspx: opening one from the list,
 * editing it, inserting another, filtering by owner and by date, deleting, and showing the
 * permission columns.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

namespace Telerik.Polls.Tests.Site
{
    /// <summary>
    /// The obsolete control panel on the templates the site's configuration names.
    /// </summary>
    [Collection("site")]
    public class LegacyTests
    {
        private readonly SiteFixture site;

        public LegacyTests(SiteFixture site)
        {
            this.site = site;
        }

        /// <summary>
        /// Builds the postback target of another control in the same list row as a title link: the
        /// title link's target ends in $title, its prefix is kept and $button appended, so
        /// grid$ctl05$title with button delete gives grid$ctl05$delete.
        /// </summary>
        private static string Row(WebSession admin, string title, string button)
        {
            return Regex.Match(admin.Page, @"__doPostBack\(&#39;([^&]*)\$title&#39;[^>]*>" + Regex.Escape(title) + "<").Groups[1].Value + "$" + button;
        }

        [Fact]
        public void ListsViewsEditsInsertsFiltersDeletesAndShowsPermissions()
        {
            WebSession admin = new WebSession(this.site).SignIn("admin", "admin");
            string title = "Legacy " + Guid.NewGuid();
            admin.CreatePoll(title, "Old or new?", "Old", "New");

            // Clicking the title opens the poll's view, whose text shows the question and its
            // answers.
            admin.Get("Admin/Legacy.aspx").Post(target: Row(admin, title, "title"));
            Assert.Contains("Old or new? Old New", admin.Text);
            Assert.Contains("id=\"legacy_pollEditor\" class=\"wrapper\"", admin.Post(target: admin.Target("editButton")).Page);
            admin.Post(new Dictionary<string, string> { { "pollTitle", title + " edited" } }, button: "okBtn");
            Assert.Contains("The poll was saved.", admin.Text);
            Assert.Contains(title + " edited", admin.Text);

            string inserted = "Inserted " + Guid.NewGuid();
            // Post matches keys by the end of a field name, so these short answer names find the
            // full ones of the insert form.
            admin.Get("Admin/Legacy.aspx?mode=insert").Post(new Dictionary<string, string>
            {
                { "pollTitle", inserted }, { "questionFields$ctl00$questionText", "Inserted?" },
                { "answerFields$ctl00$answerTxtBox", "Yes" }, { "answerFields$ctl01$answerTxtBox", "No" }, { "answerFields$ctl02$answerTxtBox", "Maybe" },
            }, button: "okBtn");
            Assert.Contains("Inserted? Yes No Maybe", admin.Post(target: Row(admin, inserted, "title")).Text);

            // My polls lists the admin's own polls, which include the one just inserted.
            Assert.Contains(inserted, admin.Post(target: admin.Target("myPolls")).Text);
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            Assert.Contains(inserted, admin.Post(new Dictionary<string, string> { { "fromDatePicker", today }, { "toDatePicker", today } }, button: "btnShow").Text);
            // A range in 2001 must leave out a poll created today.
            Assert.DoesNotContain(inserted, admin.Post(new Dictionary<string, string> { { "fromDatePicker", "2001-01-01" }, { "toDatePicker", "2001-01-02" } }, button: "btnShow").Text);

            // The list is reloaded first so Row reads the delete target from the current page.
            admin.Get("Admin/Legacy.aspx").Post(target: Row(admin, inserted, "delete"));
            Assert.DoesNotContain(inserted, admin.Get("Admin/Legacy.aspx").Text);

            Assert.Contains("Role View Create Modify Delete ChangePermissions", admin.Post(target: admin.Target("btnPerms")).Text);
        }
    }
}
