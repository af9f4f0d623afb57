/*
 * Deletes a container by name through the session's blob client. The step text shows only the
 * container and the session.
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
	   HelpId = 1001209,

	   LabelResource = "ActivityLabelAzureStorgeBlobDeleteContainer",
	   TitleResource = "ActivityTitleAzureStorgeBlobDeleteContainer",

	   CategoryResource = "CategoryBlob",

	   KeywordsResource = "ActivityKeywordsAzureStorgeBlobDeleteContainer")]
	[Activity(
		Id = "delete_container",
		BelongsTo = typeof(AzureStorageAction),
		BinderType = typeof(DeleteContainerBinder)
	)]
	public class DeleteContainerActivity : ActivityInfo
	{
		public override void DescribeStep(DescribeStepArgs args)
		{
			var Binder = args.Binder as DeleteContainerBinder;

			var stepDescription = args.Builder;
			stepDescription.Append(String.Format(R.ActivitySDAzureStorageDeleteContainer, Binder.ContainerName));
			stepDescription.Append(Utilities.GetSessionString(Binder));
		}

		public override void Run(GenericBinder binder, IContext context)
		{
			var b = (DeleteContainerBinder)binder;
			string container = b.RContainerName;
			var client = StepHelper.Blob(b, context);
			// No name validation runs before this call, so the name read from RContainerName goes
			// straight to client.DeleteContainer.
			StepHelper.Call(() => client.DeleteContainer(container));
		}
	}
}
