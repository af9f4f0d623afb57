using System;

using AutoMate.Plugins.Azure.Actions;
using AutoMate.Plugins.Azure.Binders.AzureStorage;
using AutoMate.Plugins.Azure.Client;

using R = AutoMate.Resources.Plugins.Azure.R;


namespace AutoMate.Plugins.Azure.Activities.Azure
{
    /// <summary>
    /// Registers the get-all-messages step; the attribute order does not matter, only the Id and
    /// binder type.
    /// </summary>
    [ActivityMetadata(ResourceClass = typeof(R), LabelResource = "ActivityLabelAzureStorgeGetAllMessages", TitleResource = "ActivityTitleAzureStorgeGetAllMessages", CategoryResource = "CategoryQueue", KeywordsResource = "ActivityKeywordsAzureStorgeGetAllMessages", HelpId = 1001218)]
    [Activity(Id = "get_all_message", BelongsTo = typeof(AzureStorageAction), BinderType = typeof(GetAllMessagesBinder))]
    public class GetAllMessagesActivity : ActivityInfo
    {
        public override void DescribeStep(DescribeStepArgs args)
        {
            var binder = args.Binder as GetAllMessagesBinder;
            var builder = args.Builder;

            // Queue name fills the first placeholder and the result dataset the second.
            builder.Append(String.Format(R.ActivitySDAzureStorageGetAllMessages, binder.QueueName, binder.Dataset));
            builder.Append(Utilities.GetSessionString(binder));
        }
    }
}
