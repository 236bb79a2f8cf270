// Stand-in for the host CMS's provider plumbing and personalization store. Settings are kept in one
// XML file under the site's App_Data (in memory outside a web application).
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Configuration.Provider;
using System.IO;
using System.Web.Hosting;
using System.Web.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml.Linq;

namespace Telerik.Personalization
{
    /// <summary>
    /// Base of the module managers: builds the configured providers once per application domain.
    /// </summary>
    public abstract class ManagerBase<TProvider> where TProvider : ProviderBase
    {
        private static Dictionary<string, TProvider> providers;
        private readonly string providerName;

        protected ManagerBase() { }

        protected ManagerBase(string providerName)
        {
            this.providerName = providerName;
        }

        public abstract string ModuleName { get; }

        protected abstract ProviderSettingsCollection ProvidersSettings { get; }

        public abstract string DefaultProvider { get; }

        /// <summary>
        /// The provider named in the constructor, or the default one when none is named.
        /// </summary>
        public TProvider Provider
        {
            get
            {
                string name = string.IsNullOrEmpty(this.providerName) ? this.DefaultProvider : this.providerName;
                TProvider provider;
                if (name == null || !this.GetProviders().TryGetValue(name, out provider))
                    throw new ProviderException(string.Format("The provider '{0}' is not configured for the module {1}.", name, this.ModuleName));
                return provider;
            }
        }

        public IDictionary<string, TProvider> GetProviders()
        {
            if (providers == null)
            {
                var collection = new ProviderCollection();
                ProvidersHelper.InstantiateProviders(this.ProvidersSettings, collection, typeof(TProvider));
                var byName = new Dictionary<string, TProvider>();
                foreach (ProviderBase provider in collection)
                    byName.Add(provider.Name, (TProvider)provider);
                providers = byName;
            }
            return providers;
        }
    }

    /// <summary>
    /// The host's store of module and global settings.
    /// </summary>
    public class PersonalizationManager
    {
        private static readonly PersonalizationManager defaultInstance = new PersonalizationManager();
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();
        private bool loaded;

        public static PersonalizationManager DefaultInstance
        {
            get { return defaultInstance; }
        }

        private static string StorePath
        {
            get { return HostingEnvironment.IsHosted ? HostingEnvironment.MapPath("~/App_Data/settings.xml") : null; }
        }

        public T GetModuleValue<T>(string key, string moduleName)
        {
            return this.Get(moduleName + "/" + key, default(T));
        }

        public void SaveModuleValue<T>(string key, string moduleName, T value)
        {
            lock (this.values)
            {
                this.Load();
                this.values[moduleName + "/" + key] = Convert.ToString(value);
                if (StorePath != null)
                {
                    var root = new XElement("settings");
                    foreach (var pair in this.values)
                        root.Add(new XElement("setting", new XAttribute("key", pair.Key), new XAttribute("value", pair.Value)));
                    root.Save(StorePath);
                }
            }
        }

        public T GetGlobalValue<T>(string key, T defaultValue)
        {
            return this.Get("/" + key, defaultValue);
        }

        private T Get<T>(string key, T defaultValue)
        {
            lock (this.values)
            {
                this.Load();
                string value;
                if (!this.values.TryGetValue(key, out value))
                    return defaultValue;
                return (T)Convert.ChangeType(value, typeof(T));
            }
        }

        private void Load()
        {
            if (this.loaded)
                return;
            this.loaded = true;
            if (StorePath != null && File.Exists(StorePath))
                foreach (var setting in XElement.Load(StorePath).Elements("setting"))
                    this.values[(string)setting.Attribute("key")] = (string)setting.Attribute("value");
        }
    }

    public interface IPersonalizedModule
    {
        IPersonalizationSetting CreateSettingPanel();
    }

    public interface IPersonalizationSetting
    {
        string SettingText { get; }

        int SettingOrder { get; }

        bool CanBecomeVisible { get; }
    }

    /// <summary>
    /// Base of a module's setting panel in the host's settings screen.
    /// </summary>
    public abstract class PersonalizationSettingPanel : CompositeControl, IPersonalizationSetting
    {
        private Label message;

        public string TemplatePath { get; set; }

        public string SettingText { get; set; }

        public int SettingOrder { get; set; }

        public virtual bool CanBecomeVisible
        {
            get { return true; }
        }

        protected PersonalizationManager SettingManager
        {
            get { return PersonalizationManager.DefaultInstance; }
        }

        /// <summary>
        /// Shows the message of a save; an error shows in the error style.
        /// </summary>
        protected void RaiseSaveClicked(bool isError, string text)
        {
            this.message = new Label { Text = text, CssClass = isError ? "error" : "message" };
            this.Controls.Add(this.message);
        }
    }
}
