/*
 * Uploads a blob either from a local file or from text, choosing the path by the binder's
 * UploadType.
 */
using System;
using System.Linq;

namespace AutoMate.Plugins.Azure.Activities.Azure
{
	using AutoMate.Plugins;
	using AutoMate.Plugins.Azure.Actions;
	using AutoMate.Plugins.Azure.Binders.AzureStorage;
	using AutoMate.Plugins.Azure.Client;
	using AutoMate.Resources.Plugins.Azure;
	using AutoMate.Plugins.Azure.HelperClasses;

	[ActivityMetadata(
		ResourceClass = typeof(R),
		HelpId=1001235,

		LabelResource = "ActivityLabelAzureStorgeUploadBlob",
		TitleResource = "ActivityTitleAzureStorgeUploadBlob",

		CategoryResource = "CategoryBlob",

		KeywordsResource = "ActivityKeywordsAzureStorgeUploadBlob")]
	[Activity(
		Id = "upload_blob",
		DefaultAttribute = "TEXT",
		BelongsTo = typeof(AzureStorageAction),
		BinderType = typeof(UploadBlobBinder)
	)]
	public class UploadBlobActivity : ActivityInfo
	{
		public override void DescribeStep(DescribeStepArgs args)
		{
			var Binder = args.Binder as UploadBlobBinder;

			var stepDescription = args.Builder;
			var source = string.Empty;
			// The description shows the file path when one is set, and otherwise the blob name.
			if (!string.IsNullOrWhiteSpace(Binder.File))
			{
				source = Binder.File;
			}
			else
			{
				source = Binder.BlobName;
			}
			
			stepDescription.Append(String.Format(R.ActivitySDAzureStorageUploadBlob, source, Binder.ContainerName));
			stepDescription.Append(Utilities.GetSessionString(Binder));
		}

		public override void Run(GenericBinder binder, IContext context)
		{
			var b = (UploadBlobBinder)binder;
			string container = b.RContainerName;
			if (b.UploadType == MessageUploadType.File)
			{
				// The file must exist before a client is obtained. Only the container and the path
				// go to UploadBlob; no blob name is taken from the binder.
				StepHelper.RequireFile(b.File);
				var client = StepHelper.Blob(b, context);
				StepHelper.Call(() => client.UploadBlob(container, b.File));
			}
			else
			{
				// RBlobName and RText are read only in this branch, so file mode never reads them.
				string blob = b.RBlobName;
				string text = b.RText;
				var client = StepHelper.Blob(b, context);
				StepHelper.Call(() => client.UploadBlobText(container, blob, text));
			}
		}
	}
}
