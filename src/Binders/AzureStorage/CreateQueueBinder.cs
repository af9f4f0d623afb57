/*
 * Binds a single queue name that Load reads and Save writes under key QUEUE after the base class,
 * while RQueueName throws when the name is blank.
 */
using AutoMate.Plugins;


namespace AutoMate.Plugins.Azure.Binders.AzureStorage
{
	public class CreateQueueBinder : CredentialsControlBinder
	{
		public const string PQueueName = "QUEUE";
		
		string _QueueName = null;
		public string QueueName
		{
			get
			{
				return _QueueName;
			}

			set
			{
				_QueueName = value;
				this.RaisePropertyChanged("QueueName");
			}
		}

		public string RQueueName
		{
			get
			{
				// A name made only of spaces counts as missing.
				if (string.IsNullOrWhiteSpace(QueueName)) throw new MissingRequiredParameterException(PQueueName);
				return QueueName;
			}
		}

		public CreateQueueBinder() 
		{ 
			// default constructor
		}

		public override void Load(AmlParam p, IContext context)
		{
			base.Load(p, context);
			QueueName = p.GetString(PQueueName);
		}

		public override void Save(AmlParam p, IContext context)
		{
			base.Save(p, context);
			p.Set(PQueueName, QueueName, false);
		}
	}
}
