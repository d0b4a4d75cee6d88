// Stand-in for the outside host IDE's SDK (diagnostics and output): not the host's code, only the
// members this project calls, written from its callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Jalnora.Common.Location;

namespace Jalnora.Common.Location
{
    public interface IPosition { }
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
        public bool HasErrors => items.Any(m => m.Level == MessageLevel.Error);
        public IEnumerator<BaseMessage> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    public interface IOutputTarget
    {
        void AddLine(string value);
        void AddErrorLine(string value);
        void AddWarningLine(string value);
        void StartSection(string sectionName);
        void EndSection(string sectionName, bool success);
    }
}
