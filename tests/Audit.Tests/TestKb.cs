using System;
using System.IO;
using Jalnora.Architecture.Common.Objects;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Audit.Tests
{
    /// <summary>A small knowledge base in a temporary folder, opened in the host stand-in.</summary>
    static class TestKb
    {
        public static KnowledgeBase Create(string name = "TestKB")
        {
            string folder = Path.Combine(Path.GetTempPath(), "audit-tests", name + "-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var kb = new KnowledgeBase(folder, name);
            kb.AddVersion(name, null).AddEnvironment("NETSQLServer");
            kb.Open();
            return kb;
        }
    }
}
