/*
 * Fills data store connection values and audit schema names into SQL statement templates and
 * writes the results to a script file. The constructor reads all values once. OpenLogFile must be
 * called before AddLine, and CloseLogFile closes the writer. AddStatement keeps the raw template
 * in LastStatement and runs each placeholder through ReplaceValue. A missing value is reported
 * through the return value and ErrorMessage.
 */
using LanviRa.Utils;
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace Jalnora.TALTALIN.Packages.Audit
{
    public class SqlScriptBuilder
    {
        public string ErrorMessage { get; private set; }
        public string LastStatement { get; private set; }

        private readonly AuditDBMS AuditDBMS;
        public readonly string LogFileName;
        private readonly string Server;
        private readonly string Database;
        private readonly string UserName;
        private readonly string Password;
        /// <summary>
        /// Null until OpenLogFile runs. WriteStatement skips writing while it is null, but AddLine
        /// writes to it without a check.
        /// </summary>
        private StreamWriter LogFile;

        /// <summary>
        /// Statements for the data store's DBMS, with the data store's connection values filled
        /// in, written to the given script file.
        /// </summary>
        public SqlScriptBuilder(Jalnora.Genexus.Common.Entities.GxDataStore dataStore, string logFileName)
        {
            AuditDBMS = Context.GetSupportedPlatform(dataStore.Dbms);
            LogFileName = logFileName;
            Server = dataStore.Properties.GetPropertyValue<string>("CS_SERVER");
            Database = LanviRa.Utils.PropertiesDefinition.DatastoreDatabaseNameProperty.Instance.GetValue(dataStore.Properties);
            UserName = LanviRa.Utils.PropertiesDefinition.DatastoreUserNameProperty.Instance.GetValue(dataStore.Properties);
            Password = LanviRa.Utils.PropertiesDefinition.DatastoreUserPasswordProperty.Instance.GetValue(dataStore.Properties);
        }

        public void OpenLogFile()
        {
            LogFile = new StreamWriter(LogFileName);
        }

        public void CloseLogFile()
        {
            LogFile?.Close();
        }

        public void AddLine(string line)
        {
            LogFile.WriteLine(line);
        }
        
        public bool AddStatement(string statement)
        {
            bool ok = true;
            LastStatement = statement;
            // The ok && guard short-circuits, so after the first failed placeholder the later ones
            // are not replaced and ErrorMessage names that first missing value.
            ok &= ok && ReplaceValue(ref statement, "<<dbname>>", Database);
            // Schema placeholders pass removeIfEmpty, so an unset schema drops the qualifier and
            // leaves an unqualified name instead of failing.
            ok &= ok && ReplaceValue(ref statement, "<<auditedSchema>>", AuditDBMS.GetAuditedSchema(Context.Model), true);
            ok &= ok && ReplaceValue(ref statement, "<<analyzerSchema>>", AuditDBMS.GetAnalyzerSchema(Context.Model), true);
            ok &= ok && ReplaceValue(ref statement, "<<username>>", UserName);
            ok &= ok && ReplaceValue(ref statement, "<<password>>", Password);
			ok &= ok && ReplaceValue(ref statement, "<<server>>", Server);
            WriteStatement(statement);
            return ok;
        }


        private void WriteStatement(string logString)
        {
            if (LogFile != null)
            {
                LogFile.Write(logString);
                // keep each statement on its own line
                if (!logString.EndsWith(Environment.NewLine))
                    LogFile.Write(Environment.NewLine);
            }
        }

        private bool ReplaceValue(ref string statement, string keyword, string value, bool removeIfEmpty = false)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                if (removeIfEmpty)
                {
                    // The keyword is removed along with one optional separator after it. For
                    // example, if the separator is '.', '<<auditedSchema>>.Orders' becomes
                    // 'Orders'. The keyword is used as an unescaped pattern, which matches
                    // literally because the placeholders contain no regex metacharacters.
                    statement = Regex.Replace(statement, $"{keyword}{Regex.Escape(AuditDBMS.NameItemsSeparator)}?", "", RegexOptions.IgnoreCase);
                    return true;
                }
                // A blank value is an error only when the statement actually contains the
                // placeholder, compared case-insensitively. Otherwise the statement is left
                // unchanged.
                if (statement.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1)
                {
                    ErrorMessage = $"Value of {keyword} was not specified. Please set it at the datastore properties.";
                    return false;
                }
                return true;
            }
            // A match evaluator inserts the value literally, so '$' characters in a password are
            // not read as substitution references.
            statement = Regex.Replace(statement, keyword, m => value, RegexOptions.IgnoreCase);
            return true;
        }
    }
}
