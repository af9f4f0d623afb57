/*
 * Registers the Azure Storage action with the host. The attributes give its help id, resource
 * strings and licensing, and make ListContainersActivity the default activity. The overrides
 * return a fixed passphrase string, the exceptions steps of this action may raise, and the order
 * in which its activities are listed. UpgradeAML rewrites one form of an older step line during
 * migration.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;


namespace AutoMate.Plugins.Azure.Actions
{
	using AutoMate.Plugins;
	using AutoMate.Plugins.Azure.Activities.Azure;
	using AutoMate.Resources.Plugins.Azure;

	/// <summary>
	/// Defines Commands that allow AutoMate to work with Azure Storage Service.
	/// </summary>
	[ActionMetadata(
		HelpId = 1001200,
		Type = ActionTypeValue.Cloud,
		ResourceClass = typeof(R),
		TitleResource = "ActionTitleAzureStorge",
		DescriptionResource = "ActionDescriptionAzureStorge1",
		KeywordsResource = "ActionKeywordsAzureStorge",
		LicenseId="3BA92127-6403-4338-A93F-E87D6903F280" ,
		LicenseNeeded = LicenseType.Desktop  
	)]
	[Action(
		Tag="amazurestorage",
		DefaultActivity = typeof(ListContainersActivity)
	)]
	public class AzureStorageAction : ActionInfo
	{
		// Password
		public override string CryptPassphrase
		{
			get
			{
				return "CRYPT_PASSPHRASE_PLACEHOLDER";
			}
		}
		public override void DeclareExceptions(IList<AutoMateException> exceptions)
		{
			// Calling the base first keeps whatever it declares ahead of the entries appended
			// below.
			base.DeclareExceptions(exceptions);

			// Exceptions for standard activity 
			exceptions.Add(new ActionNotSupportedException());
			exceptions.Add(new MissingRequiredParameterException());
			exceptions.Add(new VariableNotFoundException());
			exceptions.Add(new VariableUpdateException());
			exceptions.Add(new SessionInUseException());
			exceptions.Add(new SessionNotFoundException());
			exceptions.Add(new DatasetPopulationException());
			exceptions.Add(new SyntaxException());

			// Exceptions for AzureStorage Activity
			exceptions.Add(new ActivityException(AzureStorageError.AccessDenied, R.ErrorAccessDenied));
			exceptions.Add(new ActivityException(AzureStorageError.AccountNotFound, R.ErrorAccountNotFound));
			exceptions.Add(new ActivityException(AzureStorageError.AuthenticationFailure, R.ErrorAuthenticationFailure));
			exceptions.Add(new ActivityException(AzureStorageError.BlobAlreadyExist, R.ErrorBlobAlreadyExist));
			exceptions.Add(new ActivityException(AzureStorageError.BlobNotExist, R.ErrorBlobNotExist));
			exceptions.Add(new ActivityException(AzureStorageError.ContainerAlreadyExist, R.ErrorContainerAlreadyExist));
			exceptions.Add(new ActivityException(AzureStorageError.ContainerNotExist, R.ErrorContainerNotExist));
			exceptions.Add(new ActivityException(AzureStorageError.FileAlreadyExist, R.ErrorFileAlreadyExist));
			exceptions.Add(new ActivityException(AzureStorageError.FileNotExist, R.ErrorFileNotExist));
			exceptions.Add(new ActivityException(AzureStorageError.ResourceNotExist, R.ErrorResourceNotExist));
			exceptions.Add(new ActivityException(AzureStorageError.ResourceAlreadyExist, R.ErrorResourceAlreadyExist));
			exceptions.Add(new ActivityException(AzureStorageError.ServiceTimeout, R.ErrorServiceTimeout));
			exceptions.Add(new ActivityException(AzureStorageError.AzureStorageFailed, R.ErrorAzureStorageFailed));
		}

		protected override Type[] GetActivityOrder()
		{
			// A new array is built on each call. Session activities come first, followed by the
			// blob, queue and table groups, and the array order is the order returned.
			return new Type[]
				{
					typeof(CreateSessionActivity),
					typeof(EndSessionActivity),
					// Blob
					typeof(ListContainersActivity),
					typeof(CreateContainerActivity),
					typeof(UpdateContainerActivity),
					typeof(DeleteContainerActivity),
					typeof(GetContainerPermissionsActivity),
					typeof(ListBlobsActivity),
					typeof(UploadBlobActivity),
					typeof(DownloadBlobActivity),
					typeof(DeleteBlobActivity),
					typeof(CopyBlobActivity),
					typeof(RenameBlobActivity),
					typeof(SnapshotBlobActivity),
					typeof(SetBlobPropertiesActivity),
					typeof(GetSharedAccessSignatureActivity),
					// Queue
					typeof(ListQueuesActivity),
					typeof(CreateQueueActivity),
					typeof(DeleteQueueActivity),
					typeof(ClearQueueActivity),
					typeof(SetQueueMetaDataActivity),
					typeof(PeekMessagesActivity),
					typeof(PutMessageActivity),
					typeof(GetMessageActivity),
					typeof(GetAllMessagesActivity),
					typeof(DeleteMessageActivity),
					//Table
					typeof(ListTablesActivity),
					typeof(CreateTableActivity),
					typeof(DeleteTableActivity),
					typeof(ListEntitiesActivity),
					typeof(InsertEntityActivity),
					typeof(UpdateEntityActivity),
					typeof(DeleteEntityActivity),
					typeof(DeleteEntitiesActivity),
					typeof(DownloadEntitiesActivity),
					typeof(UploadEntitiesActivity)
				};
		}

		#region Migration Support

		/// <summary>
		/// Receives one step line and returns either the rewritten line or an empty string.
		/// </summary>
		public override string UpgradeAML(string strTagline, int MajorVersion, int MinorVersion, int ReleaseVersion)
		{
			// The empty string is the result for any line that is not rewritten.
			var strReturn = string.Empty;

			// The test is "> 0", not ">= 0", so " activity" must appear after the first character.
			// For example, AMAZURESTORAGE ACTIVITY="x" passes at index 14.
			if (strTagline.IndexOf(" activity", StringComparison.OrdinalIgnoreCase) > 0)
			{
				if (strTagline.IndexOf(" ACTIVITY=\"donwload_blob\"", StringComparison.OrdinalIgnoreCase) >= 0)
				{
					// The replace matches without regard to case, and every match is replaced by
					// the replacement text exactly as written. So Activity="DONWLOAD_BLOB" becomes
					// ACTIVITY="download_blob", and the attribute name comes out in upper case.
					strReturn = Regex.Replace(strTagline, " ACTIVITY=\"donwload_blob\"", " ACTIVITY=\"download_blob\"", RegexOptions.IgnoreCase);
				}
			}

			return strReturn;
		}

		#endregion
	}
}
