/*
 * Holds the settings of a put-message action: the queue, whether the body comes from inline text
 * or a file, the body text or file path, and a time-to-live string. Load picks the source from
 * whether a FILE key exists. Save writes only the key for the source held in MessageUploadType.
 */
using Automate.Plugins.AzureStorage;
using AutoMate.Plugins.Azure.Actions;
using AutoMate.Plugins.Azure.Data;

namespace AutoMate.Plugins.Azure.Binders.AzureStorage
{
    public class PutMessageBinder : CredentialsControlBinder
    {
        #region properties
        private const string PQueueName = "QUEUE";
        private const string PText = "TEXT";
        private const string PFile = "FILE";
        private const string PTimeToLive = "TIMETOLIVE";

        private string _QueueName;
        /// <summary>
        /// Load sets this from which key is present, and Save reads it to choose between writing
        /// FILE and TEXT.
        /// </summary>
        private MessageUploadType _MessageUploadType;
        private string _Content;
        private string _File;
        private string _TimeToLive;

        public string QueueName
        {
            get { return _QueueName; }
            set
            {
                _QueueName = value;
                RaisePropertyChanged("QueueName");
            }
        }

        public MessageUploadType MessageUploadType
        {
            get { return _MessageUploadType; }
            set 
            { 
                _MessageUploadType = value;
                RaisePropertyChanged("MessageUploadType");
            }
        }

        public string Content
        {
            get { return _Content; }
            set
            {
                _Content = value;
                RaisePropertyChanged("Content");
            }
        }

        public string File
        {
            get { return _File; }
            set
            {
                _File = value;
                RaisePropertyChanged("File");
            }
        }

        public string TimeToLive
        {
            get { return _TimeToLive; }
            set
            {
                _TimeToLive = value;
                RaisePropertyChanged("TimeToLive");
            }
        }
        #endregion
        #region required validation parameters
        public string RQueueName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(QueueName))
                    throw new MissingRequiredParameterException(PQueueName);

                return QueueName;
            }
        }
        #endregion
        #region constructors
        public PutMessageBinder()
        {
        }
        #endregion
        #region methods

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            QueueName = p.GetString(PQueueName);
            // The presence of a FILE key selects file mode, whatever is also stored under TEXT.
            if (p.Has(PFile))
            {
                MessageUploadType = MessageUploadType.File;
                File = p.GetString(PFile);
            }
            else
            {
                // In text mode File is not touched and keeps any value this binder held before.
                // Content is likewise left alone in file mode.
                MessageUploadType = MessageUploadType.Text;
                Content = p.GetString(PText);
            }
            
            TimeToLive = p.GetString(PTimeToLive);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            p.Set(PQueueName, QueueName, false);

            // Any value other than File is saved as text.
            if (MessageUploadType == MessageUploadType.File)
            {
                p.Set(PFile, File);
            }
            else
            {
                p.Set(PText, Content);
            }

            // Time to live stays a string and is neither parsed nor checked by this class. It is
            // written only when non-blank.
            if (!string.IsNullOrWhiteSpace(TimeToLive))
                p.Set(PTimeToLive, TimeToLive);
        }
        #endregion
    }
}
