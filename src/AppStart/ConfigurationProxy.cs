using System.Configuration;

namespace WelteTra.AppStart
{
    public class ConfigurationProxy
    {        
        private Configuration m_realConfig=null;
        /// <summary>
        /// The getter returns null when there is no configuration or the key is absent. The setter
        /// writes the given key, adding it when absent, saves only modified settings and refreshes
        /// appSettings so later reads see the change.
        /// </summary>
        public string this[string key]
        {
            set
            {
                if (m_realConfig.AppSettings.Settings[key] == null)
                    m_realConfig.AppSettings.Settings.Add(key, value);
                else
                    m_realConfig.AppSettings.Settings[key].Value = value;
                m_realConfig.Save(ConfigurationSaveMode.Modified);
                ConfigurationManager.RefreshSection("appSettings");
            }
            get
            {
                if (m_realConfig == null)
                {
                    return null;
                }
                var settings = m_realConfig.AppSettings.Settings;
                var ele = settings[key];
                if (ele == null)
                {
                    return null;
                }
                return ele.Value;                
            }
        }
        public ConfigurationProxy(Configuration config)
        {
            m_realConfig = config;
        }
    }
}
