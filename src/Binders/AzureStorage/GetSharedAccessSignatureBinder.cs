/*
 * Holds the settings of a shared access signature action for a blob and moves them between
 * UI-bound properties and an AmlParam store. Load and Save mirror each other. Load picks the
 * policy mode from whether a STARTTIME key exists. Save writes back only the keys of the mode held
 * in PolicyType. Setters raise change notifications for bound views, and the R-prefixed getters
 * check required values when they are read rather than when they are set.
 */
using System.ComponentModel;
using Automate.Plugins.AzureStorage;
using AutoMate.Plugins.Azure.Actions;
using AutoMate.Plugins.Azure.Data;
using Microsoft.WindowsAzure;
using Microsoft.WindowsAzure.StorageClient;

namespace AutoMate.Plugins.Azure.Binders.AzureStorage
{
    public class GetSharedAccessSignatureBinder : CredentialsControlBinder
    {
        #region properties
        /// <summary>
        /// Key names in the AmlParam store. Load and Save must use the same constant for each
        /// setting, or a saved value will not be found again.
        /// </summary>
        private const string PContainerName = "CONTAINER";
        private const string PBlobName = "BLOB";
        private const string PPolicy = "POLICY";
        private const string PRead = "READ";
        private const string PWrite = "WRITE";
        private const string PDelete = "DELETE";
        private const string PList = "LIST";
        private const string PStartTime = "STARTTIME";
        private const string PExpiryTime = "EXPIRYTIME";
        private const string PResultVariable = "RESULTVARIABLE";

        private string _ContainerName;
        private string _BlobName;

        /// <summary>
        /// Load sets this from which keys are present, and Save reads it to decide which group of
        /// keys to write. Save treats any value other than Container as the custom group.
        /// </summary>
        private PolicyType _PolicyType;
        private string _Policy;

        private bool _bRead;
        private bool _bWrite;
        private bool _bDelete;
        private bool _bList;

        /// <summary>
        /// Start and expiry times are kept as the raw strings from the store; nothing in this class
        /// parses or checks them.
        /// </summary>
        private string _StartTime;
        private string _ExpiryTime;

        private string _ResultVariable;

        public string ContainerName
        {
            get { return _ContainerName; }
            set
            {
                _ContainerName = value;
                RaisePropertyChanged("ContainerName");
            }
        }

        public string BlobName
        {
            get { return _BlobName; }
            set
            {
                _BlobName = value;
                RaisePropertyChanged("BlobName");
            }
        }

        public PolicyType PolicyType
        {
            get { return _PolicyType; }
            set
            {
                _PolicyType = value;
                RaisePropertyChanged("PolicyType");
            }
        }

        public string Policy
        {
            get { return _Policy; }
            set
            {
                _Policy = value;
                RaisePropertyChanged("Policy");
            }
        }

        public bool bRead
        {
            get { return _bRead; }
            set
            {
                _bRead = value;
                RaisePropertyChanged("bRead");
            }
        }

        public bool bWrite
        {
            get { return _bWrite; }
            set
            {
                _bWrite = value;
                RaisePropertyChanged("bWrite");
            }
        }

        public bool bDelete
        {
            get { return _bDelete; }
            set
            {
                _bDelete = value;
                RaisePropertyChanged("bDelete");
            }
        }

        public bool bList
        {
            get { return _bList; }
            set
            {
                _bList = value;
                RaisePropertyChanged("bList");
            }
        }

        /// <summary>
        /// Unlike the name, policy and permission setters, this one raises no change notification.
        /// The same holds for ExpiryTime and ResultVariable.
        /// </summary>
        public string StartTime
        {
            get { return _StartTime; }
            set
            {
                _StartTime = value;
            }
        }

        public string ExpiryTime
        {
            get { return _ExpiryTime; }
            set
            {
                _ExpiryTime = value;
            }
        }

        public string ResultVariable
        {
            get { return _ResultVariable; }
            set
            {
                _ResultVariable = value;
            }
        }

        #endregion
        #region required validation parameters

        /// <summary>
        /// Reading this throws MissingRequiredParameterException with the CONTAINER key when the
        /// name is null, empty or only whitespace, e.g. "  ". Otherwise it returns the name
        /// unchanged. RBlobName and RResultVariable follow the same pattern with their own keys.
        /// </summary>
        public string RContainerName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ContainerName))
                    throw new MissingRequiredParameterException(PContainerName);

                return ContainerName;
            }
        }

        public string RBlobName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(BlobName))
                    throw new MissingRequiredParameterException(PBlobName);

                return BlobName;
            }
        }

        public string RResultVariable
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ResultVariable))
                    throw new MissingRequiredParameterException(PResultVariable);

                return ResultVariable;
            }
        }

        #endregion
        #region constructors
        public GetSharedAccessSignatureBinder()
        {
        }
        #endregion
        #region methods

        /// <summary>
        /// base.Load runs first, so the inherited settings are in place before this action's own
        /// keys are read.
        /// </summary>
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            ContainerName = p.GetString(PContainerName);
            BlobName = p.GetString(PBlobName);
            // Read permission is loaded in both modes. Save passes true as the last argument for
            // bRead and false for the other three permissions, matching the second arguments used
            // in Load.
            bRead = p.GetBoolean(PRead, true);

            // The presence of a STARTTIME key, not its value, selects the custom policy. That
            // branch then reads the other three permissions and both times, and never looks at
            // POLICY.
            if(p.Has(PStartTime))
            {
                PolicyType = PolicyType.Custom;
                bWrite = p.GetBoolean(PWrite, false);
                bDelete = p.GetBoolean(PDelete, false);
                bList = p.GetBoolean(PList, false);
                StartTime = p.GetString(PStartTime);
                ExpiryTime = p.GetString(PExpiryTime);
            }
            else
            {
                // In container mode only the stored policy name is read. Write, Delete, List and
                // both times keep whatever values this binder already held.
                PolicyType = PolicyType.Container;
                Policy = p.GetString(PPolicy);
            }

            ResultVariable = p.GetString(PResultVariable);


        }

        /// <summary>
        /// Container and blob names are written even when blank; such values are caught only when
        /// RContainerName and RBlobName are read.
        /// </summary>
        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            p.Set(PContainerName, ContainerName, false);
            p.Set(PBlobName, BlobName, false);

            if(PolicyType == PolicyType.Container)
            {
                // A blank policy name is skipped instead of written.
                if (!string.IsNullOrWhiteSpace(Policy))
                    p.Set(PPolicy, Policy);
            }
            else
            {
                p.Set(PRead, bRead, true);
                p.Set(PWrite, bWrite, false);
                p.Set(PDelete, bDelete, false);
                p.Set(PList, bList, false);
                p.Set(PStartTime, StartTime);
                p.Set(PExpiryTime, ExpiryTime);
            }

            // ResultVariable is written only when non-blank; a blank one is reported only through
            // RResultVariable.
            if (!string.IsNullOrWhiteSpace(ResultVariable))
                p.Set(PResultVariable, ResultVariable);
        }

        #endregion
    }
}
