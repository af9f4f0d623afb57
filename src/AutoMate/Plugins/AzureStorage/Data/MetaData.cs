/*
 * A serializable name-value pair used as one metadata entry, with both parts starting as null.
 */
using AutoMate.Plugins;

namespace Automate.Plugins.AzureStorage.Data
{
    [SerializableClass]
    public class MetaData
    {
        [SerializableProperty]
        public string Name { get; set; } = null;

        [SerializableProperty]
        public string Value { get; set; } = null;
    }
}
