/*
 * Lists the blobs of one container into a dataset, passing the flat-listing flag and listing
 * detail from the binder.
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
		HelpId = 1001223,

		LabelResource = "ActivityLabelAzureStorgeListBlobs",
		TitleResource = "ActivityTitleAzureStorgeListBlobs",

		CategoryResource = "CategoryBlob",

		KeywordsResource = "ActivityKeywordsAzureStorgeListBlobs")]
	[Activity(
		Id = "list_blobs",
		BelongsTo = typeof(AzureStorageAction),
		BinderType = typeof(ListBlobsBinder)
	)]
	public class ListBlobsActivity : ActivityInfo
	{
		public override void DescribeStep(DescribeStepArgs args)
		{
			var Binder = args.Binder as ListBlobsBinder;

			var stepDescription = args.Builder;
			stepDescription.Append(String.Format(R.ActivitySDAzureStorageListBlobs, Binder.ContainerName, Binder.Dataset));
			stepDescription.Append(Utilities.GetSessionString(Binder));
		}

		public override void Run(GenericBinder binder, IContext context)
		{
			var b = (ListBlobsBinder)binder;
			string container = b.RContainerName;
			string dataset = b.RDataset;
			var client = StepHelper.Blob(b, context);
			// The client result goes straight to SetDataset; no name check or filtering happens
			// here.
			context.SetDataset(dataset, StepHelper.Call(() => client.ListBlobs(container, b.bUseFlatListing, b.ListingDetail)));
		}
	}
}
