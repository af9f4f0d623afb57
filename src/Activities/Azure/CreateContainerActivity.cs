/*
 * Creates a blob container. The name is checked first, then the session's blob client creates the
 * container with the binder's public access setting and metadata.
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
		HelpId = 1001204,

		LabelResource = "ActivityLabelAzureStorgeBlobCreateContainer",
		TitleResource = "ActivityTitleAzureStorgeBlobCreateContainer",

		CategoryResource = "CategoryBlob",

		KeywordsResource = "ActivityKeywordsAzureStorgeBlobCreateContainer")]
	[Activity(
		Id = "create_container",
		BelongsTo = typeof(AzureStorageAction),
		BinderType = typeof(CreateContainerBinder)
	)]
	public class CreateContainerActivity : ActivityInfo
	{
		public override void DescribeStep(DescribeStepArgs args)
		{
			var Binder = args.Binder as CreateContainerBinder;

			var stepDescription = args.Builder;
			stepDescription.Append(String.Format(R.ActivitySDAzureStorageCreateContainer, Binder.ContainerName, Binder.PublicAccess));
			stepDescription.Append(Utilities.GetSessionString(Binder));
		}

		public override void Run(GenericBinder binder, IContext context)
		{
			var b = (CreateContainerBinder)binder;
			string container = b.RContainerName;
			// Validation runs before StepHelper.Blob, so a name rejected by
			// Utilities.ValidContainerName fails before any client is obtained.
			StepHelper.RequireValidName(Utilities.ValidContainerName(container), container);
			var client = StepHelper.Blob(b, context);
			// Metadata is converted by StepHelper.ToCollection before the call, while PublicAccess
			// is passed as the binder holds it.
			StepHelper.Call(() => client.CreateContainer(container, b.PublicAccess, StepHelper.ToCollection(b.Metadata)));
		}
	}
}
