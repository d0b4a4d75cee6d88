using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Jalnora.Architecture.Common.Events;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Packages;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Properties;
using Jalnora.Host;
using Microsoft.Practices.CompositeUI.EventBroker;

namespace RunHost
{
    /// <summary>
    /// Does the host's part: opens a knowledge base, loads the audit packages, and performs
    /// actions on them (tasks, commands, saves, property changes, host events).
    /// </summary>
    public class Host
    {
        public KnowledgeBase KB { get; private set; }

        /// <summary>
        /// Loads the packages as the host does, then opens the knowledge base folder; under MSBuild
        /// the model is left for the first task to open.
        /// </summary>
        public void Start(string kbFolder, bool msBuild = false, IList<string> answers = null)
        {
            dialogAnswers = answers ?? new string[0];
            if (!answering)
                System.Windows.Forms.Application.Idle += AnswerDialogs;
            answering = true;
            // The host loads its packages once, however many knowledge bases it opens.
            if (!loaded)
                foreach (IGxPackage package in new IGxPackage[] { new Jalnora.TALTALIN.Packages.Audit.Package(), new Jalnora.TALTALIN.Packages.Audit.UI.Package() })
                {
                    PackageManager.Manager.Register(package);
                    package.Initialize(null);
                    EventBroker.Instance.Register(package);
                }
            loaded = true;
            KB = KbXml.Load(kbFolder);
            if (!msBuild)
                LanviRa.Utils.Context.ChangeCurrentModel(KB.DesignModel);
            WaitForJobs();
            dialogAnswers = new string[0];
        }

        public void Perform(string action, IList<string> arguments)
        {
            int colon = action.IndexOf(':');
            string verb = colon < 0 ? action : action.Substring(0, colon);
            string rest = colon < 0 ? null : action.Substring(colon + 1);
            KBModel design = KB.DesignModel, target = KB.Environment?.TargetModel;
            switch (verb)
            {
                case "task": RunTask(rest, arguments); break;
                case "command":
                    dialogAnswers = arguments;
                    Console.WriteLine("command " + rest + ": " + UIServices.CommandDispatcher.Dispatch(UIServices.CommandDispatcher.Find(rest) ?? new Jalnora.Common.Framework.Commands.CommandKey(Guid.Empty, rest)));
                    dialogAnswers = new string[0];
                    break;
                case "save": case "set": case "props":
                    // A name that no object has is reported, as the host's object lookup does, and the run goes on.
                    try
                    {
                        if (verb == "save") Save(rest); else if (verb == "set") Set(rest); else Props(rest);
                    }
                    catch (KeyNotFoundException e) { Console.WriteLine(action + ": " + e.Message); }
                    break;
                case "build":
                    Fire("event://Genexus/BeforeBuild", new BuildEventArgs(design, target, null));
                    Fire("event://Genexus/AfterBuild", new BuildResultEventArgs(design, rest != "fail"));
                    break;
                case "impact":
                    Fire("event://Genexus/BeforeImpactAnalysis", new KBModelCancelEventArgs(target));
                    Fire("event://Genexus/AfterImpactAnalysis", ImpactResult());
                    break;
                case "createdb": Fire("event://Genexus/AfterCreateDatabase", ImpactResult()); break;
                case "copymodel":
                    KbXml.CopyModel(design, target);
                    Fire("event://KnowledgeBase/AfterCopyModel", new CopyModelEventArgs(KB, design, target));
                    break;
                case "exports":
                    // What another package asks the library: the audit's entity-tab exports still to import.
                    foreach (string export in LanviRa.Utils.Context.TALTALINAuditEntityTabExports())
                        Console.WriteLine("export: " + export);
                    break;
                case "setversion": Fire("event://KnowledgeBase/AfterSetActiveVersion", new KBEventArgs(KB)); break;
                case "close":
                    Fire("event://KnowledgeBase/BeforeCloseKB", EventArgs.Empty);
                    KB.Close();
                    break;
                default: Console.WriteLine("unknown action: " + action); break;
            }
        }

