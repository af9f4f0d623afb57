using System;
using System.Linq;

namespace AutoMate.Plugins.Azure.Activities.Azure
{
	using AutoMate.Plugins;
	using AutoMate.Plugins.Azure.Actions;
	using AutoMate.Plugins.Azure.Binders.AzureStorage;
	using AutoMate.Plugins.Azure.Client;
	using AutoMate.Resources.Plugins.Azure;

	/// <summary>
	/// Sets properties on one blob. The Id "set_blobproperties" is stored in task scripts and must
	/// stay stable.
	/// </summary>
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
		/// <summary>
		/// Format arguments: {0} is the blob and {1} is the container. The session string always
		/// comes last.
		/// </summary>
		public override void DescribeStep(DescribeStepArgs args)
		{
			var Binder = args.Binder as SetBlobPropertiesBinder;

			var stepDescription = args.Builder;
			stepDescription.Append(String.Format(R.ActivitySDAzureStorageSetBlobProperties, Binder.BlobName, Binder.ContainerName));
			stepDescription.Append(Utilities.GetSessionString(Binder));
		}
	}
}
