/*
 * Updates a blob's properties and metadata. The binder's values are packed into an
 * UpdateBlobConstruct, which is passed to the blob client in one call.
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
	using AutoMate.Plugins.Azure.Constructs;

	[ActivityMetadata(
		ResourceClass = typeof(R),
		HelpId = 1001231,

		LabelResource = "ActivityLabelAzureStorgeSetBlobProperties",
		TitleResource = "ActivityTitleAzureStorgeSetBlobProperties",

		CategoryResource = "CategoryBlob",

		KeywordsResource = "ActivityKeywordsAzureStorgeSetBlobProperties")]
	[Activity(
		Id = "set_blobproperties",
		BelongsTo = typeof(AzureStorageAction),
		BinderType = typeof(SetBlobPropertiesBinder)
	)]
	public class SetBlobPropertiesActivity : ActivityInfo
	{
		public override void DescribeStep(DescribeStepArgs args)
		{
			var Binder = args.Binder as SetBlobPropertiesBinder;

			var stepDescription = args.Builder;
			stepDescription.Append(String.Format(R.ActivitySDAzureStorageSetBlobProperties, Binder.BlobName, Binder.ContainerName));
			stepDescription.Append(Utilities.GetSessionString(Binder));
		}

		public override void Run(GenericBinder binder, IContext context)
		{
			var b = (SetBlobPropertiesBinder)binder;
			string container = b.RContainerName;
			string blob = b.RBlobName;
			// SetProperty is true when at least one of the five header fields is non-blank. For
			// example, only ContentType set to text/plain gives true. All five blank gives false,
			// although the blank values are still copied into the construct.
			var construct = new UpdateBlobConstruct
			{
				SetProperty = !string.IsNullOrWhiteSpace(b.CacheControl) || !string.IsNullOrWhiteSpace(b.ContentEncoding) || !string.IsNullOrWhiteSpace(b.ContentLanguage)
					|| !string.IsNullOrWhiteSpace(b.ContentMD5) || !string.IsNullOrWhiteSpace(b.ContentType),
				CacheControl = b.CacheControl,
				ContentEncoding = b.ContentEncoding,
				ContentLanguage = b.ContentLanguage,
				ContentMD5 = b.ContentMD5,
				ContentType = b.ContentType,
				ClearMetadata = b.bClearMetadata,
				MetaData = StepHelper.ToCollection(b.Metadata)
			};
			// ClearMetadata and the converted Metadata travel in the same construct as the header
			// values, so a single SetBlobProperties call carries all of them.
			var client = StepHelper.Blob(b, context);
			StepHelper.Call(() => client.SetBlobProperties(container, blob, construct));
		}
	}
}
