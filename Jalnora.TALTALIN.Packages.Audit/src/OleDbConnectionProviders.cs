/*
 * Loads a data provider at run time through reflection. A subclass lists candidate assemblies and
 * type names, the constructor binds to the first one that loads, and later calls build connections
 * and data adapters from the bound types. If no candidate loads, construction fails with one
 * message that describes each failed attempt.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Reflection;
using System.Text;
using LanviRa.Utils;

namespace Jalnora.TALTALIN.Packages.Audit
{
    public abstract class OleDbProvider
    {
        /// <summary>
        /// These three are set together from one assembly by the constructor, and both factory
        /// methods below depend on them.
        /// </summary>
        Type connection;
        Type command;
        Type dataAdapter;

        protected abstract Collection<OLEDBProviderDefinition> DynProviders { get; }

        public OleDbProvider()
        {
            Collection<string> errors = new Collection<string>();

            // Candidates are tried in list order. The first whose assembly loads wins, and the
            // return skips the error report. An empty list goes straight to the exception, which
            // then holds only its header line.
            foreach (var p in DynProviders)
            {
                try
                {
                    Assembly x = Assembly.Load(p.DllName);
                    connection = x.GetType(p.ConnectionTypeName);
                    command = x.GetType(p.CommandTypeName);
                    dataAdapter = x.GetType(p.DataAdapterTypeName);
                    return;
                }
                catch
                {
                    // After a failed load, the PATH search only decides which of the two messages
                    // is recorded.
                    string pf = FileUtils.FindInPath(p.DllFileName);
                    if (pf != null)
                        errors.Add(p.DllFileName + ". It was found in \"" + pf + "\" but could not be loaded. It must be a 32 bits dll and all dependencies must be accessible.");
                    else
                        errors.Add(p.DllFileName + ". It was not found in PATH.");
                }
            }

            StringBuilder sb = new StringBuilder("Could not load any of the following .Net providers:\n");
            foreach (var e in errors)
                sb.AppendLine("-  " + e);
            throw new System.Exception(sb.ToString());
        }

        public IDbConnection GetDbConnection()
        {
            return (IDbConnection)connection.GetConstructor(Type.EmptyTypes).Invoke(new object[] { });
        }

        public IDataAdapter GetDbDataAdapter(IDbCommand command)
        {
            // This uses the adapter constructor that takes the bound command type, so the command
            // passed in must be of that provider's command type.
            return (IDataAdapter)dataAdapter.GetConstructor(new Type[] { this.command }).Invoke(new object[] { command });
        }
    }

    public class OLEDBProviderDefinition
    {
        public readonly string DllName;
        public readonly string DllFileName;
        public readonly string ConnectionTypeName;
        public readonly string CommandTypeName;
        public readonly string DataAdapterTypeName;

        public OLEDBProviderDefinition(string name, string connectionName, string commandName, string adapterName)
        {
            DllName = name;
            // The file name is used only for the PATH search on failure. For example, name "Foo"
            // gives "Foo.dll".
            DllFileName = name + ".dll";
            ConnectionTypeName = connectionName;
            CommandTypeName = commandName;
            DataAdapterTypeName = adapterName;
        }
    }
}
