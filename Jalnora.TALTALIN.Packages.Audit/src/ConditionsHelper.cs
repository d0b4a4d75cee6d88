/*
 * Checks a transaction's insert, update and delete audit conditions. Each condition string is
 * parsed into an ANTLR tree by the boolean-conditions lexer and parser. The tree is then walked to
 * collect the attribute names it references and to find Old or New markers. A condition passes
 * only if it parses, if each top-level statement's attributes all sit in one table of the
 * transaction's levels, and if Old or New appears only in the update condition.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Location;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Location;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Antlr.Runtime;
using Antlr.Runtime.Tree;
using System.Runtime.CompilerServices;

namespace Jalnora.TALTALIN.Packages.Audit
{
		public static class ConditionsHelper
    {
        /// <summary>
        /// Returns names in depth-first order, keeping duplicates; a tree with no attribute nodes
        /// gives an empty list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
				public static List<string> GetAttributeNamesInCondition(CommonTree tree)
        {
            List<string> ret = new List<string>();
            GetAttributeNamesInCondition_Recursive(tree, ret);
            return ret;
        }

        /// <summary>
        /// Attribute, New and Old nodes add their first child's text and are not descended further.
        /// Numeric and string literal nodes are skipped whole, so nothing inside them counts as a
        /// name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
				private static void GetAttributeNamesInCondition_Recursive(BaseTree tree, List<string> result)
        {
						if (tree.Text == "A_ATT" || tree.Text == "A_NEW" || tree.Text == "A_OLD")
            {
                result.Add(((CommonTree)tree.Children[0]).Text);
            }
            else
            {
								if (tree.Children != null && tree.Text != "V_NUM" && tree.Text != "V_STRING")
                {
										foreach (CommonTree t in tree.Children)
										{
											GetAttributeNamesInCondition_Recursive(t, result);
										}
                }
            }
        }

				/// <summary>
				/// Selects which audit condition is checked; only Update permits Old and New.
				/// </summary>
				private enum ConditionMode
        {
            Insert,
            Update,
            Delete
        };

        /// <summary>
        /// Update returns true at once without walking the tree. Otherwise the result is false if
        /// this node or any descendant is A_NEW or A_OLD; for example, an Insert condition holding
        /// A_OLD under a comparison yields false. Once ret is false, &amp;&amp; skips the remaining
        /// children.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
				private static bool ValidateOldAndNewInCondition(ConditionMode mode, BaseTree tree)
        {
            bool ret = false;
						if (mode == ConditionMode.Update)
						{
							return true;
						}
						else if (tree.Text == "A_NEW" || tree.Text == "A_OLD")
						{
							return false;
						}
						else
						{
							ret = true;
						}

						if (tree.Children != null)
            {
								foreach (CommonTree tree2 in tree.Children)
								{
									ret = ret && ValidateOldAndNewInCondition(mode, tree2);
								}
            }

            return ret;
        }

        /// <summary>
        /// Checks run in insert, update, delete order and stop at the first failure, so at most one
        /// error is added and later conditions are neither parsed nor given a trailing semicolon.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
				internal static bool Validate(Transaction trn, OutputMessages outputMessages)
        {
            return ValidateCondition(trn, AuditInsertProperty.Instance, AuditInsertConditionProperty.Instance, ConditionMode.Insert, outputMessages) &&
                ValidateCondition(trn, AuditUpdateProperty.Instance, AuditUpdateConditionProperty.Instance, ConditionMode.Update, outputMessages) &&
                ValidateCondition(trn, AuditDeleteProperty.Instance, AuditDeleteConditionProperty.Instance, ConditionMode.Delete, outputMessages);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
				private static bool ValidateCondition(Transaction trn, LanviRa.Utils.Property<bool> auditProperty, LanviRa.Utils.Property<string> auditConditionProperty, ConditionMode mode, OutputMessages outputMessages)
        {
            // A disabled audit kind passes without reading its condition.
            bool isAudit = auditProperty.GetValue(trn);
            if (!isAudit)
                return true;

            string condition = auditConditionProperty.GetValue(trn);
            // A null or empty condition also passes.
            if (!string.IsNullOrEmpty(condition))
            {
                if (!condition.EndsWith(";")) // For Antlr to parse the symbols and not asume EOF
                {
                    condition += ";";
                    // The completed text is written back, so validation also changes the stored
                    // property value.
                    auditConditionProperty.SetValue(trn, condition);
                }


                BooleanConditionsLexer lex = new BooleanConditionsLexer(new ANTLRInputStream(new MemoryStream(Encoding.Default.GetBytes(condition))));
                BooleanConditionsParser parser = new BooleanConditionsParser(new CommonTokenStream(lex));
                CommonTree t = parser.startProg().Tree;

                if (parser.NumberOfSyntaxErrors > 0)
                {
                    outputMessages.Add(
                    new OutputError(
                        "Property '" + auditConditionProperty.DisplayName + "' value is not a valid condition.",
                        new IPosition[] { new KBObjectPropertyPosition(trn, auditConditionProperty.Name) })
                    );

                    return false;
                }

                // Lazy sequence, re-evaluated for every child below; a level with no table counts
                // as holding every attribute.
                IEnumerable<Table> tables = trn.Structure.GetLevels().Select(level => (Table)level.AssociatedTable);

                // Each top-level statement is checked on its own, so different statements may use
                // different tables. Within one statement, though, all attributes must share a
                // table: a statement using X and Y fails if only table A has X and only table B
                // has Y.
                foreach (CommonTree child in ((BaseTree)t).Children)
                {
                    List<string> attNames = GetAttributeNamesInCondition(child);
                    if (tables.All(table => !TableContainsAllAttributes(table, attNames)))
                    {
                        outputMessages.Add(
                            new OutputError(
                                "All attributes referenced in '" + auditConditionProperty.DisplayName + "' property must be present in one of the tables associated to the transaction.",
                                new IPosition[] { new KBObjectPropertyPosition(trn, auditConditionProperty.Name) })
                            );
                        return false;
                    }
                }

                // Runs last, so syntax and attribute errors are reported first.
                if (!ValidateOldAndNewInCondition(mode, t))
                {
                    outputMessages.Add(
                        new OutputError(
                            "Use of \"Old\" or \"New\" in '" + auditConditionProperty.DisplayName + "' property is not allowed.",
                            new IPosition[] { new KBObjectPropertyPosition(trn, auditConditionProperty.Name) })
                        );
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A null table returns true. Otherwise every name must exactly match an attribute name in
        /// the table structure, and an empty name list gives true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
				private static bool TableContainsAllAttributes(Table tbl, List<string> attNames)
        {
            if (tbl == null)
                return true;

            return attNames.All(attName => ((TableStructurePart)((Table)tbl).TableStructure).Attributes.Any(att => att.Name == attName));
        }

    }
}
