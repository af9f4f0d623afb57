/*
 * Opens a named connection that later steps can use. Run builds a configuration with
 * StepHelper.CreateConfig from the binder's account, key, protocol, timeout, endpoints and proxy
 * settings. It then registers that configuration on the context under the session name.
 * EndSessionActivity removes it again by the same name.
 */
using AutoMate.Plugins.Azure.Actions;
using AutoMate.Plugins.Azure.Binders.AzureStorage;
using AutoMate.Plugins.Azure.Client;

using AutoMate.Resources.Plugins.Azure;
using AutoMate.Plugins.Azure.HelperClasses;

namespace AutoMate.Plugins.Azure.Activities.Azure
{
    [ActivityMetadata(ResourceClass = typeof(R), LabelResource = "ActivityLabelAzureCreateSession", TitleResource = "ActivityTitleAzureCreateSession", CategoryResource = "AzureCategorySession", CreatesSession=true, HelpId = 1001206)]
    [Activity(Id = "create_session", BelongsTo = typeof(AzureStorageAction), BinderType = typeof(CreateSessionBinder))]
    public class CreateSessionActivity : ActivityInfo
    {
        public override void DescribeStep(DescribeStepArgs args)
        {
            var binder = args.Binder as CreateSessionBinder;
            var builder = args.Builder;
            // The description shows AccName, whereas Run passes RAccName into the configuration.
            builder.AppendFormat(R.ActivitySDAzureStorageCreateSession, binder.SessionName, binder.AccName);

        }

        public override void Run(GenericBinder binder, IContext context)
        {
            var b = (CreateSessionBinder)binder;
            // The session keeps the connection for the steps that name it.
            context.AddSession(b.SessionName, StepHelper.CreateConfig(b.RAccName, b.AccessKey, b.Protocol, b.Timeout,
                b.BlobEndpoint, b.QueueEndpoint, b.TableEndpoint,
                b.ProxyType, b.ProxyServer, b.ProxyPort, b.bUseAuth, b.ProxyUser, b.ProxyPassword));
        }
    }

    

}
