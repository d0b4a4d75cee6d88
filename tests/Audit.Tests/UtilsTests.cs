/*
 * Tests the shared Context, TALTALINOutput and Threading helpers on their own. Context raises
 * Opened when a model becomes current and Closed when the knowledge base closes. TALTALINOutput
 * nests sections whose failure propagates outward, and Threading runs enqueued jobs one after
 * another. Handlers are removed in finally because Context's events are static and would otherwise
 * reach later tests.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using LanviRa.Utils;
using Xunit;

namespace Audit.Tests
{
    /// <summary>Context tracking, output and background jobs: what the rest of the package rests on.</summary>
    public class UtilsTests
    {
        [Fact]
        public void ContextTracksTheOpenedModelUntilTheKnowledgeBaseCloses()
        {
            var kb = TestKb.Create();
            KBModel opened = null, closed = null;
            Context.EnvironmentChangedEvent onOpened = m => opened = m, onClosed = m => closed = m;
            Context.Opened += onOpened;
            Context.Closed += onClosed;
            try
            {
                Context.ChangeCurrentModel(kb.DesignModel);
                Assert.Same(kb.DesignModel, opened);
                Assert.Same(kb.DesignModel, Context.Model);
                Assert.True(Context.IsOpen);

                Context.KBClosed();
                Assert.Same(kb.DesignModel, closed);
                Assert.Null(Context.Model);
            }
            finally
            {
                Context.Opened -= onOpened;
                Context.Closed -= onClosed;
            }
        }

        [Fact]
        public void OutputLinesReachTheOutputServiceAndAFailedChildFailsItsParent()
        {
            var service = (OutputService)CommonServices.Output;
            TALTALINOutput.StartSection("Parent");
            TALTALINOutput.StartNestedSection("Child");
            TALTALINOutput.Message("a message line");
            TALTALINOutput.Error("an error line");
            // Both EndSection calls return false: the child because it logged an error, and the
            // parent because its child failed, even though the parent logged nothing itself.
            Assert.False(TALTALINOutput.EndSection());
            Assert.False(TALTALINOutput.EndSection());

            Assert.Contains("a message line", service.Lines);
            Assert.Contains("error: an error line", service.Lines);
            Assert.Contains("Parent ended unsuccessfully", service.Lines);
        }

        class Job : Threading
        {
            /// <summary>
            /// Started signals that the job has begun, and Release lets Task return, so the test
            /// controls exactly when each job starts and ends.
            /// </summary>
            public readonly System.Threading.ManualResetEventSlim Started = new System.Threading.ManualResetEventSlim(), Release = new System.Threading.ManualResetEventSlim();
            public override bool Task(params object[] parameters) { Started.Set(); Release.Wait(); return true; }
        }

        [Fact]
        public void AJobEnqueuedWhileAnotherRunsWaitsForIt()
        {
            Job first = new Job(), second = new Job();
            first.Enqueue();
            Assert.True(first.Started.Wait(5000));
            second.Enqueue();
            // The second job is released early, so it would finish at once if it ran. Its failure
            // to start within 500 ms shows that it is queued behind the first job.
            second.Release.Set();

            Assert.False(second.Started.Wait(500));
            first.Release.Set();
            Assert.True(second.Started.Wait(5000));
            while (Threading.IsWorking)
                System.Threading.Thread.Sleep(10);
            Assert.True(second.ReturnValue);
        }
    }
}
