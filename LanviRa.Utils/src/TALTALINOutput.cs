/*
 * Sends progress and diagnostic text to the host output service while keeping a stack of open
 * sections. Each section remembers its window and whether an error was reported in it. Messages go
 * to the window of the top section, or of a default section when none is open, and an error marks
 * that section failed. Ending a section pops it and passes its result into a parent linked by the
 * nested start, and StartJob records a stack depth that EndJob closes back to. Capture mode
 * registers a listener that gathers messages into a static list until EndCapture returns it, and
 * every service call is skipped when no service is available.
 */
using System.Collections.Generic;
using Jalnora.Common.Location;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Properties;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Objects;
using System.Resources;
using Jalnora.Architecture.Common.Packages;

namespace LanviRa.Utils
{
	public static class TALTALINOutput
	{
		/// <summary>
		/// Listener that puts every line it receives into the enclosing class's captured list;
		/// section starts and ends become plain banner or result lines rather than real sections.
		/// </summary>
		public class CaptureOutput : IOutputTarget
		{
			public void AddLine(string value)
			{
				m_CapturedMessages.Add(new OutputMessage(new Message(value, new object[0])));
			}
			public void AddErrorLine(string value)
			{
				m_CapturedMessages.Add(new OutputError(new Message(value, new object[0])));
			}
			public void AddWarningLine(string value)
			{
				m_CapturedMessages.Add(new OutputWarning(new Message(value, new object[0])));
			}
			public void AddText(string value)
			{
				m_CapturedMessages.Add(new OutputMessage(new Message(value, new object[0])));
			}

			public void StartSection(string sectionName)
			{
				this.StartSection(sectionName, sectionName, true);
			}

			public void StartSection(string sectionName, bool reuseSection)
			{
				this.StartSection(sectionName, sectionName, reuseSection);
			}

			public void StartSection(string sectionId, string sectionName)
			{
				this.StartSection(sectionId, sectionName, true);
			}

			/// <summary>
			/// All start overloads end here, and only sectionName reaches the captured text, so an
			/// id that differs from the name leaves no trace.
			/// </summary>
			public void StartSection(string sectionId, string sectionName, bool reuseSection)
			{
				AddLine("========== " + sectionName + " started ==========");
			}

			public void EndSection(string sectionName, bool success)
			{
				EndSection(sectionName, sectionName, success);
			}
			/// <summary>
			/// A failed section is recorded as an error line, so the captured list then contains an
			/// error for it.
			/// </summary>
			public void EndSection(string sectionId, string sectionName, bool success)
			{
				if (success)
				{
					AddLine(sectionName + " ended successfully");
				}
				else
				{
					AddErrorLine(sectionName + " ended unsuccessfully");
				}

			}

			public void Add(OutputError value)
			{
				m_CapturedMessages.Add(value);
			}

			public void Clear()
			{
				m_CapturedMessages.Clear();
			}

			/// <summary>
			/// Appends every message of the given set to the captured list in enumeration order.
			/// </summary>
			public void AddAll(IOutputMessages output, bool textOnly)
			{
				foreach (BaseMessage value in output)
				{
					m_CapturedMessages.Add(value);
				}
			}

			public void Show()
			{
			}
		}

		/// <summary>
		/// One entry of the open-section stack. Success starts true and is only cleared, either by
		/// an error while the entry is on top or by a failing nested child when it ends. Name and
		/// Window hold strings and are cast back at each use, and Parent is set only by
		/// StartNestedSection.
		/// </summary>
		internal class OutputSection
		{

			public bool Success;
			public object Name;
			public object Window;
			public object Parent;

			[MethodImpl(MethodImplOptions.NoInlining)]
			 public OutputSection(string Name, string Window)
			{
				this.Name = Name;
				this.Window = Window;
				this.Success = true;
			}
		}

		 public const string BuildWindow = "Build";

		 /// <summary>
		 /// Id of the host's default output, read once when the type loads; null if no output
		 /// service existed then.
		 /// </summary>
		 public static readonly string DefaultWindow;

		 public const string ImportExportWindow = "Import/Export";

		 private static Stack<TALTALINOutput.OutputSection> openSections;

		 /// <summary>
		 /// Takes messages and success changes while the stack is empty; it is never pushed, so its
		 /// flag carries over from one job to the next.
		 /// </summary>
		 private static readonly TALTALINOutput.OutputSection defaultSection;

		 /// <summary>
		 /// Stack depth recorded by StartJob; EndJob closes sections down to it, and a second
		 /// StartJob before EndJob replaces it.
		 /// </summary>
		 private static int m_JobStart;

		 private static readonly OutputMessages EmptyOutputMessages;

