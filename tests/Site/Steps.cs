using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace Telerik.Polls.Tests.Site
{
    /// <summary>
    /// What an editor and the page editor do on the example site, in the steps the tests share.
    /// </summary>
    public static class Steps
    {
        /// <summary>
        /// Creates a poll on the default provider's new poll screen (one question of radio buttons)
        /// and returns its id.
        /// </summary>
        public static string CreatePoll(this WebSession admin, string title, string question, params string[] answers)
        {
            return admin.CreatePollWith(null, null, title, question, answers);
        }

        /// <summary>
        /// Creates a poll under the given provider (null: the default) with its question's answers
        /// shown as the given type (null: radio buttons), and returns its id.
        /// </summary>
        public static string CreatePollWith(this WebSession admin, string provider, string questionType, string title, string question, params string[] answers)
        {
            admin.Get("Admin/Default.aspx?View=all/PollItemNew" + (provider == null ? "" : "&Provider=" + provider));
            var values = new Dictionary<string, string> { { "pollTitle", title }, { "questionFields$ctl00$questionText", question } };
            if (questionType != null)
                values["questionFields$ctl00$qtypes"] = questionType;
            for (int i = 0; i < answers.Length; i++)
                values["questionFields$ctl00$answerFields$ctl0" + i + "$answerTxtBox"] = answers[i];
            admin.Post(values, button: "$okBtn");
            return admin.PollId(title);
        }

        /// <summary>The id of the listed poll with this title.</summary>
        public static string PollId(this WebSession admin, string title)
        {
            return Regex.Match(admin.Page, "Param=([0-9a-f-]{36})\"[^>]*>" + Regex.Escape(title) + "</a>").Groups[1].Value;
        }

        /// <summary>
        /// Places the poll on the public page with these properties of the control, as the page
        /// editor keeps them.
        /// </summary>
        public static void PlacePoll(this SiteFixture site, string pollId, params string[] properties)
        {
            var lines = new List<string> { "PollId=" + pollId };
            lines.AddRange(properties);
            Directory.CreateDirectory(Path.Combine(site.SitePath, "App_Data"));
            File.WriteAllLines(Path.Combine(site.SitePath, "App_Data", "page.txt"), lines);
        }

        /// <summary>Votes for the answers with these texts on the public page.</summary>
        public static WebSession Vote(this WebSession visitor, params string[] answers)
        {
            var values = new Dictionary<string, string>();
            foreach (string answer in answers)
            {
                Match box = Regex.Match(visitor.Page, "name=\"([^\"]*)\" value=\"([^\"]*)\" /><label for=\"[^\"]*\">" + Regex.Escape(answer) + "</label>");
                values[box.Groups[1].Value] = box.Groups[2].Value;
            }
            return visitor.Post(values, button: "voteBtn");
        }

        /// <summary>
        /// Gives the Editors role these rights (View, Create, Modify, Delete, ChangePermissions by
        /// their column 0 to 4) on the default provider's polls, through the permissions screen.
        /// </summary>
        public static WebSession SetEditorRights(this WebSession admin, params int[] columns)
        {
            admin.Get("Admin/Default.aspx?View=globalPerm");
            var values = new Dictionary<string, string>();
            foreach (string box in admin.Fields().Keys)
                if (Regex.IsMatch(box, @"PermissionSet1\$r1_\d$"))
                    values[box] = null;
            foreach (int column in columns)
                values[admin.Name("PermissionSet1$r1_" + column)] = "on";
            return admin.Post(values, button: "PermissionSet1$save");
        }
    }
}
