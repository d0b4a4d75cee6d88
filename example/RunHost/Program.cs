using System;
using System.Collections.Generic;
using System.Linq;

namespace RunHost
{
    /// <summary>
    /// RunHost kb-folder [button...] action...: opens the folder's knowledge base with the audit packages
    /// loaded (a message box that opens with it has the named button pressed), performs each action in
    /// order and waits for background jobs. An action is
    /// task:Class (followed by its Name=Value arguments), command:Key, save:Object,
    /// set:Object.Property=Value, props:Object, build, build:fail, impact, createdb, copymodel, exports,
    /// setversion or close.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: RunHost <kb-folder> <action>...");
                return 2;
            }
            var host = new Host();
            // The arguments before the first action answer the dialogs that open with the knowledge base.
            var answers = args.Skip(1).TakeWhile(a => !IsAction(a)).ToList();
            int first = 1 + answers.Count;
            // Run as MSBuild runs the package's tasks: the first task opens the knowledge base.
            host.Start(args[0], first < args.Length && args[first].StartsWith("task:"), answers);
            for (int i = first; i < args.Length; i++)
            {
                var arguments = new List<string>();
                while (i + 1 < args.Length && !IsAction(args[i + 1]))
                    arguments.Add(args[++i]);
                host.Perform(args[i - arguments.Count], arguments);
                host.WaitForJobs();
            }
            return 0;
        }

        public static bool IsAction(string arg) =>
            arg.Contains(":") || new[] { "build", "impact", "createdb", "copymodel", "exports", "setversion", "close" }.Contains(arg);
    }
}
