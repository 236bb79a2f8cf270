// The example site's pages: the host's part of what the module needs, no more.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Web.Security;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Cms.Web.UI;
using Telerik.Personalization;
using Telerik.Polls;
using Telerik.Polls.WebControls;
using Telerik.Web;

namespace ExampleSite
{
    /// <summary>
    /// The property values the page editor saved for the control on the public page.
    /// </summary>
    internal static class PageStore
    {
        /// <summary>
        /// Resolved on every access; Load and Save both use this single file, so every editor on
        /// the editor page and the public page share one set of values.
        /// </summary>
        private static string FilePath
        {
            get { return HostingEnvironment.MapPath("~/App_Data/page.txt"); }
        }

        public static Dictionary<string, string> Load()
        {
            // A missing file gives an empty dictionary, so the public control keeps its defaults.
            var values = new Dictionary<string, string>();
            if (File.Exists(FilePath))
                foreach (string line in File.ReadAllLines(FilePath))
                {
                    int eq = line.IndexOf('=');
                    // Only the first "=" splits, so "Title=a=b" gives Title with value "a=b". A
                    // line with no "=", or one that starts with it, is skipped, and a later line
                    // with the same name replaces an earlier one.
                    if (eq > 0)
                        values[line.Substring(0, eq)] = line.Substring(eq + 1);
                }
            return values;
        }

        public static void Save(string name, string value)
        {
            // The whole file is rewritten: stored values are loaded, this name is replaced or
            // added, and every pair is written back. A value with a line break would read back as
            // separate lines.
            var values = Load();
            values[name] = value;
            var lines = new List<string>();
            foreach (var pair in values)
                lines.Add(pair.Key + "=" + pair.Value);
            // Creating the folder lets the first save succeed when App_Data does not exist yet.
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllLines(FilePath, lines);
        }
    }

