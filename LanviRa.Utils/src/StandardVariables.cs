/*
 * Holds shared variable definitions, each pairing a variable name with a datatype string, plus
 * plain name constants. The attribute-value item also yields dotted member paths.
 * GetAttributeValueItemDefinition can take its item datatype from the model instead of the fixed
 * one.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;

namespace LanviRa.Utils
{
    public static class StandardVariables
    {
        /// <summary>
        /// Message's datatype is written as a member of the Messages type.
        /// </summary>
        public static readonly VariableDefinition Messages = new VariableDefinition("Messages", "Messages, GeneXus.Common");
        public static readonly VariableDefinition Message = new VariableDefinition("Message", "Messages.Message, GeneXus.Common");

        public const string AttributeValueId = "ActivityLogProperties";
        public static readonly VariableDefinition AttributeValue = new VariableDefinition(AttributeValueId, "TALTALINAttributeValue");

        public const string AttributeValueItemId = "ActivityLogProperty";
        public static readonly VariableDefinition AttributeValueItem = new VariableDefinition(AttributeValueItemId, "TALTALINAttributeValue.Item");

        /// <summary>
        /// These build paths such as "ActivityLogProperty.AttributeName" from the item variable's
        /// name.
        /// </summary>
        public static readonly string AttributeValueItem_Name = AttributeValueItem.Name + ".AttributeName";
        public static readonly string AttributeValueItem_Value = AttributeValueItem.Name + ".AttributeValue";

        /// <summary>
        /// Prefers the item name actually declared on the TALTALINAttributeValue SDT in the model.
        /// If the SDT is missing or its root has no collection item name, it falls back to the
        /// fixed "TALTALINAttributeValue.Item".
        /// </summary>
        public static string GetAttributeValueItemDefinition(KBModel model)
        {
            SDT sdt = SDT.Get(model, new QualifiedName("TALTALINAttributeValue"));
            if (sdt != null)
            {
                // Only the root level's collection item name is read. Nested levels are not
                // inspected.
                Jalnora.Genexus.Common.Parts.SDT.SDTLevel level = sdt.SDTStructure.Root;
                // A null or empty item name falls through to the fixed datatype. A declared name
                // such as "Entry" would give "TALTALINAttributeValue.Entry".
                if (!string.IsNullOrEmpty(level.CollectionItemName))
                {
                    return "TALTALINAttributeValue." + level.CollectionItemName;
                }
            }
            // This is the same string passed to AttributeValueItem, so both give one datatype when
            // the model supplies no item name.
            return AttributeValueItem.Datatype;
        }

        public const string ActivityId = "Activity";
        public static readonly VariableDefinition Activity = new VariableDefinition(ActivityId, "TALTALINActivity");

        /// <summary>
        /// These are bare names with no datatype attached, unlike the VariableDefinition fields
        /// above.
        /// </summary>
        public const string SelectedRow = "SelectedRow";
        public const string SelectedRows = "SelectedRows";
        public const string Guid = "Guid";
        public const string OutFile = "OutFile";
        public const string Session = "Session";
        public const string Uri = "Uri";
    }

    // ReSharper restore InconsistentNaming
}