        /// <summary>
        /// Waits for the queued background jobs to end, handling the UI thread's messages meanwhile
        /// as the host does (a job's completion may be posted to this thread).
        /// </summary>
        public void WaitForJobs()
        {
            while (LanviRa.Utils.Threading.IsWorking)
            {
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(100);
            }
        }

        private static IList<string> dialogAnswers = new string[0];
        [ThreadStatic] private static bool answering;
        private static bool loaded;

        /// <summary>
        /// Answers a dialog as a user would: a form is filled in from the command's Control=Text
        /// arguments and accepted; a message box has the button pressed that an argument names
        /// (such as OK), else it is shown (printed) and cancelled.
        /// </summary>
        private static void AnswerDialogs(object sender, EventArgs e)
        {
            foreach (var form in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().Where(f => f.Modal).ToList())
            {
                bool messageBox = form.GetType().Name.Contains("MessageBox");
                var button = messageBox ? form.Controls.OfType<System.Windows.Forms.Button>().FirstOrDefault(b => dialogAnswers.Contains(b.Text)) : null;
                if (button != null)
                {
                    Console.WriteLine("dialog: " + form.Text + " (" + button.Text + ")");
                    button.PerformClick();
                    continue;
                }
                if (form.AcceptButton == null || messageBox)
                {
                    Console.WriteLine("dialog: " + form.Text + " (cancelled)");
                    form.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                    continue;
                }
                foreach (string argument in dialogAnswers)
                {
                    int eq = argument.IndexOf('=');
                    foreach (var control in form.Controls.Find(argument.Substring(0, eq), true))
                        control.Text = argument.Substring(eq + 1);
                }
                form.AcceptButton.PerformClick();
            }
        }

        private void Fire(string topic, EventArgs args) => EventBroker.Instance.Fire(topic, this, args);

        /// <summary>What the host's impact analysis reports: the tables that differ between the models.</summary>
        private ImpactAnalysisEventArgs ImpactResult()
        {
            var tables = KbXml.ChangedTables(KB.DesignModel, KB.Environment.TargetModel).ToList();
            return new ImpactAnalysisEventArgs(KB, tables.Count == 0 ? AnalysisResult.ObjectsAreEqual : AnalysisResult.ObjectsDifferWithoutRedundancy,
                tables.Select(t => new ImpactAnalysisResult(t, false)));
        }

