/*
 * Adds the serializable-class marker to SharedAccessPolicyConstruct and inherits all its members
 * and its empty-string defaults unchanged.
 */
using AutoMate.Plugins;
using Automate.Plugins.AzureStorage.Constructs;

namespace AutoMate.Plugins.Azure.Data
{
    [SerializableClass]
    public class SharedAccessPolicy : SharedAccessPolicyConstruct
    {
    }
}
