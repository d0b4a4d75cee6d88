/*
 * Tests the audit properties as the host's property grid queries them: a condition's visibility,
 * the validity of a trigger name structure, and the roles offered. Each test takes the Customer
 * transaction from the PostgreSQL sample host and goes through the property definitions.
 */
using System.Linq;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.TALTALIN.Packages.Audit;
using Xunit;
using Settings = Jalnora.TALTALINAudit.Entities.Settings;

namespace Audit.Tests
{
    /// <summary>The audit properties as the host's property grid asks for them: defaults, visibility, validity, values.</summary>
    public class PropertyTests
    {
        static Transaction Customer(out RunHost.Host host)
        {
            host = TriggerTests.Run("PostgreSQL", "sampledb");
            return (Transaction)KBObject.Get(host.KB.DesignModel, ObjClass.Transaction, new QualifiedName("Customer"));
        }

        [Fact]
        public void AConditionIsHiddenWhileItsOperationIsOff()
        {
            Transaction customer = Customer(out _);
            PropDefinition condition = customer.GetPropertyDefinition(AuditDeleteConditionProperty.Instance.Name);
            // Delete auditing starts on, so its condition shows; turning it off must hide the
            // condition.
            Assert.True(condition.IsVisible(customer));

            AuditDeleteProperty.Instance.SetValue(customer, false);

            Assert.False(condition.IsVisible(customer));
        }

        [Fact]
        public void AnEmptyTriggerNameStructureIsNotValid()
        {
            Customer(out var host);
            Settings settings = Settings.Get(host.KB.DesignModel);
            PropDefinition structure = settings.GetPropertyDefinition("InsertTriggerNameStructure");

            // An empty structure is refused, while the <Table> placeholder followed by a suffix is
            // accepted.
            Assert.False(structure.IsValid(settings, ""));
            Assert.True(structure.IsValid(settings, "<Table>Ins"));
        }

        [Fact]
        public void TheAuditRolesOfferedFollowTheActivityLogRole()
        {
            Customer(out var host);
            Settings settings = Settings.Get(host.KB.DesignModel);
            // Single requires exactly one values resolver on the role property.
            var values = settings.GetPropertyDefinition(KnowledgeBaseRoleProperty.Instance.Name).Resolvers.OfType<IValuesResolver>().Single();

            ActivityLogKbRoleProperty.SetValueSilent(ActivityLogKnowledgebaseRole.Logged);

            // With the activity-log role Logged, only None and Audited are offered, not Analyzer.
            Assert.Equal(new[] { "None", "Audited" }, values.GetValues(settings).Select(v => v.Name));
        }
    }
}
