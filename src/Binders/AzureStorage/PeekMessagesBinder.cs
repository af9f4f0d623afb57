/*
 * Holds the queue name and result dataset name for a message-peek action and copies both between
 * bound properties and an AmlParam store.
 */
using Automate.Plugins.AzureStorage;
using AutoMate.Plugins.Azure.Actions;
using AutoMate.Plugins.Azure.Data;

namespace AutoMate.Plugins.Azure.Binders.AzureStorage
{
    public class PeekMessagesBinder : CredentialsControlBinder
    {
        #region properties
        private const string PQueueName = "QUEUE";
        public const string PDataset = "RESULTDATASET";

        private string _QueueName;
        private string _Dataset;

        public string QueueName
        {
            get { return _QueueName; }
            set
            {
                _QueueName = value;
                RaisePropertyChanged("QueueName");
            }
        }

        public string Dataset
        {
            get { return _Dataset; }
            set
            {
                _Dataset = value;
                RaisePropertyChanged("Dataset");
            }
        }
        #endregion
        #region required validation parameters
        /// <summary>
        /// Throws MissingRequiredParameterException with the QUEUE key for a null, empty or
        /// whitespace name, and RDataset does the same with RESULTDATASET.
        /// </summary>
        public string RQueueName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(QueueName))
                    throw new MissingRequiredParameterException(PQueueName);

                return QueueName;
            }
        }

        public string RDataset
        {
            get
            {
                if (string.IsNullOrWhiteSpace(Dataset))
                    throw new MissingRequiredParameterException(PDataset);

                return Dataset;
            }
        }
        #endregion
        #region constructors
        public PeekMessagesBinder()
        {
        }
        #endregion
        #region methods

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            QueueName = p.GetString(PQueueName);
            Dataset = p.GetString(PDataset);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            // Both values are written without a blank check, unlike the dataset in the listing
            // binders. A blank dataset name therefore reaches Set as it is.
            p.Set(PQueueName, QueueName, false);
            p.Set(PDataset, Dataset, false);
        }
        #endregion
    }
}
