/*
 * Tests the activity-log database initialization. The InitializeActivityLogDB command must leave a
 * script that, run through the DBMS's command-line client against a fresh database, marks the
 * initialization procedure as built. A DBMS without the activity log must leave no script.
 */
using System;
using System.IO;
using Jalnora.Genexus.Common.Services;
using Jalnora.TALTALIN.Packages.Audit;
using Xunit;

namespace Audit.Tests
{
    /// <summary>The activity-log database initialization: forced from the UI command, or not from a copy of the model.</summary>
    public class ActivityLogTests
    {
        const string ScriptFile = "K2BActivityLogInitializationCommands.sql";

        /// <summary>
        /// BuildCommand.Built is cleared before each run, so only that run can add the procedure's
        /// key.
        /// </summary>
        static bool Built(RunHost.Host host) =>
            BuildCommand.Built.Contains(LanviRa.Utils.CommonObjects.ExecuteActivityLogInitializationScript.Get(host.KB.DesignModel).Key);

        [Theory]
        [InlineData("PostgreSQL", "psql", "-v ON_ERROR_STOP=1 -d ")]
        [InlineData("MySQL", "mysql", "")]
        public void TheCommandWritesTheScriptThatRunsOnTheServerAndRunsTheProcedure(string dbms, string client, string arguments)
        {
            // A fresh name, log followed by 32 hex digits, keeps repeated runs from meeting an old
            // database.
            string db = "log" + Guid.NewGuid().ToString("N");
            BuildCommand.Built.Clear();
            var host = TriggerTests.Run(dbms, db, "command:InitializeActivityLogDB");
            // PostgreSQL connects to the postgres database to create the new one; MySQL, with
            // empty arguments, is given no database.
            TriggerTests.Client(client, arguments.Length > 0 ? "-d postgres" : "", "CREATE DATABASE " + db + ";");
            try
            {
                TriggerTests.Client(client, arguments + db, TriggerTests.Script(ScriptFile));
                Assert.True(Built(host));
            }
            finally
            {
                // Dropped in finally, so a failed assertion leaves no database behind.
                TriggerTests.Client(client, arguments.Length > 0 ? "-d postgres" : "", "DROP DATABASE IF EXISTS " + db + ";");
            }
        }

        [Fact]
        public void ADbmsWithoutTheActivityLogDoesNotOfferTheCommand()
        {
            TriggerTests.Run("DB2UDB", "sampledb", "command:InitializeActivityLogDB");

            Assert.False(File.Exists(Path.Combine(BasicObjects.ScriptsFileFullDirectory, ScriptFile)));
        }
    }
}
