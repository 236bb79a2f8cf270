/*
 * Binds the "telerik/polls" config section, which ConfigHelper loads once, to typed properties.
 * PollManager reads its providers list from here, and also its default provider name when no
 * personalized default is stored; the module reads the setting panel order and template. The six
 * template paths are read-only here, while PollsProvider.LoadTemplates takes its paths from each
 * provider's own attributes.
 */
using System.Configuration;
using Telerik.Polls;

namespace Telerik.Polls
{
    public class PollsSectionHandler : ConfigurationSection
    {
        /// <summary>
        /// This is the fallback name for PollManager.DefaultProvider and the key
        /// PollModule.SecurityRoot looks up, so it has to match a provider added under providers.
        /// </summary>
        [ConfigurationProperty("defaultProvider")]
        [StringValidator]
        public string DefaultProvider
        {
            get
            {
                return (string)this["defaultProvider"];
            }
            set
            {
                this["defaultProvider"] = value;
            }

        }

        [ConfigurationProperty("editTemplate")]
        [StringValidator]
        public string EditTemplate
        {
            get
            {
                return (string)this["editTemplate"];
            }
        }

        [ConfigurationProperty("insertTemplate")]
        [StringValidator]
        public string InsertTemplate
        {
            get
            {
                return (string)this["insertTemplate"];
            }
        }

        [ConfigurationProperty("listTemplate")]
        [StringValidator]
        public string ListTemplate
        {
            get
            {
                return (string)this["listTemplate"];
            }
        }

        [ConfigurationProperty("viewTemplate")]
        [StringValidator]
        public string ViewTemplate
        {
            get
            {
                return (string)this["viewTemplate"];
            }
        }

        [ConfigurationProperty("commandTemplate")]
        [StringValidator]
        public string CommandTemplate
        {
            get
            {
                return (string)this["commandTemplate"];
            }
        }

        [ConfigurationProperty("permissionsTemplate")]
        [StringValidator]
        public string PermissionsTemplate
        {
            get
            {
                return (string)this["permissionsTemplate"];
            }
        }
        

        /// <summary>
        /// When the attribute is missing, CreateSettingPanel passes this default path to the
        /// personalization panel.
        /// </summary>
        [ConfigurationProperty("personalizationSettingTemplate", DefaultValue = "~/Sitefinity/Admin/ControlTemplates/Personalization/PollSettings.ascx", IsRequired = false)]
        public string SettingTemplate
        {
            get
            {
                return (string)this["personalizationSettingTemplate"];
            }
            set
            {
                this["personalizationSettingTemplate"] = value;
            }
        }

        /// <summary>
        /// The default is an int literal, so the cast in the getter holds when the attribute is
        /// absent; CreateSettingPanel copies the value to the setting's order.
        /// </summary>
        [ConfigurationProperty("settingOrder", DefaultValue = 8, IsRequired = false)]
        public int SettingOrder
        {
            get
            {
                return (int)this["settingOrder"];
            }
            set
            {
                this["settingOrder"] = value;
            }
        }

        /// <summary>
        /// Each provider entry under this element becomes a ProviderSettings item; PollManager
        /// returns this collection as its ProvidersSettings.
        /// </summary>
        [ConfigurationProperty("providers")]
        public System.Configuration.ProviderSettingsCollection Providers
        {
            get
            {
                return (System.Configuration.ProviderSettingsCollection)this["providers"];
            }
        }
    }

}
