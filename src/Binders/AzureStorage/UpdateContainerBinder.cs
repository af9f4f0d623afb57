/*
 * Adds a container name, an optional public access level, metadata entries, shared access policies
 * and two clear flags to the shared credential settings. Public access has no key of its own: Load
 * sets bPublicAccess from whether ACCESSLEVEL exists, and Save writes ACCESSLEVEL only while
 * bPublicAccess is on. Metadata and policies are stored as objects on the parameter. Load clears
 * both collections before refilling them, and Save removes all stored objects before re-adding
 * those that pass its checks.
 */
using System.Text;
using System.Collections.ObjectModel;

using AutoMate.Plugins.Azure.Actions;
using AutoMate.Plugins.Azure.Data;

namespace AutoMate.Plugins.Azure.Binders.AzureStorage
{
    public class UpdateContainerBinder : CredentialsControlBinder
    {
        // parameter names
        protected const string PContainerName         = "CONTAINER";
        protected const string PClearMetaData         = "CLEARMETADATA";
        protected const string PAccessLevel           = "ACCESSLEVEL";
        protected const string PClearSAP              = "CLEARSAP";
        protected const string Default_None           = "None";

        // global variables
        protected string _ContainerName;
        /// <summary>
        /// Derived on Load from the presence of ACCESSLEVEL rather than read from a key.
        /// </summary>
        protected bool _bPublicAccess;
        /// <summary>
        /// Loaded as Private when ACCESSLEVEL is absent; only stored while bPublicAccess is on.
        /// </summary>
        protected ContainerPublicAccessType _PublicAccessMode;
        protected bool _bClearMetadata;
        protected bool _bClearSharedAccess;

        protected ObservableCollection<Automate.Plugins.AzureStorage.Data.MetaData> _Metadata;
        protected ObservableCollection<SharedAccessPolicy> _SharedAccessPolicy;

        public UpdateContainerBinder()
            : base()
        {
        }

        public string ContainerName
        {
            get { return _ContainerName; }
            set
            {
                _ContainerName = value;
                RaisePropertyChanged("ContainerName");
            }
        }

        public bool bPublicAccess
        {
            get { return _bPublicAccess; }
            set
            {
                _bPublicAccess = value;
                RaisePropertyChanged("bPublicAccess");
            }
        }

        public ContainerPublicAccessType PublicAccessMode
        {
            get { return _PublicAccessMode; }
            set
            {
                _PublicAccessMode = value;
                RaisePropertyChanged("PublicAccessMode");
            }
        }

        public bool bClearMetadata
        {
            get { return _bClearMetadata; }
            set
            {
                _bClearMetadata = value;
                RaisePropertyChanged("bClearMetadata");
            }
        }

        public bool bClearSharedAccess
        {
            get { return _bClearSharedAccess; }
            set
            {
                _bClearSharedAccess = value;
                RaisePropertyChanged("bClearSharedAccess");
            }
        }

        public ObservableCollection<Automate.Plugins.AzureStorage.Data.MetaData> Metadata
        {
            get
            {
                if (_Metadata == null) _Metadata = new ObservableCollection<Automate.Plugins.AzureStorage.Data.MetaData>();
                return _Metadata;
            }
            set
            {
                if (value != _Metadata) _Metadata = value;
            }
        }

        public ObservableCollection<SharedAccessPolicy> SharedAccessPolicy
        {
            get
            {
                // Like Metadata, created on first read so callers never see null; the setter
                // ignores the same instance and raises no change notification.
                if (_SharedAccessPolicy == null) _SharedAccessPolicy = new ObservableCollection<SharedAccessPolicy>();
                return _SharedAccessPolicy;
            }
            set
            {
                if (value != _SharedAccessPolicy) _SharedAccessPolicy = value;
            }
        }

        public string RContainerName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ContainerName)) throw new MissingRequiredParameterException(PContainerName);
                return ContainerName;
            }
        }

        //------------------------------------------------------------
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            ContainerName = p.GetString(PContainerName);
            // For example, a stored ACCESSLEVEL of any value gives bPublicAccess true; with no
            // such key it is false and PublicAccessMode loads as Private.
            if (p.Has(PAccessLevel)) bPublicAccess = true;
            else bPublicAccess = false;
            PublicAccessMode = p.GetEnum<ContainerPublicAccessType>(PAccessLevel, ContainerPublicAccessType.Private, false);

            // Both collections are cleared before refilling so a repeated Load does not duplicate
            // entries.
            Metadata.Clear();
            foreach (Automate.Plugins.AzureStorage.Data.MetaData metadata in p.GetObjects<Automate.Plugins.AzureStorage.Data.MetaData>())
            {
                Metadata.Add(metadata);
            }

            SharedAccessPolicy.Clear();
            foreach (SharedAccessPolicy policy in p.GetObjects<SharedAccessPolicy>())
            {
                SharedAccessPolicy.Add(policy);
            }

            bClearMetadata = p.GetBoolean(PClearMetaData);
            bClearSharedAccess = p.GetBoolean(PClearSAP);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            // Remove all stales
            p.RemoveObjects();

            // The container name is written even when blank; RContainerName is where a blank name
            // is rejected.
            p.Set(PContainerName, ContainerName);
            // With public access off, any earlier stored level is removed, as Load reads its
            // presence as public access on.
            if (bPublicAccess) p.Set(PAccessLevel, PublicAccessMode, true);
            else p.Set(PAccessLevel, string.Empty, string.Empty);

            // Only metadata with a non-empty Name is re-added; since all objects were removed
            // above, unnamed entries disappear from the stored step.
            if (Metadata.Count > 0)
            {
                foreach (Automate.Plugins.AzureStorage.Data.MetaData metadata in Metadata)
                {
                    if (!string.IsNullOrEmpty(metadata.Name))
                    {
                        p.AddObject<Automate.Plugins.AzureStorage.Data.MetaData>(metadata);
                    }
                }
            }

            if (SharedAccessPolicy.Count > 0)
            {
                foreach (SharedAccessPolicy policy in SharedAccessPolicy)
                {
                    // A policy is kept only when Name, StartTime and ExpiryTime are all non-empty.
                    // For example, one with a name and start but no expiry is dropped and is gone
                    // after the next Load.
                    if (!string.IsNullOrEmpty(policy.Name) && !string.IsNullOrEmpty(policy.StartTime) && !string.IsNullOrEmpty(policy.ExpiryTime))
                    {
                        p.AddObject<SharedAccessPolicy>(policy);
                    }
                }
            }

            // Both clear flags are written on every save, whatever their value.
            p.Set(PClearMetaData, bClearMetadata);
            p.Set(PClearSAP, bClearSharedAccess);
        }
    }
}
