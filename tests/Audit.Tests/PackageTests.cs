using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.Structure;
using Jalnora.TALTALIN.Packages.Audit;
using Xunit;

namespace Audit.Tests
{
    /// <summary>The audit package as the host loads it.</summary>
    public class PackageTests
    {
        [Fact]
        public void InitializeRegistersTheSettingsTypeAndTheAuditPropertyDefinitions()
        {
            new Package().Initialize(null);
            var kb = TestKb.Create();
            var model = kb.DesignModel;

            Assert.Equal("Settings", KBObjectDescriptor.Get(Constants.AuditSettingsGUID).Name);
            var transaction = new Transaction(model) { Name = "Customer" };
            Assert.NotNull(transaction.GetPropertyDefinition(HasAuditProperty.Instance.Name));
            Assert.NotNull(transaction.GetPropertyDefinition(AuditDeleteConditionProperty.Instance.Name));
            Assert.NotNull(new Table(model).GetPropertyDefinition(InsertTriggerNameProperty.Instance.Name));
            Assert.NotNull(new Procedure(model).GetPropertyDefinition(AssociatedTableProperty.Instance.Name));
            var attribute = new TransactionAttribute(new TransactionLevel(transaction.Structure, "Customer"), new Attribute(model) { Name = "CustomerId" });
            Assert.NotNull(attribute.Properties.GetPropertyDefinition(AuditAttributeProperty.Instance.Name));
        }
    }
}
