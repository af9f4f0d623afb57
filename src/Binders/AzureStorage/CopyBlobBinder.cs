/*
 * Holds the four names needed to copy a blob, a source container and blob and a destination
 * container and blob, as bindable properties whose setters raise a change notification. Load reads
 * each value from the parameter collection under its key after the base class loads its own
 * values. Save writes them back the same way after the base class saves. The R-prefixed getters
 * are for the point of use: each one throws MissingRequiredParameterException with the value's key
 * when that value is null, empty or only whitespace.
 */
using AutoMate.Plugins; 


namespace AutoMate.Plugins.Azure.Binders.AzureStorage
{
	public class CopyBlobBinder : CredentialsControlBinder
	{
		// PARAMS - module private
		const string PSourceBlob = "SOURCEBLOB";
		/// <summary>
		/// Load, Save and the required getters all use these keys, so a value only round-trips if
		/// its key stays the same in each place.
		/// </summary>
		const string PSourceContainer = "SOURCECONTAINER";
		const string PDestinationBlob = "DESTBLOB";
		const string PDestinationContainer = "DESTCONTAINER";

		#region Parameter Declarations
		string _SourceContainer;
		public string SourceContainer
		{
			get
			{
				return _SourceContainer;
			}
			set
			{
				_SourceContainer = value;
				// The name passed matches this property's own name, so listeners watching
				// SourceContainer see the change.
				this.RaisePropertyChanged("SourceContainer");
			}
		}
		
		string _SourceBlob;
		public string SourceBlob
		{
			get
			{
				return _SourceBlob;
			}
			set
			{
				_SourceBlob = value;
				this.RaisePropertyChanged("SourceBlob");
			}
		}
		
		string _DestinationContainer;
		public string DestinationContainer
		{
			get
			{
				return _DestinationContainer;
			}
			set
			{
				_DestinationContainer = value;
				this.RaisePropertyChanged("DestinationContainer");
			}
		}
		
		string _DestinationBlob;
		public string DestinationBlob
		{
			get
			{
				return _DestinationBlob;
			}
			set
			{
				_DestinationBlob = value;
				this.RaisePropertyChanged("DestinationBlob");
			}
		}
		#endregion

		#region Required Parameters
		public string RSourceContainer
		{
			get
			{
				// Whitespace counts as missing, so a value of "  " makes this throw with key
				// SOURCECONTAINER, even though Load stored it without complaint.
				if (string.IsNullOrWhiteSpace(SourceContainer)) throw new MissingRequiredParameterException(PSourceContainer);
				return SourceContainer;
			}
		}
		
		public string RSourceBlob
		{
			get
			{
				if (string.IsNullOrWhiteSpace(SourceBlob)) throw new MissingRequiredParameterException(PSourceBlob);
				return SourceBlob;
			}
		}
		
		public string RDestinationContainer
		{
			get
			{
				if (string.IsNullOrWhiteSpace(DestinationContainer)) throw new MissingRequiredParameterException(PDestinationContainer);
				return DestinationContainer;
			}
		}
		
		public string RDestinationBlob
		{
			get
			{
				if (string.IsNullOrWhiteSpace(DestinationBlob)) throw new MissingRequiredParameterException(PDestinationBlob);
				return DestinationBlob;
			}
		}
		#endregion

		#region Constructor

		public CopyBlobBinder() 
		{ 
			// default constructor
		}
		#endregion

		// LOAD parameter collection into object
		public override void Load(AmlParam p, IContext context)
		{
			// The base class loads its own values first; each value below is then set through its
			// property, so all four raise a change notification.
			base.Load(p, context);
			SourceContainer = p.GetString(PSourceContainer);
			SourceBlob = p.GetString(PSourceBlob);
			DestinationContainer = p.GetString(PDestinationContainer);
			DestinationBlob = p.GetString(PDestinationBlob);
		}


		// SAVE object into parameter collection
		public override void Save(AmlParam p, IContext context)
		{
			base.Save(p, context);
			// No required check runs here, so blank or null values are passed to Set as they stand
			// and only fail later through the R-getters.
			p.Set(PSourceContainer, SourceContainer, false);
			p.Set(PSourceBlob, SourceBlob, false);
			p.Set(PDestinationContainer, DestinationContainer, false);
			p.Set(PDestinationBlob, DestinationBlob, false);
		}
		
	}
}
