/*
 * Changes a container's public access, metadata and shared-access policies in one call. Run packs
 * the binder's settings into an UpdateContainerConstruct, where each value has a flag beside it.
 * It then gets a blob client and passes the container name and the construct through
 * StepHelper.Call.
 */
using System;

using AutoMate.Plugins.Azure.Actions;
using AutoMate.Plugins.Azure.Binders.AzureStorage;
using AutoMate.Plugins.Azure.Client;
using AutoMate.Plugins.Azure.HelperClasses;
using AutoMate.Plugins.Azure.Constructs;
using Automate.Plugins.AzureStorage.Constructs;
using System.Collections.Generic;

using R = AutoMate.Resources.Plugins.Azure.R;


namespace AutoMate.Plugins.Azure.Activities.Azure
{
    [Activity(Id = "update_container", BelongsTo = typeof(AzureStorageAction), BinderType = typeof(UpdateContainerBinder))]
    [ActivityMetadata(ResourceClass = typeof(R), LabelResource = "ActivityLabelAzureStorgeBlobUpdateContainer", TitleResource = "ActivityTitleAzureStorgeBlobUpdateContainer", CategoryResource = "CategoryBlob", KeywordsResource = "ActivityKeywordsAzureStorgeBlobUpdateContainer", HelpId = 1001233)]
    public class UpdateContainerActivity : ActivityInfo
    {
        public override void DescribeStep(DescribeStepArgs args)
        {
            var binder = args.Binder as UpdateContainerBinder;
            var builder = args.Builder;

            builder.Append(String.Format(R.ActivitySDAzureStorageUpdateContainer, binder.ContainerName));
            builder.Append(Utilities.GetSessionString(binder));
        }

        public override void Run(GenericBinder binder, IContext context)
        {
            var b = (UpdateContainerBinder)binder;
            string container = b.RContainerName;
            // The construct is built before the client, so StepHelper.ToCollection converts the
            // metadata before any client is made. Policies is a new list holding the binder's
            // policies, so adding items to it or removing them leaves the binder's own collection
            // unchanged.
            var construct = new UpdateContainerConstruct
            {
                UpdatePublicAccess = b.bPublicAccess,
                PublicAccess = b.PublicAccessMode,
                ClearMetadata = b.bClearMetadata,
                MetaData = StepHelper.ToCollection(b.Metadata),
                ClearPolicies = b.bClearSharedAccess,
                Policies = new List<SharedAccessPolicyConstruct>(b.SharedAccessPolicy)
            };
            var client = StepHelper.Blob(b, context);
            StepHelper.Call(() => client.UpdateContainer(container, construct));
        }
    }
}
