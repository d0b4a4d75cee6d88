/*
 * Builds a throwaway knowledge base for the tests: a uniquely named temporary folder holding one
 * version with a NETSQLServer environment, whose target model gets a SQL Server data store named
 * Default, and then opens it. The assembly attribute runs the tests one at a time, which matters
 * because they share static state such as CommonServices.Output and Context.
 */
using System;
using System.IO;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.ModelParts;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Audit.Tests
{
    /// <summary>A small knowledge base in a temporary folder, opened in the host stand-in.</summary>
    static class TestKb
    {
        public static KnowledgeBase Create(string name = "TestKB")
        {
            // The GUID suffix stops repeated calls with the same name from colliding in the temp
            // folder.
            string folder = Path.Combine(Path.GetTempPath(), "audit-tests", name + "-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var kb = new KnowledgeBase(folder, name);
            var target = kb.AddVersion(name, null).AddEnvironment("NETSQLServer").TargetModel;
            target.Parts.Get<DataStoresPart>().DataStores.Add(new GxDataStore(target, "Default", (int)DbmsType.SqlServer));
            kb.Open();
            return kb;
        }
    }
}
