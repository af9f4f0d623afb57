/*
 * Adds a queue name, a list of metadata entries and a clear-metadata flag to the shared credential
 * settings. Load refills Metadata from the objects stored on the parameter and reads QUEUE and
 * CLEARMETADATA. Save removes every stored object before re-adding the entries that have a name,
 * so entries deleted from the collection also vanish from the stored step. RQueueName throws
 * MissingRequiredParameterException when the name is blank.
 */
using System.Text;
using System.Collections.ObjectModel;

namespace AutoMate.Plugins.Azure.Binders.AzureStorage
{
    public class SetQueueMetaDataBinder : CredentialsControlBinder
    {
        // parameter names
        protected const string PQueueName = "QUEUE";
        protected const string PClearMetaData = "CLEARMETADATA";
        protected const string Default_None = "None";

        // global variables
        protected string _QueueName;
        protected bool _bClearMetadata;

        protected ObservableCollection<Automate.Plugins.AzureStorage.Data.MetaData> _Metadata;

        public SetQueueMetaDataBinder()
            : base()
        {
        }

        public string QueueName
        {
            get { return _QueueName; }
            set
            {
                _QueueName = value;
                RaisePropertyChanged("QueueName");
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

        public ObservableCollection<Automate.Plugins.AzureStorage.Data.MetaData> Metadata
        {
            get
            {
                // Created on first read, so Load and Save can call Clear, Add and Count without a
                // null check; the setter ignores the same instance and raises no change
                // notification.
                if (_Metadata == null) _Metadata = new ObservableCollection<Automate.Plugins.AzureStorage.Data.MetaData>();
                return _Metadata;
            }
            set
            {
                if (value != _Metadata) _Metadata = value;
            }
        }

        public string RQueueName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(QueueName)) throw new MissingRequiredParameterException(PQueueName);
                return QueueName;
            }
        }

        //------------------------------------------------------------
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            QueueName = p.GetString(PQueueName);

            // Cleared first so that loading into a binder that already holds entries does not
            // duplicate them.
            Metadata.Clear();
            foreach (Automate.Plugins.AzureStorage.Data.MetaData metadata in p.GetObjects<Automate.Plugins.AzureStorage.Data.MetaData>())
            {
                Metadata.Add(metadata);
            }

            bClearMetadata = p.GetBoolean(PClearMetaData);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            // Remove all stales
            p.RemoveObjects();

            p.Set(PQueueName, QueueName);

            if (Metadata.Count > 0)
            {
                foreach (Automate.Plugins.AzureStorage.Data.MetaData metadata in Metadata)
                {
                    // Entries with a null or empty Name are dropped, so a row left blank in the
                    // list is not stored.
                    if (!string.IsNullOrEmpty(metadata.Name))
                    {
                        p.AddObject<Automate.Plugins.AzureStorage.Data.MetaData>(metadata);
                    }
                }
            }

            p.Set(PClearMetaData, bClearMetadata);
        }
    }
}