		 /// <summary>
		 /// Non-null exactly while a capture is active; StartCapture tests it so that a second
		 /// listener is not registered.
		 /// </summary>
		 private static TALTALINOutput.CaptureOutput m_CapturedOutput;

		 private static OutputMessages m_CapturedMessages;

		[MethodImpl(MethodImplOptions.NoInlining)]
		static TALTALINOutput()
		{
			IOutputService outputService = (IOutputService)CommonServices.Output;
			TALTALINOutput.DefaultWindow = outputService != null ? outputService.GetDefaultOutputId() : null;
			TALTALINOutput.openSections = new Stack<TALTALINOutput.OutputSection>();
			TALTALINOutput.defaultSection = new TALTALINOutput.OutputSection("Default section", TALTALINOutput.DefaultWindow);
			TALTALINOutput.m_JobStart = 0;
			TALTALINOutput.EmptyOutputMessages = new OutputMessages();
		}

		/// <summary>
		/// With no service the getter returns null and the setter does nothing, so the
		/// save-and-restore pattern used below still works.
		/// </summary>
		public static string CurrentWindow
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				IOutputService outputService = (IOutputService)CommonServices.Output;
				if (outputService == null)
				{
					return null;
				}
				return outputService.SelectedOutput;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				IOutputService outputService = (IOutputService)CommonServices.Output;
				if (outputService == null)
				{
					return;
				}
				outputService.SelectOutput(value);
			}
		}

		/// <summary>
		/// Acts on whichever section is on top at the moment, so a read after EndSection gives the
		/// enclosing section's flag.
		/// </summary>
		public static bool Success
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return TALTALINOutput.CurrentSection.Success;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				TALTALINOutput.CurrentSection.Success = value;
			}
		}

		public static bool Fail
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return !TALTALINOutput.CurrentSection.Success;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void StartSection(string text)
		{
			TALTALINOutput.StartSection(text, TALTALINOutput.DefaultWindow);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void StartJob()
		{
			TALTALINOutput.m_JobStart = TALTALINOutput.openSections.Count;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void EndJob()
		{
			// Example: with 2 sections open at StartJob and 5 open now, three EndSection calls
			// bring the stack back to 2, and sections opened before the job stay open.
			while (TALTALINOutput.openSections.Count > TALTALINOutput.m_JobStart)
			{
				TALTALINOutput.EndSection();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Clear()
		{
			// Clears the top section's window, or the default window when no section is open.
			TALTALINOutput.Clear((string)TALTALINOutput.CurrentSection.Window);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Clear(string window)
		{
			// The selection is moved to the cleared window and left there; unlike the section
			// methods, it is not restored afterwards.
			TALTALINOutput.CurrentWindow = window;
			IOutputService outputService = (IOutputService)CommonServices.Output;
			if (outputService != null)
			{
				outputService.Clear(window);
			}
			IOutputService outputService2 = (IOutputService)CommonServices.Output;
			if (outputService2 != null)
			{
				outputService2.Show(window);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void StartSection(string text, string window)
		{
			string previousWindow = TALTALINOutput.CurrentWindow;
			TALTALINOutput.CurrentWindow = window;
			// CurrentSection is still the enclosing section here because the push comes last. The
			// window is brought forward only when it differs from the enclosing section's window
			// and is not the default.
			if ((string)TALTALINOutput.CurrentSection.Window != window && window != TALTALINOutput.DefaultWindow)
			{
				IOutputService outputService = (IOutputService)CommonServices.Output;
				if (outputService != null)
				{
					outputService.Show(window);
				}
			}
			IOutputService outputService2 = (IOutputService)CommonServices.Output;
			if (outputService2 != null)
			{
				outputService2.StartSection(text);
			}
			// Only the service's StartSection call sees the switched selection; the caller's
			// selection is put back before the new entry is pushed.
			TALTALINOutput.CurrentWindow = previousWindow;
			TALTALINOutput.openSections.Push(new TALTALINOutput.OutputSection(text, window));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void StartNestedSection(string text)
		{
			// Parent has to be read before the push, since afterwards CurrentSection returns the
			// new entry; the link lets EndSection carry a failure upward.
			TALTALINOutput.OutputSection parent = TALTALINOutput.CurrentSection;
			TALTALINOutput.StartSection(text, (string)TALTALINOutput.CurrentSection.Window);
			TALTALINOutput.CurrentSection.Parent = parent;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Message(OutputError oe, string window = null)
		{
			string previousWindow = TALTALINOutput.CurrentWindow;
			// Without an explicit window the message goes to the top section's window, and the
			// previous selection is restored at the end.
			TALTALINOutput.CurrentWindow = (window ?? (string)TALTALINOutput.CurrentSection.Window);
			IOutputService outputService = (IOutputService)CommonServices.Output;
			if (outputService != null)
			{
				outputService.Add(oe);
			}
			// Only error-level messages mark the top section failed; warnings and plain messages
			// leave its flag alone.
			if (oe.Level == MessageLevel.Error)
			{
				TALTALINOutput.CurrentSection.Success = false;
			}
			TALTALINOutput.CurrentWindow = previousWindow;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Message(string text, string window = null)
		{
			// The text becomes the single argument of Messages.Unknown, so what is shown is
			// whatever that entry formats from it.
			TALTALINOutput.Message(new OutputMessage(new Message(LanviRa.Utils.Messages.Unknown, new object[]
			{
				text
			})), window);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Message(string text, IPosition position, string window = null)
		{
			TALTALINOutput.Message(new OutputMessage(new Message(LanviRa.Utils.Messages.Unknown, new object[]
			{
				text
			}), new IPosition[]
			{
				position
			}), window);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Messages(IOutputMessages OutputMessage, string window = null)
		{
			string previousWindow = TALTALINOutput.CurrentWindow;
			TALTALINOutput.CurrentWindow = window ?? (string)TALTALINOutput.CurrentSection.Window;
			// Each element is forwarded on its own, and the section is marked failed once
			// afterwards if the set reports any errors.
			foreach (OutputError oe in OutputMessage)
			{
				IOutputService outputService = (IOutputService)CommonServices.Output;
				if (outputService != null)
				{
					outputService.Add(oe);
				}
			}
			if (OutputMessage.HasErrors)
			{
				TALTALINOutput.CurrentSection.Success = false;
			}
			TALTALINOutput.CurrentWindow = previousWindow;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Warning(string text, string window = null)
		{
			TALTALINOutput.Message(new OutputWarning(new Message(LanviRa.Utils.Messages.Unknown, new object[]
			{
				text
			})), window);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Warning(string text, IPosition position, string window = null)
		{
			TALTALINOutput.Message(new OutputWarning(new Message(LanviRa.Utils.Messages.Unknown, new object[]
			{
				text
			}), new IPosition[]
			{
				position
			}), window);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Error(string text, string window = null)
		{
			TALTALINOutput.Message(new OutputError(new Message(LanviRa.Utils.Messages.Unknown, new object[]
			{
				text
			})), window);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Error(string text, IPosition position, string window = null)
		{
			TALTALINOutput.Message(new OutputError(new Message(LanviRa.Utils.Messages.Unknown, new object[]
			{
				text
			}), new IPosition[]
			{
				position
			}), window);
		}

		/// <summary>
		/// Builds the error without reporting it, so the caller decides where and when it is added.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static OutputError GetError(string text)
		{
			return new OutputError(new Message(LanviRa.Utils.Messages.Unknown, new object[]
			{
				text
			}));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static OutputError GetError(string text, IPosition position)
		{
			return new OutputError(new Message(LanviRa.Utils.Messages.Unknown, new object[]
			{
				text
			}), new IPosition[]
			{
				position
			});
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Error(Exception e, string window = null)
		{
			// One error object is reused for the whole chain: its text is overwritten and it is
			// reported again for each exception. Example: an exception wrapping one inner
			// exception gives two messages, the outer one's text first.
			OutputError outputError = new OutputError(LanviRa.Utils.Messages.Unknown);
			while (e != null)
			{
				// A validation exception contributes its FullMessage instead of Message.
				if (e is ValidationException)
				{
					outputError.Text = ((ValidationException)e).FullMessage;
				}
				else
				{
					outputError.Text = e.Message;
				}
				TALTALINOutput.Message(outputError, window);
				e = e.InnerException;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void InternalError(string text)
		{
			TALTALINOutput.InternalError(text, (IPosition)null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void InternalError(string text, IPosition position)
		{
			// With no window given, the prefixed text goes to the top section's window and, being
			// an error, fails that section.
			string value = "Internal error: " + text;
			if (position != null)
			{
				TALTALINOutput.Message(new OutputError(new Message(LanviRa.Utils.Messages.Unknown, new object[]
				{
					value
				}), new IPosition[]
				{
					position
				}), null);
			}
			else
			{
				TALTALINOutput.Message(new OutputError(new Message(LanviRa.Utils.Messages.Unknown, new object[]
				{
					value
				})), null);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void InternalError(Exception exception, [CallerFilePath] string sourceFile = "", [CallerLineNumber] int lineNumber = 0)
		{
			TALTALINOutput.InternalError(exception.Message, exception, sourceFile, lineNumber);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void InternalError(string message, Exception exception, [CallerFilePath] string sourceFile = "", [CallerLineNumber] int lineNumber = 0)
		{
			TALTALINOutput.InternalError(message, null, exception, sourceFile, lineNumber);
		}

		/// <summary>
		/// There are no caller-info parameters here, so the reported location is a fixed file path
		/// and line rather than the caller's.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void InternalError(IPosition position, Exception exception)
		{
			TALTALINOutput.InternalError(exception.Message, position, exception, "C:\\ProgramData\\Jenkins\\.jenkins\\workspace\\Audit Continuous Integration 8.0.1 Tools 14.1\\LanviRa.Utils\\Output.cs", 260);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void InternalError(string message, IPosition position, Exception exception, [CallerFilePath] string sourceFile = "", [CallerLineNumber] int lineNumber = 0)
		{
			TALTALINOutput.InternalError(message, position);
			if (exception is ValidationException)
			{
				TALTALINOutput.Error(string.Format("{0}. In file {1}, line {2}.", ((ValidationException)exception).FullMessage, sourceFile, lineNumber), (string)null);
			}
			else
			{
				TALTALINOutput.Error(string.Format("{0}. In file {1}, line {2}.", exception.Message, sourceFile, lineNumber), (string)null);
			}
			TALTALINOutput.Message(exception.StackTrace, (string)null);
		}

		/// <summary>
		/// Passes the exception on to ErrorHandler and leaves section state and the selected window
		/// unchanged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void ExceptionToEventViewer(Exception e, KBModel model)
		{
			ErrorHandler.ExceptionToEventViewer(e, model);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool EndSection()
		{
			TALTALINOutput.OutputSection outputSection;
			// With nothing open, the default section is ended but not removed, so it is reported
			// again on each such call.
			if (TALTALINOutput.openSections.Count > 0)
			{
				outputSection = TALTALINOutput.openSections.Pop();
			}
			else
			{
				outputSection = TALTALINOutput.CurrentSection;
			}
			string previousWindow = TALTALINOutput.CurrentWindow;
			// The end marker is written to the window the section was started in, and then the
			// caller's selection is restored.
			TALTALINOutput.CurrentWindow = (string)outputSection.Window;
			IOutputService outputService = (IOutputService)CommonServices.Output;
			if (outputService != null)
			{
				outputService.EndSection((string)outputSection.Name, outputSection.Success);
			}
			TALTALINOutput.CurrentWindow = previousWindow;
			if (outputSection.Parent != null)
			{
				TALTALINOutput.OutputSection parent = (TALTALINOutput.OutputSection)outputSection.Parent;
				// A failed child fails its parent, while a successful child leaves the parent's
				// flag as it was. Example: parent true and child false gives parent false.
				parent.Success = outputSection.Success && parent.Success;
			}
			// Returns this section's own result, not the parent's.
			return outputSection.Success;
		}

		/// <summary>
		/// Top of the stack, or the default section when the stack is empty, so it is never null.
		/// </summary>
		internal static TALTALINOutput.OutputSection CurrentSection
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (TALTALINOutput.openSections.Count > 0)
				{
					return TALTALINOutput.openSections.Peek();
				}
				return TALTALINOutput.defaultSection;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void StartCapture(string window = "General")
		{
			// While a capture is active, a second call returns at once, so the first window keeps
			// the listener and the collected list is not reset.
			if (TALTALINOutput.m_CapturedOutput != null)
			{
				return;
			}
			TALTALINOutput.m_CapturedOutput = new TALTALINOutput.CaptureOutput();
			// Each capture gets a fresh list, so messages from an earlier capture are not mixed
			// in.
			TALTALINOutput.m_CapturedMessages = new OutputMessages();
			IOutputService outputService = (IOutputService)CommonServices.Output;
			if (outputService != null)
			{
				outputService.AddListener(window, TALTALINOutput.m_CapturedOutput);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static OutputMessages EndCapture()
		{
			if (TALTALINOutput.m_CapturedOutput == null)
			{
				// Without an active capture, the shared empty set created when the type loaded is
				// returned.
				return TALTALINOutput.EmptyOutputMessages;
			}
			IOutputService outputService = (IOutputService)CommonServices.Output;
			if (outputService != null)
			{
				outputService.RemoveListener(TALTALINOutput.m_CapturedOutput);
			}
			// Clearing the field lets StartCapture run again; the returned list stays referenced
			// until the next capture replaces it.
			TALTALINOutput.m_CapturedOutput = null;
			return TALTALINOutput.m_CapturedMessages;
		}
	}
}
