// Stand-in for the host's run of a task: it finds each step's action and activity by the line's
// tag and ACTIVITY id, upgrades the line, loads the binder, prints the step's description, runs
// it, and prints the datasets and variables the step set.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Text.RegularExpressions;

namespace AutoMate.Plugins
{
    public class TaskRunner
    {
        private readonly TextWriter output;
        private readonly List<Type> types;
        private readonly Dictionary<Type, ActionInfo> actions = new Dictionary<Type, ActionInfo>();

        public TaskRunner(TextWriter output, params Assembly[] plugins)
        {
            this.output = output;
            types = plugins.SelectMany(a => a.GetTypes()).ToList();
        }

        /// <summary>The task's context, created with the first step's action.</summary>
        public TaskContext Context { get; private set; }

        /// <summary>Runs each non-blank line; on a failing step prints its error and returns 1.</summary>
        public int RunTask(IEnumerable<string> lines)
        {
            int number = 0;
            foreach (var line in lines.Where(l => !string.IsNullOrWhiteSpace(l)))
            {
                number++;
                try
                {
                    RunStep(line, number);
                }
                catch (Exception e)
                {
                    var error = e as AutoMateException;
                    output.WriteLine("    error {0}: {1}", error != null ? error.Code : e.GetType().Name, e.Message);
                    return 1;
                }
            }
            return 0;
        }

        public void RunStep(string line, int number = 1)
        {
            var p = AmlParam.Parse(Expand(line));
            var action = Action(p.Tag);
            var upgraded = action.UpgradeAML(p.ToString(), 1, 0, 0);
            if (!string.IsNullOrEmpty(upgraded)) p = AmlParam.Parse(upgraded);

            var activity = CreateActivity(action, p.GetString("ACTIVITY"));
            var binder = (GenericBinder)Activator.CreateInstance(activity.GetType().GetCustomAttribute<ActivityAttribute>().BinderType);
            binder.Load(p, Context);

            var args = new DescribeStepArgs(binder);
            activity.DescribeStep(args);
            output.WriteLine("[{0}] {1}", number, args.Builder);
            var saved = new AmlParam(p.Tag);
            saved.Set("ACTIVITY", p.GetString("ACTIVITY"));
            binder.Save(saved, Context);
            var fromSavedLine = activity.GetStepDescription(saved);
            if (fromSavedLine != null) output.WriteLine("    from its saved line: {0}", fromSavedLine);

            Context.StepOutputs.Clear();
            activity.Run(binder, Context);
            foreach (var name in Context.StepOutputs.Distinct(StringComparer.OrdinalIgnoreCase)) Print(name);
        }

        /// <summary>The action whose Action attribute has this tag; its context is the task's.</summary>
        public ActionInfo Action(string tag)
        {
            var type = types.FirstOrDefault(t => t.GetCustomAttribute<ActionAttribute>() != null
                && string.Equals(t.GetCustomAttribute<ActionAttribute>().Tag, tag, StringComparison.OrdinalIgnoreCase));
            if (type == null) throw new ActionNotSupportedException();
            ActionInfo action;
            if (!actions.TryGetValue(type, out action))
            {
                action = actions[type] = (ActionInfo)Activator.CreateInstance(type);
                if (Context == null) Context = new TaskContext(action);
            }
            return action;
        }

        /// <summary>The activity of this action with this id, its Action set.</summary>
        public ActivityInfo CreateActivity(ActionInfo action, string id)
        {
            var type = types.FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>() != null
                && t.GetCustomAttribute<ActivityAttribute>().BelongsTo == action.GetType()
                && string.Equals(t.GetCustomAttribute<ActivityAttribute>().Id, id, StringComparison.OrdinalIgnoreCase));
            if (type == null) throw new ActionNotSupportedException();
            var activity = (ActivityInfo)Activator.CreateInstance(type);
            activity.Action = action;
            return activity;
        }

        /// <summary>Replaces %variable% and %dataset.column% (first row) with their values.</summary>
        private string Expand(string line)
        {
            if (Context == null) return line;
            return Regex.Replace(line, @"%(\w+)(?:\.(\w+))?%", m =>
            {
                object value;
                Types.DataSet dataset;
                if (!m.Groups[2].Success && Context.Variables.TryGetValue(m.Groups[1].Value, out value))
                    return SecurityElement.Escape(Convert.ToString(value));
                if (m.Groups[2].Success && Context.Datasets.TryGetValue(m.Groups[1].Value, out dataset) && dataset.Rows.Count > 0)
                {
                    int column = Array.FindIndex(dataset.Columns, c => string.Equals(c, m.Groups[2].Value, StringComparison.OrdinalIgnoreCase));
                    if (column >= 0) return SecurityElement.Escape(Convert.ToString(dataset.Rows[0][column]));
                }
                return m.Value;
            });
        }

        private void Print(string name)
        {
            Types.DataSet dataset;
            if (Context.Datasets.TryGetValue(name, out dataset))
            {
                output.WriteLine("    dataset {0}: {1} row(s)", name, dataset.Rows.Count);
                output.WriteLine("      " + string.Join(" | ", dataset.Columns));
                foreach (var row in dataset.Rows)
                    output.WriteLine("      " + string.Join(" | ", row.Select(v => Convert.ToString(v).TrimEnd().Replace(Environment.NewLine, "; "))));
            }
            else
            {
                output.WriteLine("    variable {0} = {1}", name, Context.Variables[name]);
            }
        }
    }
}
