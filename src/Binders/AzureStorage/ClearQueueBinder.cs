/*
 * Adds one queue name, stored under QUEUE, to the shared credential settings: Load and Save call
 * the base first and then read or write that key. RQueueName is the checked read, throwing
 * MissingRequiredParameterException naming QUEUE when the name is null, empty or whitespace, while
 * QueueName returns it as is.
 */
using System.Text;

namespace AutoMate.Plugins.Azure.Binders.AzureStorage
{
    public class ClearQueueBinder : CredentialsControlBinder
    {
        // parameter names
        protected const string PQueueName = "QUEUE";

        protected string _QueueName;

        public ClearQueueBinder() : base()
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

        public string RQueueName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(QueueName)) throw new MissingRequiredParameterException(PQueueName);
                return QueueName;
            }
        }

        //----------------------------------------------------

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            QueueName = p.GetString(PQueueName);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            p.Set(PQueueName, this.QueueName);
        }
    }
}
