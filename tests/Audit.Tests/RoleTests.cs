/*
 * Tests the tasks that set the audit and activity-log roles of a knowledge base, and the installs
 * they set off. Setting the audit role on a sample stripped of its data store and role creates the
 * TALTALINAudit data store with a warning, and imports the trigger procedure and a data view. An
 * unknown role is refused, and the role stays Audited. Setting the activity-log role imports its
 * objects in two logged steps and records version 8.0.
 */
using System;
using System.IO;
using System.Linq;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Genexus.Common;
using Jalnora.TALTALIN.Packages.Audit;
using Xunit;
using Settings = Jalnora.TALTALINAudit.Entities.Settings;

namespace Audit.Tests
{
    /// <summary>The knowledge-base roles and the installs that setting them queues.</summary>
    public class RoleTests
    {
        static OutputService Output => (OutputService)CommonServices.Output;

        [Fact]
        public void SettingTheAuditRoleCreatesTheAuditDataStoreAndImportsTheObjects()
        {
            // The role property is removed from the text as well, so the task sets Audited rather
            // than the sample.
            var host = RunHostTests.Start(text => RunHostTests.WithoutAuditDataStore(text).Replace("<Property name=\"TALTALINAuditKbRole\">Audited</Property>", ""),
                "task:SetAuditKnowledgeBaseRole Role=Audited");

            Assert.Equal(AuditKnowledgebaseRole.Audited, KnowledgeBaseRoleProperty.Instance.GetValue(Settings.Get(host.KB.DesignModel)));
            Assert.NotNull(Context.AuditDatastore);
            Assert.Contains("warning: 'TALTALINAudit' datastore was created. Please edit its connection properties to assure connectivity.", Output.Lines);
            Assert.NotNull(LanviRa.Utils.CommonObjects.CreateAllTriggersMainProcedure.Get(host.KB.DesignModel));
            Assert.NotNull(KBObject.Get(host.KB.DesignModel, ObjClass.DataView, new QualifiedName("AuditTableDataView")));
        }

        [Fact]
        public void AValueThatIsNoRoleIsRefusedByTheTask()
        {
            var console = new StringWriter();
            TextWriter previous = Console.Out;
            Console.SetOut(console);
            // The refusal goes to the console, which is captured here and restored in finally.
            try { TriggerTests.Run("PostgreSQL", "sampledb", "task:SetAuditKnowledgeBaseRole Role=Nobody"); }
            finally { Console.SetOut(previous); }

            Assert.Contains("task SetAuditKnowledgeBaseRole: the \"Role\" parameter was refused: Requested value 'Nobody' was not found.", console.ToString());
            Assert.Equal(AuditKnowledgebaseRole.Audited, KnowledgeBaseRoleProperty.GetValue());
        }

        /// <summary>Also on a knowledge base with no settings object yet: the save waits for the install, which records the version.</summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SettingTheActivityLogRoleImportsItsObjectsInTwoSteps(bool noSettingsYet)
        {
            // With noSettingsYet, every Settings element is removed, so the task runs on a
            // knowledge base that has no settings object.
            var host = RunHostTests.Start(text => noSettingsYet ? System.Text.RegularExpressions.Regex.Replace(text, "<Settings .*?</Settings>", "", System.Text.RegularExpressions.RegexOptions.Singleline) : text,
                "task:SetActivityLogKnowledgeBaseRole Role=Logged");

            Assert.Equal("8.0", K2BAuditVersionProperty.GetValue());
            Assert.Contains("Import K2B Activity Log basic objects (A) ended successfully", Output.Lines);
            Assert.Contains("Import K2B Activity Log basic objects (B) ended successfully", Output.Lines);
            Assert.True(InstallActivityLog.ActivityLogKeyObjects.All(o => o.Get(host.KB.DesignModel) != null));
            Assert.Equal(ActivityLogKnowledgebaseRole.Logged, ActivityLogKbRoleProperty.GetValue());
        }
    }
}