        /// <summary>Runs an MSBuild task of the audit package as MSBuild does: properties by name, then Execute.</summary>
        private void RunTask(string name, IList<string> arguments)
        {
            Type type = typeof(Jalnora.TALTALIN.Packages.Audit.Package).Assembly.GetType("Jalnora.TALTALIN.Packages.Audit.Tasks." + name, true, true);
            var task = (Microsoft.Build.Framework.ITask)Activator.CreateInstance(type);
            foreach (string argument in arguments)
            {
                int eq = argument.IndexOf('=');
                PropertyInfo property = type.GetProperty(argument.Substring(0, eq), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                try
                {
                    property.SetValue(task, Convert.ChangeType(argument.Substring(eq + 1), property.PropertyType));
                }
                catch (TargetInvocationException e)
                {
                    // As MSBuild does, a parameter the task refuses fails the task before it runs.
                    Console.WriteLine("task " + type.Name + ": the \"" + property.Name + "\" parameter was refused: " + e.InnerException.Message);
                    return;
                }
            }
            Console.WriteLine("task " + type.Name + ": " + task.Execute());
        }

        private KBObject Find(string name, string property = null)
        {
            if (string.Equals(name, "Settings", StringComparison.OrdinalIgnoreCase))
                return Jalnora.TALTALINAudit.Entities.Settings.Get(KB.DesignModel);
            // A transaction and its table share a name: the one that has the property, else the transaction, is meant.
            return KB.DesignModel.Objects.OrderBy(o => property != null && o.GetPropertyDefinition(property) == null).ThenBy(o => o is Jalnora.Genexus.Common.Objects.Table)
                .FirstOrDefault(o => string.Equals(o.QualifiedNameString, name, StringComparison.OrdinalIgnoreCase))
                ?? throw new KeyNotFoundException("No object named " + name);
        }

        /// <summary>The properties a name shows: an object's, or a transaction attribute's as Transaction.Attribute.</summary>
        private PropertiesObject Bag(string name, string property = null)
        {
            int dot = name.IndexOf('.');
            var transaction = dot < 0 ? null : KB.DesignModel.Objects.OfType<Jalnora.Genexus.Common.Objects.Transaction>().FirstOrDefault(t => string.Equals(t.Name, name.Substring(0, dot), StringComparison.OrdinalIgnoreCase));
            return transaction?.Structure.GetLevels().SelectMany(l => l.Attributes).FirstOrDefault(a => string.Equals(a.Attribute.Name, name.Substring(dot + 1), StringComparison.OrdinalIgnoreCase))?.Properties
                ?? (PropertiesObject)Find(name, property);
        }

        /// <summary>Shows an object's properties as the property grid does: value, whether it is the default, and hidden ones marked.</summary>
        private void Props(string name)
        {
            PropertiesObject obj = Bag(name);
            foreach (PropDefinition definition in obj.Definitions.Where(d => d.Category == null || !d.Category.StartsWith("Version")))
            {
                var offered = Values(obj, definition);
                Console.WriteLine(name + "." + definition.Name + " = " + obj.GetPropertyValueString(definition.Name)
                    + (obj.IsPropertyDefault(definition.Name) ? " (default)" : "") + (definition.IsVisible(obj) ? "" : " [hidden]")
                    + (offered.Count > 0 ? " {" + string.Join("|", offered) + "}" : ""));
            }
        }

        /// <summary>The values the property grid offers for a property, by name; none for a free value.</summary>
        private static List<string> Values(PropertiesObject obj, PropDefinition definition) =>
            definition == null ? new List<string>() : definition.Resolvers.OfType<IValuesResolver>().SelectMany(r => r.GetValues(obj)).Select(v => v.Name).ToList();

        /// <summary>Saves an object; the host's save events fire, and a refused save prints its messages.</summary>
        private void Save(string name)
        {
            KBObject obj = Find(name);
            try
            {
                obj.Save();
                Console.WriteLine("saved " + obj.QualifiedNameString);
            }
            catch (ValidationException e)
            {
                Console.WriteLine("save refused: " + e.Message);
                foreach (BaseMessage message in e.Messages)
                    Console.WriteLine("  " + message.Text);
            }
        }

        /// <summary>Sets a property as the property grid does, so the property's after-set handler runs.</summary>
        private void Set(string assignment)
        {
            int eq = assignment.IndexOf('='), dot = assignment.LastIndexOf('.', eq);
            string property = assignment.Substring(dot + 1, eq - dot - 1), text = assignment.Substring(eq + 1), name = assignment.Substring(0, dot);
            PropertiesObject obj = Bag(name, property);
            // As the property grid does, a property the object does not show, a value not among those
            // offered, not of the property's type, or that the definition's resolvers refuse, is not set.
            PropDefinition definition = obj.GetPropertyDefinition(property);
            if (definition == null)
            {
                Console.WriteLine("set " + name + "." + property + ": " + name + " has no such property");
                return;
            }
            var offered = Values(obj, definition);
            object value = null;
            bool isOffered = offered.Count == 0 || offered.Contains(text, StringComparer.OrdinalIgnoreCase);
            try { value = isOffered ? obj.GetPropertyValueFromString(property, text) : null; }
            catch (Exception e) when (e is ArgumentException || e is FormatException) { isOffered = false; }
            if (!isOffered || !definition.IsValid(obj, value))
            {
                Console.WriteLine("set " + name + "." + property + ": the value '" + text + "' is not valid");
                return;
            }
            obj.SetPropertyValue(property, value);
            Console.WriteLine("set " + name + "." + property + " = " + obj.GetPropertyValueString(property));
        }
    }
}
