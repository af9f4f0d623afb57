/*
 * Deletes one blob from a container through the session's blob client. The step description names
 * the blob first, then the container.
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
		HelpId = 1001208,

		LabelResource = "ActivityLabelAzureStorgeDeleteBlob",
		TitleResource = "ActivityTitleAzureStorgeDeleteBlob",

		CategoryResource = "CategoryBlob",

		KeywordsResource = "ActivityKeywordsAzureStorgeDeleteBlob")]
	[Activity(
		Id = "delete_blob",
		BelongsTo = typeof(AzureStorageAction),
		BinderType = typeof(DeleteBlobBinder)
	)]
	public class DeleteBlobActivity : ActivityInfo
	{
		public override void DescribeStep(DescribeStepArgs args)
		{
			var Binder = args.Binder as DeleteBlobBinder;

			var stepDescription = args.Builder;
			stepDescription.Append(String.Format(R.ActivitySDAzureStorageDeleteBlob, Binder.BlobName, Binder.ContainerName));
			stepDescription.Append(Utilities.GetSessionString(Binder));
		}

		public override void Run(GenericBinder binder, IContext context)
		{
			var b = (DeleteBlobBinder)binder;
			string container = b.RContainerName;
			string blob = b.RBlobName;
			var client = StepHelper.Blob(b, context);
			// The binder's DeleteSnapshot flag is passed straight to client.DeleteBlob. No name
			// check runs first, unlike CreateContainerActivity.
			StepHelper.Call(() => client.DeleteBlob(container, blob, b.DeleteSnapshot));
		}
	}
}
