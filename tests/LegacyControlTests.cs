/*
 * Builds the legacy panel's controls with templates made in code and checks them without a page.
 * Template wraps control factories into a CompiledTemplateBuilder that fills each container it is
 * given. OtherProvidersPoll stores a poll through a PollManager named "other", and the list and
 * editor tests set ProviderName to that name. Each test first calls PermissionRulesTests.SignIn,
 * which makes "admin" the thread's principal.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Polls.WebControls;
using Telerik.Security.WebControls;
using Xunit;

#pragma warning disable 618 // the obsolete legacy panel

namespace Telerik.Polls.Tests
{
    /// <summary>
    /// The legacy panel's controls with templates given in code, as a page that hosts them may do.
    /// </summary>
    public class LegacyControlTests
    {
        /// <summary>
        /// Each factory is called again on every instantiation, so no control instance is shared
        /// between containers. A test lists only the controls it wants the template to hold.
        /// </summary>
        private static ITemplate Template(params Func<Control>[] controls)
        {
            return new CompiledTemplateBuilder(container => { foreach (var control in controls) container.Controls.Add(control()); });
        }

        private static IPollItem OtherProvidersPoll()
        {
            PollManager other = new PollManager("other");
            IPollItem poll = other.CreatePoll();
            // The Guid makes the title unique, so the editor test's title check can only match
            // this poll.
            poll.Title = "Other's " + Guid.NewGuid();
            other.UpdatePoll(poll);
            return poll;
        }

        [Fact]
        public void TemplatesSetInCodeAreInstantiated()
        {
            PermissionRulesTests.SignIn("admin");
            var commands = new CommandPanel(new ControlPanel())
            {
                ItemTemplate = Template(() => new LinkButton { ID = "myPolls" }, () => new LinkButton { ID = "allPolls" }, () => new Button { ID = "btnShow" },
                    () => new CustomValidator { ID = "dateValidator" }, () => new LinkButton { ID = "btnPerms" }),
            };
            var view = new PollView { ItemTemplate = Template(() => new LinkButton { ID = "backButton" }, () => new LinkButton { ID = "editButton" }, () => new LinkButton { ID = "downEdit" }, () => new PollBox { ID = "pollbox" }) };
            var permissions = new PollsPermissions { ItemTemplate = Template(() => new PermissionSet()) };

            // The asserts treat Controls[0] as the container the template filled, so they pass
            // only if the controls build their children when first read, with no page or request.
            Assert.NotNull(commands.Controls[0].FindControl("btnPerms"));
            Assert.NotNull(view.Controls[0].FindControl("pollbox"));
            Assert.IsType<PermissionSet>(permissions.Controls[0].Controls[0]);
        }

        [Fact]
        public void ListWithoutCreateLinkShowsItsProvidersPolls()
        {
            PermissionRulesTests.SignIn("admin");
            IPollItem poll = OtherProvidersPoll();

            var list = new PollsList { ProviderName = "other", ListTemplate = Template(() => new LinkButton { ID = "addPolls" }, () => new GridView { ID = "pollsGrid" }) };

            // pollsData is not in the template, so the list adds it itself. Selecting it directly
            // shows which provider's polls the list reads.
            var listed = ((ObjectDataSource)list.FindControl("pollsData")).Select().Cast<IPollItem>();
            Assert.Contains(poll.ID, listed.Select(p => p.ID));
        }

        [Fact]
        public void EditorWithoutOptionalButtonsEditsItsProvidersPoll()
        {
            PermissionRulesTests.SignIn("admin");
            IPollItem poll = OtherProvidersPoll();
            var editor = new PollEditor
            {
                ProviderName = "other",
                EditTemplate = Template(() => new Telerik.Cms.Web.UI.MessageControl { ID = "msgCtrl" }, () => new TextBox { ID = "pollTitle" }, () => new Repeater { ID = "questionFields" },
                    () => new LinkButton { ID = "addQuestion" }, () => new Button { ID = "okBtn" }, () => new Button { ID = "cancelBtn" }),
            };

            // The poll exists only under the "other" provider, so a matching title shows that Edit
            // loaded it through ProviderName.
            editor.Edit(poll.ID, false);

            Assert.Equal(poll.Title, editor.Poll.Title);
        }
    }
}
