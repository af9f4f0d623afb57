/*
 * Lists the account's containers into a dataset. This is the default activity named on
 * AzureStorageAction.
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
		HelpId = 1001224,

		LabelResource = "ActivityLabelAzureStorgeBlobListContainers",
		TitleResource = "ActivityTitleAzureStorgeBlobListContainers",

		CategoryResource = "CategoryBlob",

		KeywordsResource = "ActivityKeywordsAzureStorgeBlobListContainers")]
	[Activity(
		Id = "blob_listcontainers",
		BelongsTo = typeof(AzureStorageAction),
		BinderType = typeof(ListContainersBinder)
	)]
	public class ListContainersActivity : ActivityInfo
	{
		public override void DescribeStep(DescribeStepArgs args)
		{
			var Binder = args.Binder as ListContainersBinder;

			var stepDescription = args.Builder;
			stepDescription.Append(String.Format(R.ActivitySDAzureStorageListContainers, Binder.Dataset));
			stepDescription.Append(Utilities.GetSessionString(Binder));
		}

		public override void Run(GenericBinder binder, IContext context)
		{
			var b = (ListContainersBinder)binder;
			string dataset = b.RDataset;
			var client = StepHelper.Blob(b, context);
			// b.Prefix and b.ListingDetail are passed as the binder holds them, not through an
			// R-prefixed property as the dataset name is.
			context.SetDataset(dataset, StepHelper.Call(() => client.ListContainers(b.Prefix, b.ListingDetail)));
		}
	}
}
