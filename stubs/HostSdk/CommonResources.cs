// Stand-in for the host's common resources: the labels of the protocol and proxy choices.
namespace AutoMate.Resources.Plugins.Common
{
    public static class R
    {
        public static string EnumLabelHttps { get { return "HTTPS"; } }
        public static string EnumLabelHttp { get { return "HTTP"; } }
        public static string EnumLabelProxyDefault { get { return "Default"; } }
        public static string EnumLabelProxyNone { get { return "None"; } }
        public static string EnumLabelProxyHttp { get { return "HTTP proxy"; } }
    }
}
