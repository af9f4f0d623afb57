/*
 * Adds a message to a queue. Its text comes either from the binder or from a file read in full.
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
	using System.IO;

	[ActivityMetadata(
	   ResourceClass = typeof(R),
	   HelpId = 1001229,

	   LabelResource = "ActivityLabelAzureStorgePutMessage",
	   TitleResource = "ActivityTitleAzureStorgePutMessage",

	   CategoryResource = "CategoryQueue",

	   KeywordsResource = "ActivityKeywordsAzureStorgePutMessage")]
	[Activity(
		Id = "put_message",
		BelongsTo = typeof(AzureStorageAction),
		BinderType = typeof(PutMessageBinder)
	)]
	public class PutMessageActivity : ActivityInfo
	{
		public override void DescribeStep(DescribeStepArgs args)
		{
			var Binder = args.Binder as PutMessageBinder;

			var stepDescription = args.Builder;
			var queueName = Binder.QueueName;
			var file = Binder.File;
			var content = Binder.Content;
			// A non-empty Content picks the text template. Otherwise the file template is used,
			// even when File is empty as well.
			if (!string.IsNullOrEmpty(content))
				stepDescription.Append(String.Format(R.ActivitySDAzureStoragePutMessage_Text, content, queueName));
			else
				stepDescription.Append(String.Format(R.ActivitySDAzureStoragePutMessage_File, file, queueName));
			
			stepDescription.Append(Utilities.GetSessionString(Binder));
		}

		public override void Run(GenericBinder binder, IContext context)
		{
			var b = (PutMessageBinder)binder;
			string queue = b.RQueueName;
			string content = b.Content;
			// The source is chosen by MessageUploadType, not by whether Content is empty. In file
			// mode, the file's text replaces Content entirely.
			if (b.MessageUploadType == MessageUploadType.File)
			{
				// RequireFile runs before File.ReadAllText and before a client is obtained.
				StepHelper.RequireFile(b.File);
				content = File.ReadAllText(b.File);
			}
			var client = StepHelper.Queue(b, context);
			// TimeToLive is converted by StepHelper.Seconds before it reaches PutMessage.
			StepHelper.Call(() => client.PutMessage(queue, content, StepHelper.Seconds(b.TimeToLive)));
		}
	}
}
