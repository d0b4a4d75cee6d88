/*
 * Generates audit trigger scripts from copies of the sample knowledge base rewritten for a chosen
 * DBMS, then checks the written files, the generated procedures' source and the output lines. Run
 * rewrites kb.xml through RunHostTests.Start and returns the host, and Script reads back from the
 * shared scripts folder. The two server tests create a throwaway database through the psql or
 * mysql client, load the tables, the initialization script and every TriggerCreate script, and
 * apply a fixed set of changes. They then read the audit log and check it with AssertRecorded,
 * dropping the database in finally.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.TALTALIN.Packages.Audit;
using Xunit;

namespace Audit.Tests
{
    /// <summary>Creating the audit triggers: its three entries, every DBMS, and the triggers run on real servers.</summary>
    public class TriggerTests
    {
        /// <summary>
        /// Runs the actions on a copy of the sample knowledge base whose data stores use the given
        /// DBMS and database; returns the host, whose scripts folder holds what was written.
        /// </summary>
        internal static RunHost.Host Run(string dbms, string database, params string[] actions) => RunHostTests.Start(kb =>
        {
            // Plain text replacements: if kb.xml lacks a searched string, nothing changes, and
            // with database "sampledb" the second replacement leaves the text as it was.
            string text = kb.Replace("dbms=\"PostgreSQL\"", "dbms=\"" + dbms + "\"").Replace(">sampledb<", ">" + database + "<");
            // For MySQL the schema text ">public<" is replaced by the database name as well.
            if (dbms == "MySQL")
                text = text.Replace(">public<", ">" + database + "<");
            if (dbms == "_DB2_AS400_NATIVE")
                text = text.Replace("<Property name=\"CS_SERVER\">", "<Property name=\"CS_DBNAME\">SAMPLEDB</Property><Property name=\"CS_SERVER\">");
            return text;
        }, actions);

        /// <summary>
        /// A missing file throws FileNotFoundException, so the test fails there rather than at an
        /// assertion.
        /// </summary>
        internal static string Script(string name) => File.ReadAllText(Path.Combine(BasicObjects.ScriptsFileFullDirectory, name));

        /// <summary>
        /// All three entries must produce the same scripts and procedures.
        /// </summary>
        [Theory]
        [InlineData("task:CreateAuditTriggers")]
        [InlineData("command:CreateAuditTriggers")]
        [InlineData("createdb")]
        public void EachEntryWritesTheScriptsAndProceduresOfTheAuditedTransactionsOnly(string action)
        {
            var host = Run("PostgreSQL", "sampledb", action);
            var output = (OutputService)CommonServices.Output;
            string scripts = BasicObjects.ScriptsFileFullDirectory;

            Assert.Contains(output.Lines, l => l.Contains("Enabling audit for transaction Customer started"));
            // Three operations by two tables gives six create/drop pairs; the message, such as
            // "CustomerDelete", names the pair that is missing.
            foreach (string op in new[] { "Insert", "Update", "Delete" })
                foreach (string table in new[] { "Customer", "InvoiceLine" })
                    Assert.True(File.Exists(Path.Combine(scripts, table + op + "TriggerCreate.sql")) && File.Exists(Path.Combine(scripts, table + op + "TriggerDrop.sql")), table + op);
            // No file may start with "Product", so the Product transaction gets no scripts.
            Assert.Empty(Directory.GetFiles(scripts, "Product*"));
            Assert.Contains("DROP TRIGGER IF EXISTS CustomerDeleteTrigger ON public.Customer;", Script("TALTALINAuditDropAllTriggers.sql"));
            Assert.Contains("CREATE TRIGGER InvoiceLineUpdateTrigger AFTER Update ON public.InvoiceLine", Script("TALTALINAuditCreateAllTriggers.sql"));

            // The entries also write procedures into the design model, and their source is checked
            // for one expected fragment each.
            KBModel model = host.KB.DesignModel;
            Assert.Contains("CustomerAuditMetadata", ((Procedure)KBObject.Get(model, ObjClass.Procedure, new QualifiedName("TALTALINAudit.CreateAuditMetadata"))).ProcedurePart.Source);
            Assert.Contains("\"InvoiceLine\"", ((Procedure)KBObject.Get(model, ObjClass.Procedure, new QualifiedName("TALTALINAudit.GetAllAuditedTables"))).ProcedurePart.Source);
            Assert.Contains("'k2baudit'", ((Procedure)KBObject.Get(model, ObjClass.Procedure, new QualifiedName("TALTALINAudit.SchemeName"))).ProcedurePart.Source);
            Assert.Contains("OpenRead()", ((Procedure)KBObject.Get(model, ObjClass.Procedure, new QualifiedName("TALTALINAudit.GetFileContent"))).ProcedurePart.Source);
        }

        [Fact]
        public void ATransactionOrAttributeNoLongerAuditedLosesItsTriggerSourcesAndTheCreateProcedureRunsWhenTheSettingsSaySo()
        {
            // The first run writes Customer's scripts, the settings then turn off Customer's audit
            // and one InvoiceLine attribute, and the second run must remove what they no longer
            // need and run the create procedure.
            var host = Run("PostgreSQL", "sampledb", "task:CreateAuditTriggers", "set:Customer.HasAudit=False", "set:InvoiceLine.InvoiceLineAmount.AuditAttribute=False",
                "set:Settings.ExecuteCreateTriggersCode=True", "task:CreateAuditTriggers");
            var output = (OutputService)CommonServices.Output;

            Assert.DoesNotContain("InvoiceLineAmount", Script("InvoiceLineUpdateTriggerCreate.sql"));
            Assert.Empty(Directory.GetFiles(BasicObjects.ScriptsFileFullDirectory, "Customer*"));
            Assert.Null(KBObject.Get(host.KB.DesignModel, ObjClass.Procedure, new QualifiedName("CustomerAuditMetadata")));
            Assert.DoesNotContain("Customer", Script("TALTALINAuditCreateAllTriggers.sql"));
            // This line is printed only because ExecuteCreateTriggersCode was set to True before
            // the second run.
            Assert.Contains(output.Lines, l => l.StartsWith("Audit triggers automatically created in the database."));
        }

        /// <summary>
        /// SqlServer appears twice so that each row checks a different fragment of the same create
        /// script.
        /// </summary>
        [Theory]
        [InlineData("SqlServer", "CREATE OR ALTER TRIGGER public.CustomerInsertTrigger ON [public].[Customer] AFTER Insert AS", "DROP TRIGGER public.CustomerInsertTrigger", "DECLARE @CustomerCredit NUMERIC(10,2);")]
        [InlineData("SqlServer", "CREATE OR ALTER TRIGGER public.CustomerInsertTrigger ON [public].[Customer] AFTER Insert AS", "DROP TRIGGER public.CustomerInsertTrigger", "CLOSE insRegs; DEALLOCATE insRegs;")]
        [InlineData("Oracle", "CREATE OR REPLACE TRIGGER CustomerInsertTrigger AFTER Insert ON public.Customer", "DROP TRIGGER CustomerInsertTrigger", "IF NOT :new.CustomerName = 'Nobody' THEN")]
        [InlineData("DB2UDB", "CREATE OR REPLACE TRIGGER public.CustomerInsertTrigger AFTER Insert ON \"PUBLIC\".\"CUSTOMER\"", "K2BAuditDropTrigger('public.CustomerInsertTrigger')", "WHEN (NOT n.CustomerName = 'Nobody')")]
        [InlineData("_DB2_AS400_NATIVE", "CREATE TRIGGER CustomerInsertTrigger AFTER Insert ON Customer", "DROP TRIGGER CustomerInsertTrigger;", "rtrim(n.CustomerName)")]
        public void EachDbmsWritesItsCreateAndDropStatements(string dbms, string create, string drop, string column)
        {
            Run(dbms, "sampledb", "task:CreateAuditTriggers");

            // The create and column fragments are both looked for in the Insert create script; the
            // drop fragment is looked for in the Insert drop script.
            Assert.Contains(create, Script("CustomerInsertTriggerCreate.sql"));
            Assert.Contains(column, Script("CustomerInsertTriggerCreate.sql"));
            Assert.Contains(drop, Script("CustomerInsertTriggerDrop.sql"));
            Assert.Contains("Delete", Script("CustomerDeleteTriggerCreate.sql"));
        }

        /// <summary>Oracle reads '' as NULL, so comparing COALESCE(column, '') would leave a change to or from NULL unlogged.</summary>
        [Fact]
        public void TheOracleUpdateTriggerSeesANullableColumnChangeToOrFromNull()
        {
            Run("Oracle", "sampledb", "task:CreateAuditTriggers");

            // With old NULL and new 5, the != comparison yields unknown, so only the second branch
            // catches the change.
            Assert.Contains("IF (:new.CustomerCredit != :old.CustomerCredit OR (:new.CustomerCredit IS NULL AND :old.CustomerCredit IS NOT NULL) OR (:new.CustomerCredit IS NOT NULL AND :old.CustomerCredit IS NULL)) THEN",
                Script("CustomerUpdateTriggerCreate.sql"));
        }

        [Fact]
        public void TheUserDefinedDbmsWritesNoTriggerText()
        {
            // The script files are still written, since Script would throw otherwise, but none may
            // contain "TRIGGER".
            Run("NONE", "sampledb", "task:CreateAuditTriggers");

            Assert.DoesNotContain("TRIGGER", Script("CustomerInsertTriggerCreate.sql"));
        }

        /// <summary>Runs a client with the text on its standard input; returns what it printed, failing on an error.</summary>
        internal static string Client(string program, string arguments, string input)
        {
            // UseShellExecute must be false for the standard streams to be redirected.
            var info = new ProcessStartInfo(program, arguments) { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
            using (var process = Process.Start(info))
            {
                process.StandardInput.Write(input);
                // Closing standard input signals the end of input, so the client runs the text and
                // exits.
                process.StandardInput.Close();
                string output = process.StandardOutput.ReadToEnd(), error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                // A nonzero exit fails the test with the client's error output as the message.
                Assert.True(process.ExitCode == 0, program + ": " + error);
                return output;
            }
        }

        /// <summary>
        /// Only the Customer and InvoiceLine tables are created, the two audited transactions.
        /// </summary>
        const string Tables = "CREATE TABLE Customer (CustomerId NUMERIC(6) PRIMARY KEY, CustomerName CHAR(40) NOT NULL, CustomerBirthDate DATE, CustomerCredit NUMERIC(10,2));"
            + " CREATE TABLE InvoiceLine (InvoiceId NUMERIC(8), InvoiceLineId NUMERIC(4), InvoiceLineAmount NUMERIC(10,2) NOT NULL, ProductId NUMERIC(6) NOT NULL, PRIMARY KEY (InvoiceId, InvoiceLineId));";

        /// <summary>
        /// AssertRecorded expects four rows from these statements. They come from the insert of
        /// Ann, the rename to Anna, the InvoiceLine insert and the delete. The insert of 'Nobody',
        /// the update that sets CustomerName to itself and the ProductId update record nothing.
        /// </summary>
        const string Changes = "INSERT INTO Customer VALUES (1, 'Ann', NULL, NULL); INSERT INTO Customer VALUES (2, 'Nobody', NULL, NULL);"
            + " UPDATE Customer SET CustomerName = 'Anna' WHERE CustomerId = 1; UPDATE Customer SET CustomerName = CustomerName;"
            + " INSERT INTO InvoiceLine VALUES (1, 1, 9.5, 7); UPDATE InvoiceLine SET ProductId = 8; DELETE FROM Customer WHERE CustomerId = 1;";

        static void AssertRecorded(string log)
        {
            // Trimming removes carriage returns and padding, and empty lines are dropped, so
            // either client's output yields one entry per log row.
            string[] rows = log.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();
            Assert.Equal(4, rows.Length);
            // K="T" marks a key attribute, C holds the current value and O the old one; an insert
            // has only C and a delete only O.
            Assert.StartsWith("INS Customer <As V=\"1\"><A N=\"CustomerId\" K=\"T\" C=\"1\"/><A N=\"CustomerName\" C=\"Ann\"/>", rows[0]);
            Assert.Contains("UPD Customer <As V=\"1\"><A N=\"CustomerId\" K=\"T\" O=\"1\"/><A N=\"CustomerName\" O=\"Ann\" C=\"Anna\"/>", rows[1]);
            // 9.5 comes back as "9.50" from NUMERIC(10,2), and the row closes after
            // InvoiceLineAmount, so ProductId is not recorded.
            Assert.StartsWith("INS InvoiceLine <As V=\"1\"><A N=\"InvoiceId\" K=\"T\" C=\"1\"/><A N=\"InvoiceLineId\" K=\"T\" C=\"1\"/><A N=\"InvoiceLineAmount\" C=\"9.50\"/></As>", rows[2]);
            Assert.StartsWith("DLT Customer <As V=\"1\"><A N=\"CustomerId\" K=\"T\" O=\"1\"/><A N=\"CustomerName\" O=\"Anna\"/>", rows[3]);
            // CustomerCredit, NULL in every change, must still appear in each Customer row.
            foreach (int i in new[] { 0, 1, 3 })
                Assert.Contains("<A N=\"CustomerCredit\" ", rows[i]);
        }

        [Fact]
        public void ThePostgreSqlTriggersRecordTheChangesInTheAuditLog()
        {
            // A unique name per run keeps runs from colliding with each other or with a database
            // left behind.
            string db = "audit" + Guid.NewGuid().ToString("N");
            // The scripts are written before the database exists; they only need its name.
            Run("PostgreSQL", db, "task:CreateAuditTriggers");
            // ON_ERROR_STOP makes psql exit nonzero on the first failing statement, so Client's
            // exit-code assertion catches it.
            Client("psql", "-d postgres -v ON_ERROR_STOP=1", "CREATE DATABASE " + db + ";");
            try
            {
                // -q -t -A print only the unaligned result rows, with no headers or row counts,
                // which is the form AssertRecorded expects.
                string psql = "-d " + db + " -v ON_ERROR_STOP=1 -q -t -A";
                Client("psql", psql, Tables);
                Client("psql", psql, Script("K2BauditInitializationCommands.sql"));
                foreach (string file in Directory.GetFiles(BasicObjects.ScriptsFileFullDirectory, "*TriggerCreate.sql"))
                    Client("psql", psql, File.ReadAllText(file));
                Client("psql", psql, Changes);

                // Ordering by alid returns the log rows in the order the changes were made,
                // matching rows[0] to rows[3].
                AssertRecorded(Client("psql", psql, "SELECT aloperation || ' ' || altable || ' ' || alvalue FROM k2baudit.aload ORDER BY alid;"));
            }
            finally
            {
                // The drop connects to the postgres database, because a database cannot be dropped
                // while connected to it.
                Client("psql", "-d postgres", "DROP DATABASE IF EXISTS " + db + ";");
            }
        }

        [Fact]
        public void TheMySqlTriggersRecordTheChangesInTheAuditLog()
        {
            string db = "audit" + Guid.NewGuid().ToString("N");
            Run("MySQL", db, "task:CreateAuditTriggers");
            Client("mysql", "", "CREATE DATABASE " + db + ";");
            try
            {
                Client("mysql", db, Tables);
                Client("mysql", db, Script("K2BauditInitializationCommands.sql"));
                // The create procedure puts the analyzer database in place of its keyword before it runs a script.
                foreach (string file in Directory.GetFiles(BasicObjects.ScriptsFileFullDirectory, "*TriggerCreate.sql"))
                    Client("mysql", db, File.ReadAllText(file).Replace(Constants.AnalyzerDatabaseKeyword, db));
                Client("mysql", db, Changes);

                // -N leaves out the column-name header, so only the log rows reach AssertRecorded.
                AssertRecorded(Client("mysql", "-N " + db, "SELECT CONCAT(ALOperation, ' ', ALTable, ' ', ALValue) FROM aload ORDER BY ALId;"));
            }
            finally
            {
                Client("mysql", "", "DROP DATABASE IF EXISTS " + db + ";");
            }
        }
    }
}
