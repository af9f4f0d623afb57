/*
 * Copies one blob to a destination container and blob name through the session's blob client, and
 * builds step text that names both ends.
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
		HelpId = 1001202,

		LabelResource = "ActivityLabelAzureStorgeCopyBlob",
		TitleResource = "ActivityTitleAzureStorgeCopyBlob",

		CategoryResource = "CategoryBlob",

		KeywordsResource = "ActivityKeywordsAzureStorgeCopyBlob")]
	[Activity(
		Id = "copy_blob",
		BelongsTo = typeof(AzureStorageAction),
		BinderType = typeof(CopyBlobBinder)
	)]
	public class CopyBlobActivity : ActivityInfo
	{
		public override void DescribeStep(DescribeStepArgs args)
		{
			var Binder = args.Binder as CopyBlobBinder;

			var stepDescription = args.Builder;
			// The template receives its arguments in this order: source blob, source container,
			// destination blob, destination container. The session text is appended after it.
			stepDescription.Append(String.Format(R.ActivitySDAzureStorageCopyBlob,
				Binder.SourceBlob,
				Binder.SourceContainer,
				Binder.DestinationBlob,
				Binder.DestinationContainer));
			stepDescription.Append(Utilities.GetSessionString(Binder));
		}

		public override void Run(GenericBinder binder, IContext context)
		{
			var b = (CopyBlobBinder)binder;
			// The four R-prefixed values are read into locals before the lambda, so the call
			// captures plain strings.
			string sourceContainer = b.RSourceContainer;
			string sourceBlob = b.RSourceBlob;
			string destinationContainer = b.RDestinationContainer;
			string destinationBlob = b.RDestinationBlob;
			var client = StepHelper.Blob(b, context);
			StepHelper.Call(() => client.CopyBlob(sourceContainer, sourceBlob, destinationContainer, destinationBlob));
		}
	}
}
