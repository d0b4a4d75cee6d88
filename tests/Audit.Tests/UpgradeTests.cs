/*
 * Runs the host on copies of the sample knowledge base whose stored K2BAuditVersion is rewritten,
 * optionally with an old K2BAuditSettings object inserted before the Settings object. The tests
 * then check upgrade and migration through the output lines and the resulting settings. Start
 * passes dialog answers and actions through RunHostTests.Start, which clears the output first, so
 * each test sees only its own lines.
 */
using System.Linq;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.TALTALIN.Packages.Audit;
using Xunit;
using Settings = Jalnora.TALTALINAudit.Entities.Settings;

namespace Audit.Tests
{
    /// <summary>Upgrading a knowledge base audited with an older version, and migrating its old settings.</summary>
    public class UpgradeTests
    {
        static OutputService Output => (OutputService)CommonServices.Output;

        /// <summary>
        /// Both Replace calls depend on the exact text of the sample kb.xml, including the 8.0
        /// version and the six-space indent. If either text is not found, the knowledge base is
        /// used unchanged.
        /// </summary>
        static RunHost.Host Start(string version, string oldSettings = "", params string[] answers)
        {
            // Opened in the IDE, as a new process would: no task of an earlier test has run under MSBuild.
            LanviRa.Utils.Context.IsRunningMsBuild = false;
            return RunHostTests.Start(text => text.Replace("<Property name=\"K2BAuditVersion\">8.0</Property>", "<Property name=\"K2BAuditVersion\">" + version + "</Property>")
                .Replace("      <Settings name=\"Settings\" description=\"Audit settings\">", oldSettings + "      <Settings name=\"Settings\" description=\"Audit settings\">"), answers);
        }

        [Theory]
        [InlineData("task:UpgradeAuditVersion")]
        [InlineData("command:UpgradeTALTALINAudit")]
        public void AnOlderVersionIsUpgradedOnceToTheCurrentOne(string action)
        {
            // The action runs twice. Assert.Single on the success line shows that the second run
            // does nothing once the version is current.
            var host = Start("6.0", "", action, action);

            Assert.Single(Output.Lines, "Upgrading K2B Audit basic objects from version 6.0. ended successfully");
            Assert.Equal("8.0", K2BAuditVersionProperty.Instance.GetValue(Settings.Get(host.KB.DesignModel)));
            Assert.False(Settings.Get(host.KB.DesignModel).NeedsUpgrade);
        }

        [Fact]
        public void TheSettingsAreNotSavedWhileAnUpgradeIsPending()
        {
            var host = Start("6.3");
            Settings settings = Settings.Get(host.KB.DesignModel);
            ExecuteCreateTriggersCodeProperty.Instance.SetValue(settings, true);

            settings.Save();

            Assert.Contains("warning: Audit settings not saved. Version migration or upgrade is pending", Output.Lines);
            Assert.True(settings.Dirty);
        }

        [Fact]
        public void OpeningWithTheMigrationPromptAnsweredOkCopiesTheOldSettingsIntoTheSettingsObject()
        {
            // The inserted old settings carry an escaped Ins<Table> value, and the OK answers the
            // migration prompt. The test expects the value to be copied unescaped and the old
            // object to be deleted.
            var host = Start("8.0", "<Settings name=\"K2BAuditSettings\"><Properties><Property name=\"PostgreSQLSupport\">True</Property>"
                + "<Property name=\"InsertTriggerNameStructure\">Ins&lt;Table&gt;</Property></Properties></Settings>", "OK");

            Assert.Equal("Ins<Table>", Settings.Get(host.KB.DesignModel).GetPropertyValue<string>("InsertTriggerNameStructure"));
            Assert.Null(KBObject.Get(host.KB.DesignModel, LanviRa.Utils.Constants.AuditSettingsGUID, new QualifiedName("K2BAuditSettings")));
            Assert.Contains("TALTALIN Audit convertion to version 8.0 ended successfully", Output.Lines);
            Assert.Contains("K2B Audit installation ended successfully", Output.Lines);
        }
    }
}
