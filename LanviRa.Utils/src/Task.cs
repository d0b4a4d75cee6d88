using System.IO;
using Jalnora.Architecture.Common.Objects;
using System.Security.Cryptography.X509Certificates;
using Jalnora.MsBuild.Common;
using System.Threading;
/// <summary>
/// <para>Basis class for all tasks.</para>
/// </summary>

    namespace LanviRa.Utils {
    /// <summary>
    /// Base for tasks run against an open knowledge base; subclasses implement Execute(KBModel) and
    /// this class wraps it with output and model setup.
    /// </summary>
    public abstract class Task : JalnoraTask {
        /// <summary>
        /// <para>For every task, that is called, the main method is called,
        /// after the model has been setup.</para>
        /// <para>The current model is available with KB.DesignModel.</para>
        /// <para>return true indicates that the task was successfully completed.</para>
        /// </summary>
        public abstract bool Execute ( KBModel model );

        public override bool Execute ()
        {
            bool returnvalue = true;
            Context.IsRunningMsBuild = true;
            OutputSubscribe();
            if (KB != null) {
                Context.ChangeCurrentModel(KB.DesignModel);
                TALTALINOutput.Message("Working on Knowledge base \"" + KB.ConnectionInfo.Directory + "\"");
            } else {
                TALTALINOutput.Message("No Knowledge base open for this task");
            }
            // When no knowledge base is open the subclass receives null, so Execute(KBModel) must
            // handle a null model.
            returnvalue = Execute (KB?.DesignModel);
            // Polls once per second until background work finishes, so output is still subscribed
            // while it reports.
            while (Threading.IsWorking) {
                System.Threading.Thread.Sleep(1000);
            }
            OutputUnsubscribe();
            return returnvalue;
       }
    }
}
