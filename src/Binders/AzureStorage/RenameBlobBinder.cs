/*
 * Holds the source and destination container and blob names and a snapshot-deletion option for a
 * blob rename action, copying them between bound properties and an AmlParam store. Each of the
 * four names has an R-prefixed getter that throws MissingRequiredParameterException when the name
 * is blank. Save writes each value only when it is not blank. Load substitutes "None" for the
 * snapshot option when its key is missing.
 */
using Automate.Plugins.AzureStorage;
using AutoMate.Plugins.Azure.Data;
using Microsoft.WindowsAzure;
using Microsoft.WindowsAzure.StorageClient;

namespace AutoMate.Plugins.Azure.Binders.AzureStorage
{
    public class RenameBlobBinder : CredentialsControlBinder
    {
        #region properties
        private const string PSourceContainer = "SOURCECONTAINER";
        private const string PSourceBlob = "SOURCEBLOB";
        private const string PDestinationContainer = "DESTCONTAINER";
        private const string PDestinationBlob = "DESTBLOB";
        private const string PDeleteSnapshot = "DELETESNAPSHOT";

        /// <summary>
        /// Snapshot option Load uses when the store has no DELETESNAPSHOT key.
        /// </summary>
        private const string Default_None = "None";

        private string _SourceContainer;
        private string _SourceBlob;
        private string _DestinationContainer;
        private string _DestinationBlob;

        /// <summary>
        /// Kept as a string; nothing in this class checks it against a set of allowed option names.
        /// </summary>
        private string _DeleteSnapshotOption;

        public string SourceContainer
        {
            get { return _SourceContainer; }
            set
            {
                _SourceContainer = value;
                RaisePropertyChanged("SourceContainer");
            }
        }

        public string SourceBlob
        {
            get { return _SourceBlob; }
            set
            {
                _SourceBlob = value;
                RaisePropertyChanged("SourceBlob");
            }
        }

        public string DestinationContainer
        {
            get { return _DestinationContainer; }
            set
            {
                _DestinationContainer = value;
                RaisePropertyChanged("DestinationContainer");
            }
        }

        public string DestinationBlob
        {
            get { return _DestinationBlob; }
            set
            {
                _DestinationBlob = value;
                RaisePropertyChanged("DestinationBlob");
            }
        }

        public string DeleteSnapshotOption
        {
            get { return _DeleteSnapshotOption; }
            set
            {
                _DeleteSnapshotOption = value;
                RaisePropertyChanged("DeleteSnapshotOption");
            }
        }

        #endregion
        #region required validation parameters
        /// <summary>
        /// Reading this throws with the SOURCECONTAINER key for a null, empty or whitespace value.
        /// The source blob, destination container and destination blob getters follow the same rule
        /// with their own keys, so each value is checked only when its getter is read.
        /// </summary>
        public string RSourceContainer
        {
            get
            {
                if (string.IsNullOrWhiteSpace(SourceContainer))
                    throw new MissingRequiredParameterException(PSourceContainer);

                return SourceContainer;
            }
        }

        public string RSourceBlob
        {
            get
            {
                if (string.IsNullOrWhiteSpace(SourceBlob))
                    throw new MissingRequiredParameterException(PSourceBlob);

                return SourceBlob;
            }
        }

        public string RDestinationContainer
        {
            get
            {
                if (string.IsNullOrWhiteSpace(DestinationContainer))
                    throw new MissingRequiredParameterException(PDestinationContainer);

                return DestinationContainer;
            }
        }

        public string RDestinationBlob
        {
            get
            {
                if (string.IsNullOrWhiteSpace(DestinationBlob))
                    throw new MissingRequiredParameterException(PDestinationBlob);

                return DestinationBlob;
            }
        }
        #endregion
        #region constructors
        public RenameBlobBinder()
        {
        }
        #endregion
        #region methods

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            // The four names are read without a presence check, so a missing key yields whatever
            // GetString returns for it.
            SourceContainer = p.GetString(PSourceContainer);
            SourceBlob = p.GetString(PSourceBlob);
            DestinationContainer = p.GetString(PDestinationContainer);
            DestinationBlob = p.GetString(PDestinationBlob);

            // Only the snapshot option gets a default. With no DELETESNAPSHOT key it becomes
            // "None" instead of GetString's result.
            if (p.Has(PDeleteSnapshot))
            {
                DeleteSnapshotOption = p.GetString(PDeleteSnapshot);
            }
            else
            {
                DeleteSnapshotOption = Default_None;
            }
        }

        /// <summary>
        /// Every value is written only when non-blank, and no name is checked here. Blank names
        /// surface only through the R-prefixed getters.
        /// </summary>
        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            if (!string.IsNullOrWhiteSpace(SourceContainer))
                p.Set(PSourceContainer, SourceContainer);

            if (!string.IsNullOrWhiteSpace(SourceBlob))
                p.Set(PSourceBlob, SourceBlob);

            if (!string.IsNullOrWhiteSpace(DestinationContainer))
                p.Set(PDestinationContainer, DestinationContainer);

            if (!string.IsNullOrWhiteSpace(DestinationBlob))
                p.Set(PDestinationBlob, DestinationBlob);

            // A blank option is skipped. If the key is then absent on the next Load, the option
            // comes back as "None".
            if (!string.IsNullOrWhiteSpace(DeleteSnapshotOption))
                p.Set(PDeleteSnapshot, DeleteSnapshotOption);           
        }

        #endregion
    }
}
