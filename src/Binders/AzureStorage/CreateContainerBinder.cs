/*
 * Binds a container name, a public access level and a list of metadata entries for creating a
 * container. Load reads the name and access level by key, then replaces the metadata list with the
 * objects held in the parameter collection. Save first removes the stored objects, then writes the
 * values back, skipping metadata entries that have no name. RContainerName throws when the name is
 * blank.
 */
using System.Collections.ObjectModel;
using AutoMate.Plugins;
using Automate.Plugins.AzureStorage.Data;
using AutoMate.Plugins.Azure.Actions;



namespace AutoMate.Plugins.Azure.Binders.AzureStorage
{
	public class CreateContainerBinder : CredentialsControlBinder
	{
		// PARAMS - module private
		const string PContainerName = "CONTAINER";
		const string PAccessLevel = "ACCESSLEVEL";

		#region Parameter Declarations
		string _ContainerName;
		public string ContainerName
		{
			get
			{
				return _ContainerName;
			}
			set
			{
				_ContainerName = value;
				this.RaisePropertyChanged("ContainerName");
			}
		}
		
		ContainerPublicAccessType _PublicAccess;
		public ContainerPublicAccessType PublicAccess
		{
			get
			{
				return _PublicAccess;
			}
			set
			{
				_PublicAccess = value;
				this.RaisePropertyChanged("PublicAccess");
			}
		}

		ObservableCollection<MetaData> _Metadata;
		public ObservableCollection<MetaData> Metadata
		{
			get
			{
				// Created on first read, so Load and Save can use Metadata without checking for
				// null.
				if (_Metadata == null)
					_Metadata = new ObservableCollection<MetaData>();
				return _Metadata;
			}
			set
			{
				// Unlike the other setters, this raises no change notification; assigning null
				// makes the next get create a fresh empty list.
				if (value != _Metadata)
					_Metadata = value;
			}
		}

		#endregion

		#region Required Parameters
		public string RContainerName
		{
			get
			{
				if (string.IsNullOrWhiteSpace(ContainerName)) throw new MissingRequiredParameterException(PContainerName);
				return ContainerName;
			}
		}
		#endregion

		#region Constructor

		public CreateContainerBinder() 
		{ 
			// default constructor
		}
		#endregion

		// LOAD parameter collection into object
		public override void Load(AmlParam p, IContext context)
		{
			base.Load(p, context);
			ContainerName= p.GetString(PContainerName);

			// Private is passed as the fallback access level.
			PublicAccess = p.GetEnum<ContainerPublicAccessType>(PAccessLevel, ContainerPublicAccessType.Private, false);

			// Clearing first stops a repeated Load from adding to entries left over from an
			// earlier one.
			Metadata.Clear();

			foreach (MetaData meta in p.GetObjects<MetaData>())
			{
				Metadata.Add(meta);
			}
		}


		// SAVE object into parameter collection
		public override void Save(AmlParam p, IContext context)
		{
			base.Save(p, context);
			// Stored objects are removed before they are added again, so entries deleted from the
			// list do not survive a save.
			p.RemoveObjects();
			p.Set(PContainerName, ContainerName, false);
			p.Set(PAccessLevel, PublicAccess, false);

			if (Metadata.Count > 0)
			{
				foreach (MetaData meta in Metadata)
				{
					// Entries with a null or empty name are dropped, so a list of three entries
					// with one unnamed saves two.
					if (!string.IsNullOrEmpty(meta.Name))
					{
						p.AddObject<MetaData>(meta);
					}
					
				}
			}
		}
		
	}
}
