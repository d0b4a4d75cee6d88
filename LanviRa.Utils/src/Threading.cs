/*
 * Runs subclass-defined jobs on BackgroundWorker threads, using a static queue shared by every
 * instance so that a new job starts only when no build is running, fewer than four workers are
 * counted and the worker it checks is not busy. A caller implements Task in a subclass and calls
 * Enqueue, which either starts the job at once through DoInBackground or appends it to the queue.
 * When a worker finishes, WorkerCompleted lowers the shared counter, raises WorkComplete, closes
 * any feedback dialog, discards the worker and calls CheckQueue to start the next queued job that
 * was not cancelled. The nested Safe classes wrap Interlocked operations; currentThread is one of
 * them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using Jalnora.Genexus.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Genexus.Common;

namespace LanviRa.Utils
{
    /// <summary>
    /// Each instance is one job; its state (worker, parameters, cancel flag, result) lives per
    /// instance, while the queue, the running job and the worker counter are static.
    /// </summary>
    public abstract class Threading
    {
        /// <summary>
        /// When non-null and a UI is present, Worker opens a feedback dialog showing this text for
        /// the life of the job.
        /// </summary>
        public string FeedbackDialogText = null;
        /// <summary>
        /// Guid.Empty means no dialog is open; Worker stores the dialog key here and
        /// WorkerCompleted closes it and resets it.
        /// </summary>
        private Guid feedbackDialogKey = Guid.Empty;
        /// <summary>
        /// Format string filled with WorkName by Cancel.
        /// </summary>
        public const string ProcessCancelledByUser = "Process {0} cancelled by user.";

        /// <summary>
        /// Shared count of running workers, kept in the range 0 to 4 by the setter. For example,
        /// setting -1 stores 0 and setting 5 stores 4, each logging a message; 0 to 4 are stored as
        /// given.
        /// </summary>
        private static int WorkingThreadsNo
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return m_WorkingThreadsNo; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                lock (m_AnyThreadIsWorkingLock)
                {
                    if (value < 0)
                    {
                        Threading.output("Threading counter reset to zero.");
                        m_WorkingThreadsNo = 0;
                    }
                    else if (value > 4)
                    {
                        Threading.output("Threading counter set to maximum.");
                        m_WorkingThreadsNo = 4;
                    }
                    else
                        m_WorkingThreadsNo = value;
                }
            }
        }
        /// <summary>
        /// Reports internal messages such as counter clamping and worker exceptions through
        /// TALTALINOutput.InternalError.
        /// </summary>
        internal static void output(string text) { TALTALINOutput.InternalError(text); }

        private static int m_WorkingThreadsNo;
        /// <summary>
        /// Guards writes to m_WorkingThreadsNo; reads through the getter do not take it.
        /// </summary>
        private static object m_AnyThreadIsWorkingLock;
        static Threading() { m_WorkingThreadsNo = 0; m_AnyThreadIsWorkingLock = new object(); }
        
        /// <summary>
        /// Returns false when no build service can be obtained, so the absence of one never blocks
        /// jobs.
        /// </summary>
        private static bool IsGXBuilding
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // The build service is fetched only once it reports as available and is then
                // cached in m_BuildService for later calls.
                if (m_BuildService == null && GenexusUIServices.IsBuildAvailable) { m_BuildService = (IBuildService)GenexusUIServices.Build; }
                if (m_BuildService == null) { return false; }
                else { return m_BuildService.IsBuilding; }
            }
        }

        /// <summary>
        /// The job that was last started or is waiting to start; null when CheckQueue found nothing
        /// to run. Availability and IsWorking read it.
        /// </summary>
        private static Threading.SafeValue<Threading> currentThread = new Threading.SafeValue<Threading>();
        /// <summary>
        /// Jobs that could not start when Enqueue was called, in arrival order.
        /// </summary>
        private static readonly Queue<Threading> m_Queue = new Queue<Threading>();
        private static IBuildService m_BuildService = null;

        private System.ComponentModel.BackgroundWorker m_Worker;
        /// <summary>
        /// Created lazily, so after WorkerCompleted sets it to null the next access yields a fresh
        /// worker with no event handlers attached.
        /// </summary>
        private System.ComponentModel.BackgroundWorker BWorker
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                if (m_Worker == null) { m_Worker = new System.ComponentModel.BackgroundWorker(); }
                return m_Worker;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { m_Worker = value; }
        }

        private string m_WorkName;
        private bool m_SupportsCancel;
        /// <summary>
        /// Set to true by every constructor; when true, Cancel logs the cancelled message for a job
        /// that is still running.
        /// </summary>
        public bool CancelMessageEnabled;
        /// <summary>
        /// Saved by Enqueue so CheckQueue can later start a queued job with the same arguments, and
        /// passed to WorkComplete subscribers.
        /// </summary>
        private object[] TaskParameters;

        /// <summary>
        /// Set by Cancel and cleared when the job starts; Task implementations can poll it, and
        /// CheckQueue drops queued jobs that have it set.
        /// </summary>
        public bool CancelRequested { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] private set; }
        /// <summary>
        /// Null until Task returns; DoInBackground resets it to null before each run.
        /// </summary>
        public bool? ReturnValue { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] private set; }
        /// <summary>
        /// Working if this instance's own worker is busy; otherwise Disabled during a build or with
        /// four workers counted; otherwise Available.
        /// </summary>
        public Statuses Status
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                if (this.BWorker.IsBusy) return Statuses.Working;
                if (IsGXBuilding) return Statuses.Disabled;
                if (WorkingThreadsNo >= 4) return Statuses.Disabled;
                return Statuses.Available;
            }
        }
        /// <summary>
        /// Same checks as Status, but applied to the current job rather than to a given instance;
        /// with no current job only the build and counter checks apply.
        /// </summary>
        public static Statuses Availability
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            { 
                if (currentThread.Value != null)
                {
                    if (currentThread.Value.BWorker.IsBusy) return Statuses.Working;
                    if (IsGXBuilding) return Statuses.Disabled;
                    if (WorkingThreadsNo >= 4) return Statuses.Disabled;
                    return Statuses.Available;
                }
                else
                {
                    if (IsGXBuilding) return Statuses.Disabled;
                    if (WorkingThreadsNo >= 4) return Statuses.Disabled;
                    return Statuses.Available;
                }
            }
        }
        
        public bool IsWorkComplete
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return !this.BWorker.IsBusy; }
        }
        
        /// <summary>
        /// The setter appends a space, so "Export" is stored as "Export " and the cancel message
        /// reads "Process Export  cancelled by user."; the default empty name gives "Process
        /// cancelled by user.".
        /// </summary>
        public string WorkName
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return this.m_WorkName; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { this.m_WorkName = value + " "; }
        }

        /// <summary>
        /// True from the moment Enqueue or CheckQueue sets a current job until CheckQueue finds
        /// none to start.
        /// </summary>
        public static bool IsWorking
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return currentThread.Value != null; }
        }

        /// <summary>
        /// Empties the queue, cancelling each waiting job. The running job was never put in the
        /// queue or was already dequeued, so it is not cancelled here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void CancelAll()
        {
            while (m_Queue.Count > 0) { m_Queue.Dequeue().Cancel(); }
        }

        /// <summary>
        /// Always marks the job as cancel-requested. A queued job is then dropped by CheckQueue; a
        /// running job gets a CancelAsync request only if it was built with cancellation support.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Cancel()
        {
            this.CancelRequested = true;
            // CancelAsync is only requested once; a second Cancel while a request is pending skips
            // it.
            if (this.BWorker.WorkerSupportsCancellation && (!this.IsWorkComplete) && !this.BWorker.CancellationPending)
                this.BWorker.CancelAsync();

            // A queued job that has not started is not busy, so cancelling it logs nothing.
            if (CancelMessageEnabled && !this.IsWorkComplete)
                { TALTALINOutput.Error(String.Format(ProcessCancelledByUser, this.m_WorkName), null); };
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Threading() : this(false) { }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Threading(bool SupportsCancel) : this(SupportsCancel, "") { }
            
        /// <summary>
        /// Stores the cancel support used later to configure the worker; WorkName appends its space
        /// here as well.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Threading(bool SupportsCancel, string workName)
        {
            this.m_SupportsCancel = SupportsCancel;
            this.WorkName = workName;
            this.CancelMessageEnabled = true;
        }

        /// <summary>
        /// Starts the job only if Status is Available, returning false otherwise without queuing
        /// it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool DoInBackground(params object[] parameters)
        {
            if (this.Status == Statuses.Available)
            {
                this.CancelRequested = false;
                this.ReturnValue = null;

                // Handlers are attached to the worker that BWorker currently returns; because
                // WorkerCompleted discards that worker, they are not attached twice to the same
                // worker on a later run.
                this.BWorker.DoWork += delegate(object obj, DoWorkEventArgs e) { this.Worker(parameters); };
                this.BWorker.ProgressChanged += new ProgressChangedEventHandler(this.WorkerProgressChanged);
                this.BWorker.Disposed += new EventHandler(this.WorkerDisposed);
                this.BWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.WorkerCompleted);
                this.BWorker.WorkerSupportsCancellation = this.m_SupportsCancel;
                // The counter is raised before the worker starts and lowered in WorkerCompleted;
                // the setter clamps it to 4.
                WorkingThreadsNo = WorkingThreadsNo+1;
                this.BWorker.RunWorkerAsync();
                return true;
            }
            else { return false; }
        }

        /// <summary>
        /// Returns true when the job was queued. When the job is started directly, it returns the
        /// result of DoInBackground, which is false if the job's own Status was not Available.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool Enqueue(params object[] parameters)
        {
            this.TaskParameters = parameters;
            // Available only when the current job's worker is idle, no build is running and fewer
            // than four workers are counted.
            if (Availability == Statuses.Available)
            {
                currentThread.Set(this);
                return currentThread.Value.DoInBackground(parameters);
            }
            else
            {
                // A queued job waits until a later WorkerCompleted calls CheckQueue.
                m_Queue.Enqueue(this);
                return true;
            }
        }

        /// <summary>
        /// Runs on the BackgroundWorker thread, so WorkStarted subscribers and Task execute off the
        /// calling thread.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Worker(params object[] parameters)
        {
            // The dialog is shown only when a UI is running; without one the key stays empty and
            // WorkerCompleted skips closing it.
            if (this.FeedbackDialogText != null && Context.IsRunningWithUI)
            {
                feedbackDialogKey = UIServices.Environment.StartFeedbackDialog(this.FeedbackDialogText);
            }
            // The handler is copied to a local so a subscriber removed concurrently does not leave
            // a null delegate being invoked.
            ThreadEventHandler wc = WorkStarted;
            if (wc != null) { wc(this, parameters); }
            TALTALINOutput.StartJob();
            // If Task throws, EndJob is not reached and the BackgroundWorker reports the exception
            // to WorkerCompleted through e.Error.
            this.ReturnValue = this.Task(parameters);
            TALTALINOutput.EndJob();            
        }


        /// <summary>
        /// Raised by BackgroundWorker after Worker returns or throws, on the synchronization
        /// context captured by RunWorkerAsync when one exists.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void WorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e) 
        {
            // Lowered before anything else, so CheckQueue at the end sees the freed slot when it
            // checks the next job's Status.
            WorkingThreadsNo = WorkingThreadsNo-1;
            if (e.Error != null) { Threading.output(e.Error.ToString()); }
            ThreadEventHandler wc = WorkComplete;
            if (wc != null) { wc(this, this.TaskParameters); }
            if (!feedbackDialogKey.Equals(Guid.Empty))
            {
                Jalnora.Architecture.UI.Framework.Services.UIServices.Environment.EndFeedbackDialog(feedbackDialogKey);
                feedbackDialogKey = Guid.Empty;
            }
            // Disposing raises Disposed, which calls WorkerDisposed; setting the field to null
            // makes the next run create a new worker.
            this.BWorker.Dispose();
            this.BWorker = null;
            CheckQueue();
        }

        /// <summary>
        /// Starts the first queued job that has not been cancelled, then returns. Cancelled jobs
        /// are dequeued and dropped; a job that cannot start yet (a build is running) stays queued.
        /// If no job is started, currentThread is left null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void CheckQueue()
        {
            currentThread.Set(null);
            while (m_Queue.Count > 0)
            {
                // The head job stays queued while it is not cancelled and its Status is not
                // Available, for example when four workers are counted; a cancelled head falls
                // through and is dropped.
                if (!m_Queue.Peek().CancelRequested && m_Queue.Peek().Status != Statuses.Available) return;
                currentThread.Set(m_Queue.Dequeue());
                if (currentThread.Value.CancelRequested) continue;
                currentThread.Value.DoInBackground(currentThread.Value.TaskParameters);
                return;
            }
            currentThread.Set(null);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void WorkerProgressChanged(object sender, ProgressChangedEventArgs e) { }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void WorkerDisposed(object sender, System.EventArgs e) { }



        /// <summary>
        /// The job body; its return value becomes ReturnValue.
        /// </summary>
        public abstract bool Task(params object[] parameters);

        /// <summary>
        /// Signature for WorkStarted and WorkComplete, which pass the job and its parameters.
        /// </summary>
        public delegate void ThreadEventHandler(Threading sender, params object[] parameters);
        /// <summary>
        /// Raised on the worker thread just before Task runs.
        /// </summary>
        public virtual event Threading.ThreadEventHandler WorkStarted;
        /// <summary>
        /// Raised from WorkerCompleted, also after a failed Task, with the parameters saved by
        /// Enqueue.
        /// </summary>
        public virtual event Threading.ThreadEventHandler WorkComplete;
        public enum Statuses { Available, Working, Disabled };

        /// <summary>
        /// Integer wrapped in Interlocked calls; Set returns the previous value, while Increment
        /// and Decrement return the new one.
        /// </summary>
        public class SafeCounter
        {
            private int m_value;
            public SafeCounter() : this(0) { }
            public SafeCounter(int value) { this.Set(value); }
            public int Value { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return m_value; } }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public int Set(int value){ return System.Threading.Interlocked.Exchange(ref m_value, value);}
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public int Increment(){ return System.Threading.Interlocked.Increment(ref m_value);}
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public int Decrement() { return System.Threading.Interlocked.Decrement(ref m_value); }
        }
        /// <summary>
        /// Boolean stored as 1 or 0 so Interlocked can operate on it.
        /// </summary>
        public class SafeFlag
        {
            private int m_value;
            public SafeFlag() : this(false) { }
            public SafeFlag(bool value) { this.Value = value; }
            public bool Value
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get { return m_value == 1; }
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set { System.Threading.Interlocked.Exchange(ref m_value, value == true ? 1 : 0); }
            }
            /// <summary>
            /// Stores setValue only if the current value equals checkValue, and returns whether the
            /// value before the call was true. For example, on false, CheckAndSet(false, true)
            /// stores true and returns false.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public bool CheckAndSet(bool checkValue, bool setValue)
            {
                return System.Threading.Interlocked.CompareExchange(
                    ref m_value,
                    setValue == true ? 1 : 0,
                    checkValue == true ? 1 : 0) == 1;
            }
        }
        /// <summary>
        /// Reference holder whose Set swaps in a new value with Interlocked.Exchange and returns
        /// the previous one.
        /// </summary>
        public class SafeValue<T> where T:class
        {
            private T m_value;
            public SafeValue() : this(null) { }
            public SafeValue(T value) { this.Set(value); }
            public T Value { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return m_value; } }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public T Set(T value) { return System.Threading.Interlocked.Exchange(ref m_value, value); }
        }
    }
}
