// Stand-in for the host CMS's web control base classes: template-based controls and their
// containers, messages, style sheet links, the page editor's attributes and type editors.
using System;
using System.Drawing.Design;
using System.IO;
using System.Reflection;
using System.Web.Hosting;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Cms.Web.UI
{
    /// <summary>
    /// Loads a control's layout template: the file at its path when set, else the embedded resource
    /// of that name, copied to a real .ascx file under the site and loaded from there.
    /// </summary>
    internal static class TemplateLoader
    {
        private const string TemplateFolder = "~/TemplateCache/";

        internal static ITemplate Load(Control owner, string path, string resourceName, Assembly assembly)
        {
            Page page = owner.Page;
            if (page == null)
                return null;
            if (!string.IsNullOrEmpty(path))
                return page.LoadTemplate(path);
            if (string.IsNullOrEmpty(resourceName))
                return null;

            string virtualPath = TemplateFolder + resourceName;
            string file = HostingEnvironment.MapPath(virtualPath);
            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                    throw new InvalidOperationException("The embedded template '" + resourceName + "' is missing.");
                string text = new StreamReader(stream).ReadToEnd();
                lock (typeof(TemplateLoader))
                {
                    if (!File.Exists(file) || File.ReadAllText(file) != text)
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(file));
                        File.WriteAllText(file, text);
                    }
                }
            }
            return page.LoadTemplate(virtualPath);
        }

        /// <summary>
        /// Instantiates the template in a new container of the owner's.
        /// </summary>
        internal static GenericContainer<TOwner> Instantiate<TOwner>(TOwner owner, ITemplate template) where TOwner : Control
        {
            var container = new GenericContainer<TOwner>(owner);
            if (template != null)
                template.InstantiateIn(container);
            owner.Controls.Add(container);
            return container;
        }

        /// <summary>
        /// Finds a control by ID (any, when null) and type at any depth.
        /// </summary>
        internal static Control Find(Control parent, Type type, string id)
        {
            foreach (Control child in parent.Controls)
            {
                if ((id == null || child.ID == id) && type.IsInstanceOfType(child))
                    return child;
                // HasControls does not make a composite control create its children early.
                Control found = child.HasControls() ? Find(child, type, id) : null;
                if (found != null)
                    return found;
            }
            return null;
        }
    }

    /// <summary>
    /// The container a control's layout template is instantiated in.
    /// </summary>
    public class GenericContainer<TOwner> : Control, INamingContainer where TOwner : Control
    {
        private readonly TOwner owner;

        public GenericContainer(TOwner owner)
        {
            this.owner = owner;
        }

        public GenericContainer(TOwner owner, bool trackViewState) : this(owner)
        {
            this.EnableViewState = trackViewState;
        }

        public TOwner Owner
        {
            get { return this.owner; }
        }

        /// <summary>
        /// Finds a control of the type by ID at any depth; a missing required one throws.
        /// </summary>
        public Control FindControl(Type type, string id, bool required)
        {
            // Mono builds a loaded template's user control only when it joins the page; ASP.NET
            // on .NET Framework builds it at once, and callers look controls up before that.
            foreach (Control child in this.Controls)
                if (child is UserControl && this.owner.Page != null)
                    ((UserControl)child).InitializeAsUserControl(this.owner.Page);
            Control control = TemplateLoader.Find(this, type, id);
            if (control == null && required)
                throw new InvalidOperationException(string.Format("The template of {0} must contain a {1} with ID \"{2}\".", typeof(TOwner).Name, type.Name, id));
            return control;
        }

        public T GetControl<T>(string id, bool required) where T : class
        {
            return (T)(object)this.FindControl(typeof(T), id, required);
        }

        public T FindRequiredControl<T>(string id) where T : class
        {
            return this.GetControl<T>(id, true);
        }

        public T FindOptionalControl<T>(string id) where T : class
        {
            return this.GetControl<T>(id, false);
        }

        /// <summary>
        /// The first control of the type at any depth; throws when there is none.
        /// </summary>
        public T FindRequiredControl<T>() where T : class
        {
            return this.GetControl<T>(null, true);
        }

        /// <summary>
        /// Shows a message in the template's message control, or in one added at the top.
        /// </summary>
        public void ShowMessage(string message, MessageMode mode)
        {
            MessageControl control = this.GetControl<MessageControl>(null, false);
            if (control == null)
            {
                control = new MessageControl();
                this.Controls.AddAt(0, control);
            }
            control.Message = message;
            control.Mode = mode;
        }
    }

    /// <summary>
    /// A control built from a layout template.
    /// </summary>
    public abstract class SimpleControl : CompositeControl
    {
        private GenericContainer<SimpleControl> container;
        private ITemplate layoutTemplate;

        public virtual string LayoutTemplatePath
        {
            get { return (string)this.ViewState["LayoutTemplatePath"]; }
            set { this.ViewState["LayoutTemplatePath"] = value; }
        }

        public virtual string LayoutTemplateName
        {
            get { return null; }
        }

        public virtual ITemplate LayoutTemplate
        {
            get
            {
                if (this.layoutTemplate == null)
                    this.layoutTemplate = TemplateLoader.Load(this, this.LayoutTemplatePath, this.LayoutTemplateName, this.AssemblyInfo.Assembly);
                return this.layoutTemplate;
            }
            set { this.layoutTemplate = value; }
        }

        /// <summary>
        /// The type whose assembly holds the embedded resources.
        /// </summary>
        public virtual Type AssemblyInfo
        {
            get { return this.GetType(); }
        }

        protected virtual string AdditionalTemplateKey
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// The layout template's container, built on first use.
        /// </summary>
        public GenericContainer<SimpleControl> Container
        {
            get
            {
                if (this.container == null)
                    this.container = TemplateLoader.Instantiate<SimpleControl>(this, this.LayoutTemplate);
                return this.container;
            }
        }

        protected override void CreateChildControls()
        {
            this.Container.ToString();
        }
    }

    public enum MessageMode
    {
        None,
        Warning
    }

    /// <summary>
    /// Shows a message in its mode; renders nothing without one.
    /// </summary>
    public class MessageControl : WebControl
    {
        public string Message
        {
            get { return (string)this.ViewState["Message"]; }
            set { this.ViewState["Message"] = value; }
        }

        public MessageMode Mode
        {
            get { return (MessageMode)(this.ViewState["Mode"] ?? MessageMode.None); }
            set { this.ViewState["Mode"] = value; }
        }

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (string.IsNullOrEmpty(this.Message))
                return;
            this.CssClass = "message " + this.Mode.ToString().ToLowerInvariant();
            base.Render(writer);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.WriteEncodedText(this.Message);
        }
    }

    /// <summary>
    /// Links a style sheet, or renders nothing when it names none.
    /// </summary>
    public class CssFileLink : Control
    {
        public string FileName { get; set; }

        public Type AssemblyInfo { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            if (string.IsNullOrEmpty(this.FileName))
                return;
            writer.AddAttribute(HtmlTextWriterAttribute.Rel, "stylesheet");
            writer.AddAttribute(HtmlTextWriterAttribute.Href, this.ResolveUrl(this.FileName));
            writer.RenderBeginTag(HtmlTextWriterTag.Link);
            writer.RenderEndTag();
        }
    }

    /// <summary>
    /// A control that may have nothing to show; the page editor then shows its default message.
    /// </summary>
    public interface IEmptyControl
    {
        bool IsEmpty { get; }

        string SetEmptyControlDefaultMessage();
    }

    /// <summary>
    /// Names the embedded layout template of a control property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class WebSysTemplateAttribute : Attribute
    {
        public WebSysTemplateAttribute(string templateName, string descriptionKey, string folder, bool isFrontend, string date)
        {
        }
    }

    /// <summary>
    /// Names the editor the page editor opens for a control property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class WebEditorAttribute : Attribute
    {
        public WebEditorAttribute(string editorTypeName)
        {
            this.EditorTypeName = editorTypeName;
        }

        public string EditorTypeName { get; private set; }
    }

    /// <summary>
    /// An editor the page editor shows for a property value.
    /// </summary>
    public abstract class WebUITypeEditor<T> : CompositeControl
    {
        public virtual T Value { get; set; }

        public virtual string Title
        {
            get { return string.Empty; }
        }

        public virtual UITypeEditorEditStyle GetEditStyle()
        {
            return UITypeEditorEditStyle.Modal;
        }
    }

    /// <summary>
    /// The host's watch for unsaved changes on a page.
    /// </summary>
    public static class MonitorChanges
    {
        /// <summary>
        /// Marks a button that leaves the page without the unsaved-changes warning.
        /// </summary>
        public static void BypassButtons(IButtonControl button)
        {
            WebControl control = button as WebControl;
            if (control != null)
                control.Attributes["data-bypass-monitor"] = "true";
        }
    }
}
