/*
 * Produces a shared access signature for a container or a blob and stores it in a variable. Run
 * builds a SharedAccessPolicyConstruct: for the Container policy type it carries only the stored
 * policy name, otherwise it carries read, write, delete and list flags with start and expiry
 * times. It then gets a blob client from StepHelper and writes the returned signature to the
 * resolved result variable.
 */
using System;

using AutoMate.Plugins.Azure.Actions;
using AutoMate.Plugins.Azure.Binders.AzureStorage;
using AutoMate.Plugins.Azure.Client;
using AutoMate.Plugins.Azure.HelperClasses;
using Automate.Plugins.AzureStorage.Constructs;

using R = AutoMate.Resources.Plugins.Azure.R;


namespace AutoMate.Plugins.Azure.Activities.Azure
{
    [ActivityMetadata(ResourceClass = typeof(R), LabelResource = "ActivityLabelAzureStorgeGetSharedAccessSignature", TitleResource = "ActivityTitleAzureStorgeGetSharedAccessSignature", CategoryResource = "CategoryBlob", KeywordsResource = "ActivityKeywordsAzureStorgeGetSharedAccessSignature", HelpId = 1001221)]
    [Activity(Id = "access_signature", BelongsTo = typeof(AzureStorageAction), BinderType = typeof(GetSharedAccessSignatureBinder))]
    public class GetSharedAccessSignatureActivity : ActivityInfo
    {
        public override void DescribeStep(DescribeStepArgs args)
        {
            var binder = args.Binder as GetSharedAccessSignatureBinder;
            var builder = args.Builder;

            var container = binder.ContainerName;
            var blob = binder.BlobName;
            var result = binder.ResultVariable;

            builder.Append(String.Format(R.ActivitySDAzureStorageGetSharedAccessSignature, result, blob, container));
            builder.Append(Utilities.GetSessionString(binder));
        }

        public override void Run(GenericBinder binder, IContext context)
        {
            var b = (GetSharedAccessSignatureBinder)binder;
            string container = b.RContainerName;
            string variable = b.RResultVariable;
            // Only one branch fills the policy, so the fields the other branch would set keep
            // their construct defaults.
            var policy = new SharedAccessPolicyConstruct();
            if (b.PolicyType == PolicyType.Container)
            {
                // The Container type sends only the name from b.Policy, and this branch ignores
                // the permission and time settings on the binder.
                policy.Name = b.Policy;
            }
            else
            {
                policy.Read = b.bRead;
                policy.Write = b.bWrite;
                policy.Delete = b.bDelete;
                policy.List = b.bList;
                policy.StartTime = b.StartTime;
                policy.ExpiryTime = b.ExpiryTime;
            }
            var client = StepHelper.Blob(b, context);
            // A blank blob name signs the whole container.
            context.SetVariable(variable, StepHelper.Call(() => client.GetSharedAccessSignature(container, b.BlobName, policy)));
        }
    }
}
