/*
 * Holds two API base URL strings; the second one is named UrlBaseDev.
 */
namespace PELRAFEN.AppConfiguration
{
    public class ApiConfigurationSetting
    {
        public string UrlBase { get; set; }
        public string UrlBaseDev { get; set; }
    }
}
