// Stand-in for the outside host IDE's SDK (diagnostics and output): not the host's code, only the
// members this project calls, written from its callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Jalnora.Common.Location;

namespace Jalnora.Common.Location
{
    public interface IPosition
    {
        string Description { get; }
    }
}

namespace Jalnora.Common.Diagnostics
{
    public enum MessageLevel { Message, Warning, Error }

    public abstract class BaseMessage
    {
        public string Code { get; set; }
        public string Text { get; set; }
        public MessageLevel Level { get; set; }
        public IPosition[] Positions { get; set; } = new IPosition[0];
        public override string ToString() => (Code ?? "") + Text;
    }

    public partial class OutputError : BaseMessage
    {
        public OutputError(string text) : this(null, text, MessageLevel.Error) { }
        public OutputError(string code, string text, MessageLevel level, params IPosition[] positions)
        {
            Code = code; Text = text; Level = level; Positions = positions ?? new IPosition[0];
        }
    }

    public interface IOutputMessages : IEnumerable<BaseMessage>
    {
        bool HasErrors { get; }
    }

    public class OutputMessages : IOutputMessages
    {
        private readonly List<BaseMessage> items = new List<BaseMessage>();
        public void Add(BaseMessage message) { items.Add(message); }
        public void AddRange(IEnumerable<BaseMessage> messages) { items.AddRange(messages); }
        public void Clear() { items.Clear(); }
        public int Count => items.Count;
        public bool HasErrors => items.Any(m => m.Level == MessageLevel.Error);
        public bool HasWarnings => items.Any(m => m.Level == MessageLevel.Warning);
        public IEnumerator<BaseMessage> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    public interface IOutputTarget
    {
        void AddLine(string value);
        void AddErrorLine(string value);
        void AddWarningLine(string value);
        void AddText(string value);
        void StartSection(string sectionName);
        void StartSection(string sectionName, bool reuseSection);
        void StartSection(string sectionId, string sectionName);
        void StartSection(string sectionId, string sectionName, bool reuseSection);
        void EndSection(string sectionName, bool success);
        void EndSection(string sectionId, string sectionName, bool success);
        void Clear();
        void AddAll(IOutputMessages output, bool textOnly);
        void Show();
    }
}