    /// <summary>
    /// The public page: the control of the module's toolbox item, with the properties the page
    /// editor saved.
    /// </summary>
    public class PublicPage : Page
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Only the module's first toolbox item is placed on the public page.
            IToolboxItem item = new PollModule().Controls[0];
            var control = (Control)Activator.CreateInstance(item.ControlType);
            control.ID = "placed";
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(control);
            foreach (var pair in PageStore.Load())
                properties[pair.Key].SetValue(control, properties[pair.Key].Converter.ConvertFromInvariantString(pair.Value));
            // The page markup must contain a control with ID "slot"; the same holds for the other
            // pages here.
            this.FindControl("slot").Controls.Add(control);
        }
    }

    /// <summary>
    /// The page editor: lists the module's toolbox items and opens the editor each property's
    /// WebEditor attribute names; Save keeps the chosen value for the public page.
    /// </summary>
    public class EditorPage : Page
    {
        /// <summary>
        /// Keeps each edited property's editor, so OnLoad can fill the editors with stored values
        /// on the first request.
        /// </summary>
        private readonly Dictionary<PropertyDescriptor, Control> editors = new Dictionary<PropertyDescriptor, Control>();

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Control slot = this.FindControl("slot");
            foreach (IToolboxItem item in new PollModule().Controls)
            {
                slot.Controls.Add(new LiteralControl("<h2>" + HttpUtility.HtmlEncode(item.DisplayName) + "</h2><p>" + HttpUtility.HtmlEncode(item.Description) + "</p>"));
                foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(item.ControlType))
                {
                    var attribute = (WebEditorAttribute)property.Attributes[typeof(WebEditorAttribute)];
                    if (attribute == null)
                        continue;
                    // The editor type is resolved from the attribute's name; passing true makes
                    // GetType throw when it can't be found. Editors are then reached only through
                    // reflection: a Title string and a Value property.
                    var editor = (Control)Activator.CreateInstance(Type.GetType(attribute.EditorTypeName, true));
                    // Editors and buttons are created in OnInit with IDs built from the property
                    // name, so they get the same IDs on postback and their posted values and click
                    // events reach them.
                    editor.ID = "editor" + property.Name;
                    slot.Controls.Add(new LiteralControl("<h3>" + HttpUtility.HtmlEncode((string)editor.GetType().GetProperty("Title").GetValue(editor)) + "</h3>"));
                    slot.Controls.Add(editor);
                    var save = new Button { ID = "save" + property.Name, Text = "Save " + property.Name };
                    // A separate local for each pass gives every click handler its own property to
                    // save.
                    PropertyDescriptor saved = property;
                    save.Click += (sender, args) =>
                    {
                        object value = editor.GetType().GetProperty("Value").GetValue(editor);
                        // Stored as invariant text through the property's converter, the form
                        // PublicPage and OnLoad convert back.
                        PageStore.Save(saved.Name, saved.Converter.ConvertToInvariantString(value));
                        slot.Controls.Add(new LiteralControl("<p class=\"saved\">Saved " + saved.Name + " = " + HttpUtility.HtmlEncode(value) + "</p>"));
                    };
                    slot.Controls.Add(save);
                    this.editors[property] = editor;
                }
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // On postback the editors keep their posted values; filling from the store only on the
            // first request keeps them from being overwritten before the Save handler reads them.
            if (this.IsPostBack)
                return;
            var values = PageStore.Load();
            foreach (var pair in this.editors)
                if (values.ContainsKey(pair.Key.Name))
                    pair.Value.GetType().GetProperty("Value").SetValue(pair.Value, pair.Key.Converter.ConvertFromInvariantString(values[pair.Key.Name]));
        }
    }

    /// <summary>
    /// Signs in a user that the site's configuration lists.
    /// </summary>
    public class LoginPage : Page
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            ((Button)this.FindControl("login")).Click += (sender, args) =>
            {
                string user = ((TextBox)this.FindControl("user")).Text;
                // Authenticate checks the credentials that forms authentication reads from
                // configuration; on success RedirectFromLoginPage issues a cookie that is not
                // persistent and returns to the requested page.
                if (FormsAuthentication.Authenticate(user, ((TextBox)this.FindControl("password")).Text))
                    FormsAuthentication.RedirectFromLoginPage(user, false);
                else
                    ((Label)this.FindControl("failure")).Text = "Wrong user name or password.";
            };
        }
    }

    /// <summary>
    /// The module's control panel, as the host opens it.
    /// </summary>
    public class AdminPage : Page
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            this.FindControl("slot").Controls.Add(new PollModule().CreateControlPanel(this));
        }
    }

    /// <summary>
    /// The module's setting panel, shown when it can become visible.
    /// </summary>
    public class SettingsPage : Page
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            IPersonalizationSetting setting = new PollModule().CreateSettingPanel();
            Control slot = this.FindControl("slot");
            slot.Controls.Add(new LiteralControl("<h2>" + HttpUtility.HtmlEncode(setting.SettingText) + "</h2>"));
            // When the setting cannot become visible, the panel is never added and only the notice
            // is shown.
            if (setting.CanBecomeVisible)
                slot.Controls.Add((Control)setting);
            else
                slot.Controls.Add(new LiteralControl("<p class=\"hidden\">These settings are not available to you.</p>"));
        }
    }

    /// <summary>
    /// The obsolete control panel with its command panels beside it.
    /// </summary>
    public class LegacyPage : Page
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
#pragma warning disable 618
            // Warning 618, use of an obsolete member, is switched off only around creating the
            // obsolete ControlPanel.
            var panel = new ControlPanel { ID = "legacy" };
#pragma warning restore 618
            // Command panels go into the "side" container and the panel itself into "slot"; each
            // one is cast to Control, so every command panel must be a control.
            foreach (ICommandPanel commandPanel in panel.CommandPanels)
                this.FindControl("side").Controls.Add((Control)commandPanel);
            this.FindControl("slot").Controls.Add(panel);
        }
    }

    /// <summary>
    /// Stand-in for the host's content web service that the polls list references; it has no methods.
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [System.Web.Script.Services.ScriptService]
    public class ContentService : WebService
    {
    }
}
