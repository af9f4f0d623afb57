/*
 * Creates a storage queue after checking its name, and turns a false result from the client into a
 * resource-already-exists error.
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
		HelpId = 1001205,

		LabelResource = "ActivityLabelAzureStorgeCreateQueue",
		TitleResource = "ActivityTitleAzureStorgeCreateQueue",

		CategoryResource = "CategoryQueue",

		KeywordsResource = "ActivityKeywordsAzureStorgeCreateQueue")]
	[Activity(
		Id = "create_queue",
		BelongsTo = typeof(AzureStorageAction),
		BinderType = typeof(CreateQueueBinder)
	)]
	public class CreateQueueActivity : ActivityInfo
	{
		public override void DescribeStep(DescribeStepArgs args)
		{
			var Binder = args.Binder as CreateQueueBinder;

			var stepDescription = args.Builder;
			stepDescription.Append(String.Format(R.ActivitySDAzureStorageCreateQueue, Binder.QueueName));
			stepDescription.Append(Utilities.GetSessionString(Binder));
		}

		public override void Run(GenericBinder binder, IContext context)
		{
			var b = (CreateQueueBinder)binder;
			string queue = b.RQueueName;
			// The name is checked before a queue client is obtained, so an invalid name fails
			// without reaching the service.
			StepHelper.RequireValidName(Utilities.ValidQueueName(queue), queue);
			var client = StepHelper.Queue(b, context);
			// CreateQueue returns a bool through StepHelper.Call. A false result becomes the
			// ResourceAlreadyExist error declared by AzureStorageAction, so running the step
			// against an existing queue fails instead of passing quietly.
			if (!StepHelper.Call(() => client.CreateQueue(queue)))
				throw StepHelper.Error(AzureStorageError.ResourceAlreadyExist);
		}
	}
}
