/*
 * Registers the Azure plugin and overrides Group to return the localized group name from the
 * resource class R.
 */
using AutoMate.Plugins;
using AutoMate.Resources.Plugins.Azure;

namespace AutoMate.Plugins.Azure
{
    public class AzurePlugin : PluginInfo
    {
        public override string Group
        {
            get { return R.PluginGroup; }
        }
    }
}
