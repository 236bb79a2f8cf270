// Stand-in for the host CMS's view switching: a control registers views per level, and the URL
// ("View" holds one key per level, "Param" the view's parameter) chooses which one shows.
using System;
using System.Collections.Generic;
using System.Resources;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Cms.Web.UI
{
    /// <summary>
    /// What a view needs of the control that hosts it.
    /// </summary>
    internal interface IViewModeControl
    {
        string ViewPath { get; set; }

        Control CurrentView { get; }

        string Title { get; }

        void SetHost(Control host);
    }

    /// <summary>
    /// A control that either shows one of its registered views, chosen by the URL, or, without views,
    /// its layout template.
    /// </summary>
    public abstract class ViewModeControl<THost> : CompositeControl, IViewModeControl where THost : Control
    {
        internal const string ViewKey = "View";
        internal const string MessageKey = "Msg";
        internal const string ProviderKey = "Provider";

        /// <summary>The URL key of each view type registered with a key.</summary>
        private static readonly Dictionary<Type, string> viewKeys = new Dictionary<Type, string>();

        private readonly List<KeyValuePair<string, Type>> views = new List<KeyValuePair<string, Type>>();
        private THost host;
        private string title;
        private string viewPath = string.Empty;
        private Control currentView;
        private GenericContainer<ViewModeControl<THost>> container;

        public virtual THost Host
        {
            get { return this.host ?? this as THost; }
            set { this.host = value; }
        }

        public virtual string ParameterKey
        {
            get { return "Param"; }
        }

        /// <summary>
        /// The item id in the URL parameter, else empty.
        /// </summary>
        public Guid DataItemId
        {
            get
            {
                Guid id;
                string value = this.Page == null ? null : this.Page.Request.QueryString[this.ParameterKey];
                return Guid.TryParse(value, out id) ? id : Guid.Empty;
            }
        }

        public virtual string Title
        {
            get { return this.title; }
            set { this.title = value; }
        }

        /// <summary>
        /// The type of the view shown at this control's level.
        /// </summary>
        public Type ViewModeType { get; private set; }

        public virtual string LayoutTemplatePath
        {
            get { return (string)this.ViewState["LayoutTemplatePath"]; }
            set { this.ViewState["LayoutTemplatePath"] = value; }
        }

        protected virtual string LayoutTemplateName
        {
            get { return null; }
        }

        protected virtual string AdditionalTemplateKey
        {
            get { return string.Empty; }
        }

        public GenericContainer<ViewModeControl<THost>> Container
        {
            get
            {
                if (this.container == null)
                    this.container = TemplateLoader.Instantiate<ViewModeControl<THost>>(this, TemplateLoader.Load(this, this.LayoutTemplatePath, this.LayoutTemplateName, this.GetType().Assembly));
                return this.container;
            }
        }

        string IViewModeControl.ViewPath
        {
            get { return this.viewPath; }
            set { this.viewPath = value; }
        }

        Control IViewModeControl.CurrentView
        {
            get { return this.currentView; }
        }

        void IViewModeControl.SetHost(Control host)
        {
            this.host = (THost)host;
        }

        protected virtual void CreateViews()
        {
        }

        protected virtual void InitializeControls(Control viewContainer)
        {
        }

        protected void AddView<TView>() where TView : Control
        {
            this.AddView<TView>(null, null, null, null, null);
        }

        /// <summary>
        /// Registers a view; its key, when given, names it in the URL, else its type name does.
        /// </summary>
        protected void AddView<TView>(string viewCommandName, string titleKey, string descriptionKey, string key, ResourceManager resources) where TView : Control
        {
            if (!string.IsNullOrEmpty(key))
                lock (viewKeys)
                    viewKeys[typeof(TView)] = key;
            this.views.Add(new KeyValuePair<string, Type>(KeyOf(typeof(TView)), typeof(TView)));
        }

        protected override void CreateChildControls()
        {
            this.Controls.Clear();
            this.views.Clear();
            this.CreateViews();
            if (this.views.Count == 0)
            {
                this.InitializeControls(this.Container);
                return;
            }

            string[] keys = (this.Page == null ? null : this.Page.Request.QueryString[ViewKey] ?? string.Empty).Split('/');
            int level = this.viewPath.Length == 0 ? 0 : this.viewPath.Split('/').Length;
            KeyValuePair<string, Type> chosen = this.views.Find(v => level < keys.Length && v.Key == keys[level]);
            if (chosen.Value == null)
                chosen = this.views[0];

            this.ViewModeType = chosen.Value;
            this.currentView = (Control)Activator.CreateInstance(chosen.Value);
            this.currentView.ID = "view";
            IViewModeControl view = this.currentView as IViewModeControl;
            if (view != null)
            {
                view.SetHost(this);
                view.ViewPath = JoinPath(this.viewPath, chosen.Key);
            }
            this.Controls.Add(this.currentView);
        }

        public string CreateHostViewCommand<TView>()
        {
            return this.CreateHostViewCommand<TView>(null);
        }

        /// <summary>
        /// The URL that opens the view within this control's host.
        /// </summary>
        public string CreateHostViewCommand<TView>(string param)
        {
            return this.CreateUrl(JoinPath(this.HostPath, KeyOf(typeof(TView))), param, null);
        }

        /// <summary>
        /// The URL that opens the given views, one a level, starting below the root type.
        /// </summary>
        public string CreateRootViewCommand(params Type[] types)
        {
            string path = string.Empty;
            for (int i = 1; i < types.Length; i++)
                path = JoinPath(path, KeyOf(types[i]));
            return this.CreateUrl(path, null, null);
        }

        public void NavigateHostCommand<TView>()
        {
            this.NavigateHostCommand<TView>(null, null);
        }

        /// <summary>
        /// Opens the view within this control's host; the message shows on that screen.
        /// </summary>
        public void NavigateHostCommand<TView>(string param, string message)
        {
            this.Page.Response.Redirect(this.CreateUrl(JoinPath(this.HostPath, KeyOf(typeof(TView))), param, message));
        }

        private string HostPath
        {
            get
            {
                IViewModeControl hostControl = this.Host as IViewModeControl;
                return hostControl == null ? string.Empty : hostControl.ViewPath;
            }
        }

        private string CreateUrl(string path, string param, string message)
        {
            HttpRequest request = this.Page.Request;
            string url = request.Path + "?" + ViewKey + "=" + HttpUtility.UrlEncode(path);
            if (!string.IsNullOrEmpty(request.QueryString[ProviderKey]))
                url += "&" + ProviderKey + "=" + HttpUtility.UrlEncode(request.QueryString[ProviderKey]);
            if (!string.IsNullOrEmpty(param))
                url += "&" + this.ParameterKey + "=" + HttpUtility.UrlEncode(param).Replace(HttpUtility.UrlEncode("{#ID#}"), "{#ID#}");
            if (!string.IsNullOrEmpty(message))
                url += "&" + MessageKey + "=" + HttpUtility.UrlEncode(message);
            return url;
        }

        private static string KeyOf(Type viewType)
        {
            lock (viewKeys)
            {
                string key;
                if (viewKeys.TryGetValue(viewType, out key))
                    return key;
            }
            int tick = viewType.Name.IndexOf('`');
            return tick < 0 ? viewType.Name : viewType.Name.Substring(0, tick);
        }

        private static string JoinPath(string path, string key)
        {
            return path.Length == 0 ? key : path + "/" + key;
        }
    }
}
