/*
 * Tests audit conditions on transactions: saving checks them, and each supported DBMS turns them
 * into SQL. A valid condition is saved with a semicolon appended. A faulty one makes Save throw a
 * ValidationException, whose errors name the fault. Conversion drops the conditions on attributes
 * the transaction does not audit. When more than one condition remains, each is wrapped in
 * parentheses and they are joined with AND.
 */
using System.Linq;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.TALTALIN.Packages.Audit;
using Xunit;

namespace Audit.Tests
{
    /// <summary>Audit conditions: checked when a transaction is saved, and turned into each DBMS's SQL.</summary>
    public class ConditionTests
    {
        static Transaction Transaction(string name)
        {
            var host = RunHostTests.Start(null);
            return (Transaction)KBObject.Get(host.KB.DesignModel, ObjClass.Transaction, new QualifiedName(name));
        }

        [Fact]
        public void AValidConditionIsSavedWithItsSemicolon()
        {
            Transaction customer = Transaction("Customer");
            AuditUpdateConditionProperty.Instance.SetValue(customer, "(new(CustomerName) <> old(CustomerName) or CustomerId > 10) and not CustomerName = \"X\"");

            customer.Save();

            Assert.Equal("(new(CustomerName) <> old(CustomerName) or CustomerId > 10) and not CustomerName = \"X\";", AuditUpdateConditionProperty.Instance.GetValue(customer));
        }

        /// <summary>
        /// Rows: an incomplete expression, an attribute outside the transaction's tables, and new()
        /// used in an insert condition.
        /// </summary>
        [Theory]
        [InlineData("CustomerName = ", "value is not a valid condition")]
        [InlineData("ProductName = \"A\"", "must be present in one of the tables associated to the transaction")]
        [InlineData("new(CustomerName) = \"A\"", "Use of \"Old\" or \"New\" in 'AuditInsertCondition' property is not allowed")]
        public void AFaultyConditionRefusesTheSave(string condition, string message)
        {
            Transaction customer = Transaction("Customer");
            AuditInsertConditionProperty.Instance.SetValue(customer, condition);

            var refused = Assert.Throws<ValidationException>(() => customer.Save());

            Assert.Contains(refused.Messages.OfType<OutputError>(), m => m.Text.Contains(message));
        }

        [Theory]
        [InlineData("PostgreSQL", "NOT NEW.InvoiceLineAmount >= 10 AND (OLD.InvoiceId = 2 OR NEW.InvoiceLineId = true) AND NEW.InvoiceLineAmount")]
        [InlineData("MySQL", "NOT NEW.InvoiceLineAmount >= 10 AND (OLD.InvoiceId = 2 OR NEW.InvoiceLineId = true) AND NEW.InvoiceLineAmount = 1")]
        [InlineData("SqlServer", "NOT @InvoiceLineAmount >= 10 AND (@oldInvoiceId = 2 OR @InvoiceLineId = 1) AND @InvoiceLineAmount = 1")]
        public void AConditionTurnsIntoTheSqlOfEachDbmsWithoutTheConditionsOnNotAuditedAttributes(string dbms, string sql)
        {
            Transaction invoiceLine = Transaction("InvoiceLine");
            AuditDBMS platform = Constants.SupportedPlatforms.First(p => p.Name == dbms);
            AuditUpdateConditionProperty.Instance.SetValue(invoiceLine, "not InvoiceLineAmount >= 10 and (old(InvoiceId) = 2 or InvoiceLineId = true) and InvoiceLineAmount; ProductId = 7;");

            // The auditable attributes come from the root level's table, and any condition that
            // names another attribute is left out.
            string converted = platform.GetConditions(invoiceLine, Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.UPD, TALTALINAuditHelpers.GetAuditableAttributes(invoiceLine, invoiceLine.Structure.Root.AssociatedTable));

            Assert.Equal(sql, converted);
        }

        [Fact]
        public void SeveralConditionsAreEachKeptInParenthesesSoADisjunctionDoesNotBindToItsNeighbour()
        {
            Transaction customer = Transaction("Customer");
            AuditUpdateConditionProperty.Instance.SetValue(customer, "CustomerId = 1 or CustomerId = 2; CustomerName = \"A\";");

            string converted = Constants.SupportedPlatforms.First(p => p.Name == "PostgreSQL").GetConditions(customer, Constants.AUDIT_PROC_DBMS_OPERATION_VALUES.UPD, TALTALINAuditHelpers.GetAuditableAttributes(customer, customer.Structure.Root.AssociatedTable));

            // Without the parentheses this would read id = 1 OR id = 2 AND name = 'A'; AND binds
            // first there, so the name test would only go with the second id.
            Assert.Equal("(NEW.CustomerId = 1 OR NEW.CustomerId = 2) AND (NEW.CustomerName = 'A')", converted);
        }
    }
}
