/*
 * Carries the changes requested for updating a container: clearing and replacing metadata,
 * changing public access (a flag plus the new level), and clearing or replacing access policies.
 * Each value is a plain property with no checks; the collections start null and the flags start
 * false.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using Automate.Plugins.AzureStorage.Constructs;
using AutoMate.Plugins.Azure.Actions;

namespace AutoMate.Plugins.Azure.Constructs
{
    public class UpdateContainerConstruct
    {
        bool _ClearMetadata;

        public bool ClearMetadata
        {
            get { return _ClearMetadata; }
            set { _ClearMetadata = value; }
        }

        NameValueCollection _MetaData;

        public NameValueCollection MetaData
        {
            get { return _MetaData; }
            set { _MetaData = value; }
        }

        bool _UpdatePublicAccess;

        public bool UpdatePublicAccess
        {
            get { return _UpdatePublicAccess; }
            set { _UpdatePublicAccess = value; }
        }

        /// <summary>
        /// This holds only the requested level; the separate UpdatePublicAccess flag tells whether
        /// to apply it.
        /// </summary>
        ContainerPublicAccessType _PublicAccess;

        public ContainerPublicAccessType PublicAccess
        {
            get { return _PublicAccess; }
            set { _PublicAccess = value; }
        }

        bool _ClearPolicies;

        public bool ClearPolicies
        {
            get { return _ClearPolicies; }
            set { _ClearPolicies = value; }
        }

        /// <summary>
        /// The list of policies stays null until it is assigned, and nothing here rejects duplicate
        /// policy names.
        /// </summary>
        List<SharedAccessPolicyConstruct> _Policies;

        public List<SharedAccessPolicyConstruct> Policies
        {
            get { return _Policies; }
            set { _Policies = value; }
        }
    }
}
