// Stand-in for the host SDK's plug-in base classes: the action, its activities, their binders and
// the arguments the host passes to describe a step.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace AutoMate.Plugins
{
    public abstract class PluginInfo
    {
        public virtual string Group
        {
            get { return null; }
        }
    }

    public abstract class ActionInfo
    {
        /// <summary>The step parameter that names a step's session.</summary>
        public const string SessionKey = "SESSION";

        public virtual string CryptPassphrase
        {
            get { return string.Empty; }
        }

        public virtual string DefaultSessionName
        {
            get { return "Session1"; }
        }

        /// <summary>The host's own errors come first; it declares none of its own here.</summary>
        public virtual void DeclareExceptions(IList<AutoMateException> exceptions)
        {
        }

        protected virtual Type[] GetActivityOrder()
        {
            return new Type[0];
        }

        /// <summary>The order in which the host lists the action's steps.</summary>
        public Type[] ActivityOrder
        {
            get { return GetActivityOrder(); }
        }

        /// <summary>Returns the upgraded line, or an empty string when the line needs no change.</summary>
        public virtual string UpgradeAML(string strTagline, int MajorVersion, int MinorVersion, int ReleaseVersion)
        {
            return string.Empty;
        }

        public bool HasSession(AmlParam p)
        {
            return p.Has(SessionKey);
        }

        public string GetSessionName(AmlParam p)
        {
            return p.GetString(SessionKey, DefaultSessionName);
        }

        public void SetSessionName(AmlParam p, string sessionName)
        {
            p.Set(SessionKey, string.IsNullOrEmpty(sessionName) ? DefaultSessionName : sessionName);
        }
    }

    public abstract class ActivityInfo
    {
        public ActionInfo Action { get; set; }

        public virtual void DescribeStep(DescribeStepArgs args)
        {
        }

        /// <summary>A description built from the saved step alone; null where the activity has none.</summary>
        public virtual string GetStepDescription(AmlParam p)
        {
            return null;
        }

        /// <summary>Runs the step with its loaded binder; results go into the context.</summary>
        public virtual void Run(GenericBinder binder, IContext context)
        {
            throw new ActionNotSupportedException();
        }
    }

    public class GenericBinder : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string SessionName { get; set; }

        public virtual void Load(AmlParam p, IContext context)
        {
        }

        public virtual void Save(AmlParam p, IContext context)
        {
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class DescribeStepArgs
    {
        public DescribeStepArgs(GenericBinder binder)
        {
            Binder = binder;
            Builder = new StringBuilder();
        }

        public GenericBinder Binder { get; private set; }
        public StringBuilder Builder { get; private set; }
    }
}
