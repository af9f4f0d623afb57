/*
 * Reads a container's permissions. The public access level goes into a variable, and the returned
 * policies optionally go into a dataset.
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
	   HelpId = 1001219,

	   LabelResource = "ActivityLabelAzureStorgeBlobGetContainerPermissions",
	   TitleResource = "ActivityTitleAzureStorgeBlobGetContainerPermissions",

	   CategoryResource = "CategoryBlob",

	   KeywordsResource = "ActivityKeywordsAzureStorgeBlobGetContainerPermissions")]
	[Activity(
		Id = "get_container_permissions",
		BelongsTo = typeof(AzureStorageAction),
		BinderType = typeof(GetContainerPermissionsBinder)
	)]
	public class GetContainerPermissionsActivity : ActivityInfo
	{
		public override void DescribeStep(DescribeStepArgs args)
		{
			var Binder = args.Binder as GetContainerPermissionsBinder;

			var stepDescription = args.Builder;
			stepDescription.Append(String.Format(R.ActivitySDAzureStorageGetContainerPermissions, Binder.ContainerName, Binder.ResultVariable));
			stepDescription.Append(Utilities.GetSessionString(Binder));
		}

		public override void Run(GenericBinder binder, IContext context)
		{
			var b = (GetContainerPermissionsBinder)binder;
			string container = b.RContainerName;
			string variable = b.RResultVariable;
			var client = StepHelper.Blob(b, context);
			// publicAccess is filled through the out parameter inside the lambda. It is read only
			// after StepHelper.Call returns, so a call that throws leaves the variable unset.
			string publicAccess = null;
			var policies = StepHelper.Call(() => client.GetContainerPermissions(container, out publicAccess));
			context.SetVariable(variable, publicAccess);
			// The dataset is optional: a null or blank b.Dataset skips it, while the variable
			// above is written on every successful run.
			if (!string.IsNullOrWhiteSpace(b.Dataset))
				context.SetDataset(b.Dataset, policies);
		}
	}
}
