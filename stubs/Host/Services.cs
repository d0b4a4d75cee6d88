// Stand-in for the outside host IDE's SDK (services): the output service writes each line to
// standard output and keeps it, so tests can read it back.
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.Common.Diagnostics;

namespace Jalnora.Architecture.Common.Services
{
    /// <summary>What the host hands a package when it initializes it.</summary>
    public interface IGxServiceProvider { }

    public interface IOutputService
    {
        string GetDefaultOutputId();
        string SelectedOutput { get; }
        void SelectOutput(string id);
        void Clear(string id);
        void Show(string id);
        void StartSection(string text);
        void EndSection(string text, bool success);
        void Add(OutputError message);
        void AddErrorLine(string text);
        void AddListener(string id, IOutputTarget listener);
        void RemoveListener(IOutputTarget listener);
    }

    /// <summary>Writes to standard output and keeps every line it wrote.</summary>
    public class OutputService : IOutputService
    {
        public const string DefaultId = "General";
        private readonly List<(string Id, IOutputTarget Target)> listeners = new List<(string, IOutputTarget)>();
        public List<string> Lines { get; } = new List<string>();
        public string SelectedOutput { get; private set; } = DefaultId;
        public string GetDefaultOutputId() => DefaultId;
        public void SelectOutput(string id) { SelectedOutput = id ?? DefaultId; }
        public void Clear(string id) { }
        public void Show(string id) { }
        private IEnumerable<IOutputTarget> Listeners => listeners.Where(l => l.Id == SelectedOutput).Select(l => l.Target).ToList();

        public void StartSection(string text)
        {
            Write("========== " + text + " started ==========");
            foreach (var l in Listeners) l.StartSection(text);
        }

        public void EndSection(string text, bool success)
        {
            Write(text + (success ? " ended successfully" : " ended unsuccessfully"));
            foreach (var l in Listeners) l.EndSection(text, success);
        }

        public void Add(OutputError message)
        {
            string prefix = message.Level == MessageLevel.Error ? "error: " : message.Level == MessageLevel.Warning ? "warning: " : "";
            Write(prefix + message);
            foreach (var l in Listeners) { if (message.Level == MessageLevel.Error) l.AddErrorLine(message.ToString()); else if (message.Level == MessageLevel.Warning) l.AddWarningLine(message.ToString()); else l.AddLine(message.ToString()); }
        }

        public void AddErrorLine(string text) { Add(new OutputError(null, text, MessageLevel.Error)); }

        public void AddListener(string id, IOutputTarget listener) { listeners.Add((id, listener)); }
        public void RemoveListener(IOutputTarget listener) { listeners.RemoveAll(l => l.Target == listener); }

        private void Write(string line)
        {
            lock (Lines) Lines.Add(line);
            Console.WriteLine(line);
        }
    }

    public static class CommonServices
    {
        public static IOutputService Output { get; set; } = new OutputService();
    }
}
