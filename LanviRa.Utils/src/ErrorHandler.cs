/*
 * Writes exception and error reports to the Windows event log under the "LanviRa" source and to
 * the trace, each prefixed with the knowledge base name and location when a model is given.
 * ExceptionToAllLogs feeds one exception to both sinks, and both exception paths share the text
 * built by GenerateExceptionString.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Common.Tracing;
using Jalnora.Architecture.Common.Objects;

namespace LanviRa.Utils
{
    public static class ErrorHandler
    {
        #region Public Services

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ExceptionToAllLogs(Exception e, KBModel model)
        {
            // The event log entry is written first; if it throws, for example when the "LanviRa"
            // source cannot be registered, the trace entry is never written.
            ExceptionToEventViewer(e, model);
            ExceptionToTrace(e, model);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GenerateExceptionString(Exception e, KBModel model)
        {
            StringBuilder result = new StringBuilder();

            AddKbInfo(result, model);

            // The text runs as ToString, a dash, the message on its own line, then "StackTrace:"
            // and the trace; an exception that was never thrown has a null StackTrace, which
            // Append adds as nothing.
            result.Append(e.ToString());
            result.Append("-");
            result.AppendLine(e.Message);
            result.Append("StackTrace:");
            result.Append(e.StackTrace);

            // Longer text is cut to 32667 characters so the Windows event log, which rejects
            // entries over 32766 bytes, still accepts the entry.
            if (result.Length > 32667)
                result.Length = 32667;

            return result.ToString();
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ExceptionToEventViewer(Exception e, KBModel model)
        {
            EventLog.WriteEntry("LanviRa", GenerateExceptionString(e, model), EventLogEntryType.Error);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ErrorToEventViewer(string error, KBModel model)
        {
            StringBuilder sb = new StringBuilder();

            AddKbInfo(sb, model);

            sb.Append(error);

            EventLog.WriteEntry("LanviRa", sb.ToString(), EventLogEntryType.Error);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ExceptionToTrace(Exception e, KBModel model)
        {
            // The trace gets the same capped text as the event log, plus the exception object
            // itself.
            TraceManager.Error(GenerateExceptionString(e, model), e);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AddKbInfo(StringBuilder result, KBModel model)
        {
            // With a null model no header is written; with a model whose KB is null the line still
            // appears, as "Knowledge base:  at ", because null concatenates as empty.
            if (model != null)
                result.AppendLine("Knowledge base: " + model.KB?.Name + " at " + model.KB?.Location);
        }

        #endregion
    }
}
