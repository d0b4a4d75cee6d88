/*
 * Converts between description expressions of the form "=Name.Title", "=Name.ColumnTitle" or
 * "=Name.ContextualTitle" and the attribute text they stand for, and chooses which of the three
 * kinds an attribute should use. Parsing goes through the compiled regex and
 * GetDynamicDescriptionInformation, which looks the name up in the model. The string overload of
 * GetDescriptionValue then reads the matching property. The GetAttributeTitleType overloads pick a
 * kind from a transaction, its structure entry and the isTitle flag, and the expression and text
 * builders turn that kind into a string. The compiled regex is the only state the class holds.
 */
using System;
using System.Text.RegularExpressions;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
namespace LanviRa.Utils
{
    public class DynamicDescriptionResolver
    {
        /// <summary>
        /// The pattern anchors the whole string: a leading "=", a name starting with a letter, a
        /// dot, and one of three property names, in any case. For example,
        /// "=CustomerName.columntitle" matches with group 1 "CustomerName" and group 2
        /// "columntitle", while a trailing space makes the match fail.
        /// </summary>
        private static readonly Regex DynamicDescriptionRegexp =
            new Regex("^=([A-Za-z][A-Za-z0-9_]*)\\.(Title|ColumnTitle|ContextualTitle)$",
                RegexOptions.IgnoreCase);

        #region Attribute GxObject's Description Resolver

        /// <summary>
        /// This method Determine if the following string is a Dynamic Descrption
        /// </summary>
        /// <param name="description">The description from Attribute or another GxObject </param>
        /// <param name="model">The model</param>
        /// <returns>boolean</returns>
        private static bool IsDynamicDescription(string description, KBModel model)
        {
            // True only when the text matches the pattern and the model returns an attribute for
            // the captured name.
            return GetDynamicDescriptionInformation(description, model).Item1;
        }

        /// <summary>
        /// Get the value of the given description type of the attribute
        /// </summary>
        /// <param name="att">The attribute</param>
        /// <param name="descriptionType">String that represent the type of the Description</param>
        /// <returns>the description text, or null if the type is not known</returns>
        public static string GetDescriptionValue(Jalnora.Genexus.Common.Objects.Attribute att, string descriptionType)
        {

            // These comparisons ignore case, as the regex does, so a type captured as
            // "columntitle" still selects ColumnTitle. Any other value, including null, falls
            // through to null.
            if (string.Equals(descriptionType, "Title", StringComparison.InvariantCultureIgnoreCase))
            {
                return att.Title;
            }
            else if (string.Equals(descriptionType, "ColumnTitle", StringComparison.InvariantCultureIgnoreCase))
            {
                return att.ColumnTitle;
            }
            else if (string.Equals(descriptionType, "ContextualTitle", StringComparison.InvariantCultureIgnoreCase))
            {
                return att.ContextualTitleProperty;
            }
            return null;
        }

        /// <summary>
        /// Get the description of the transaction attribute from a string in dynamic mode
        /// </summary>
        /// <param name="relatedTransaction"></param>
        /// <param name="attribute"></param>
        /// <param name="isTitle"></param>
        /// <returns>the string value of the attribute description</returns>
        public static string GetDescriptionValue(Transaction relatedTransaction, Jalnora.Genexus.Common.Objects.Attribute attribute, bool isTitle)
        {
            // Without a transaction, the attribute's standard Title or ColumnTitle is used, chosen
            // by isTitle.
            if (relatedTransaction != null)
            {
                TransactionAttribute trnAtt = ((TransactionAttribute)relatedTransaction.Structure.GetAttribute(attribute));
                // An entry that is absent, inferred or a foreign key falls back to Title or
                // ColumnTitle. Any other entry gets the contextual title whatever isTitle says.
                if (trnAtt == null || trnAtt.IsInferred || trnAtt.IsForeignKey)
                {
                    return GetAttribteStandardDescriptionValue(attribute, isTitle);
                }
                return attribute.ContextualTitleProperty;
            }
            return GetAttribteStandardDescriptionValue(attribute, isTitle);
        }

        /// <summary>
        /// Get the description of a description of an GxObjetct from a string in dynamic mode
        /// </summary>
        /// <param name="description"></param>
        /// <param name="model"></param>
        /// <returns>the string value of the attribute description</returns>
        public static string GetDescriptionValue(string description, KBModel model)
        {
            Jalnora.Genexus.Common.Objects.Attribute att;
            string descriptionType = string.Empty;
            bool isDynamicDescription;

            (isDynamicDescription, att, descriptionType) = GetDynamicDescriptionInformation(description, model);

            if (!isDynamicDescription)
            {
                att = null;
            }

            // Plain text such as "Total", or an expression whose attribute cannot be found, is
            // returned unchanged.
            if (att != null)
            {
                return GetDescriptionValue(att, descriptionType);
            }
            return description;
        }
        private static string GetAttribteStandardDescriptionValue(Jalnora.Genexus.Common.Objects.Attribute attribute, bool isTitle)
        {
            return isTitle ? attribute.Title : attribute.ColumnTitle;
        }

        private static Tuple<bool, Jalnora.Genexus.Common.Objects.Attribute, string> GetDynamicDescriptionInformation(string description, KBModel model)
        {
            if (description != null)
            {
                Match m = DynamicDescriptionRegexp.Match(description);
                // This pattern always yields three groups (the whole match plus two captures), so
                // a successful match also passes the count check.
                if (m.Success && m.Groups.Count == 3)
                {
                    string attributeName = m.Groups[1].Value;
                    String descriptionType = m.Groups[2].Value;
                    // If the lookup returns no attribute, the method gives the same false result
                    // as a text that does not match.
                    Jalnora.Genexus.Common.Objects.Attribute attribute = Jalnora.Genexus.Common.Objects.Attribute.Get(model, attributeName);
                    if (attribute != null)
                    {
                        return Tuple.Create(true, attribute, descriptionType);
                    }
                }
            }
            // The false result carries a null attribute and a null type, so callers must check the
            // flag or the attribute before using the type.
            return Tuple.Create(false, (Jalnora.Genexus.Common.Objects.Attribute) null, (String) null);
        }

        #endregion

        #region Transactioned Attributes Description

        /// <summary>
        /// Returns the expression, not the resolved text. A local entry yields
        /// "=Name.ContextualTitle"; otherwise Title or ColumnTitle is chosen by isTitle.
        /// </summary>
        public static string GetAttributeDescription(TransactionAttribute trnAtt, bool isTitle)
        {
            return GetAttributeTitleExpression(GetAttributeTitleType(trnAtt, isTitle), trnAtt.Attribute);
        }

        public static string GetAttributeDescription(Jalnora.Genexus.Common.Objects.Transaction trn, Jalnora.Genexus.Common.Objects.Attribute att, bool isTitle)
        {
            return GetAttributeTitleExpression(GetAttributeTitleType(trn, att, isTitle), att);
        }
        #endregion

        #region Attribute descriptions from Macro calls in RTF grids and spreadsheets

        /// <summary>
        /// Makes the same kind choice as GetAttributeDescription, but returns the property's
        /// current text instead of an expression.
        /// </summary>
        public static string GetAttributeTitleText(Jalnora.Genexus.Common.Objects.Transaction trn, Jalnora.Genexus.Common.Objects.Attribute att, bool isTitle)
        {
            return GetAttributeTitleText(GetAttributeTitleType(trn, att, isTitle), att);
        }

        private static string GetAttributeTitleText(AttributeTitleTypes titleType, Jalnora.Genexus.Common.Objects.Attribute att)
        {
            switch (titleType)
            {
                case AttributeTitleTypes.Title:
                    return att.Title;
                case AttributeTitleTypes.ContextualTitle:
                    return att.ContextualTitleProperty;
                case AttributeTitleTypes.ColumnTitle:
                    return att.ColumnTitle;
                default:
                    // The Empty kind, produced for a null attribute, gives an empty string.
                    return string.Empty;
            }
        }

        private static string GetAttributeTitleExpression(AttributeTitleTypes titleType, Jalnora.Genexus.Common.Objects.Attribute att)
        {
            switch (titleType)
            {
                case AttributeTitleTypes.Title:
                    // The output has exactly the shape the regex accepts, so
                    // GetDescriptionValue(string, model) can resolve it back while the attribute
                    // exists in the model.
                    return "=" + att.Name + ".Title";
                case AttributeTitleTypes.ContextualTitle:
                    return "=" + att.Name + ".ContextualTitle";
                case AttributeTitleTypes.ColumnTitle:
                    return "=" + att.Name + ".ColumnTitle";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Empty marks the case where no attribute was supplied.
        /// </summary>
        public enum AttributeTitleTypes
        {
            Empty,
            Title,
            ContextualTitle,
            ColumnTitle
        }

        /// <summary>
        /// If the attribute is in the transaction's structure, the entry's local flag decides the
        /// kind. Otherwise, or when either argument is null, only the attribute and isTitle decide.
        /// </summary>
        public static AttributeTitleTypes GetAttributeTitleType(Jalnora.Genexus.Common.Objects.Transaction trn, Jalnora.Genexus.Common.Objects.Attribute att, bool isTitle)
        {
            if (trn != null && att != null)
            {
                TransactionAttribute trnAtt = (TransactionAttribute)trn.Structure.GetAttribute(att);
                if (trnAtt != null)
                {
                    return GetAttributeTitleType(trnAtt, isTitle);
                }
            }
            return GetAttributeTitleType(att, isTitle);
        }

        public static AttributeTitleTypes GetAttributeTitleType(TransactionAttribute trnAtt, bool isTitle)
        {
            // A local entry uses the contextual title regardless of isTitle. This differs from
            // GetDescriptionValue(Transaction, ...), which tests IsInferred and IsForeignKey
            // instead.
            if (trnAtt.IsLocal)
            {
                return AttributeTitleTypes.ContextualTitle;
            }
            else
            {
                return GetAttributeTitleType(trnAtt.Attribute, isTitle);
            }
        }

        public static AttributeTitleTypes GetAttributeTitleType(Jalnora.Genexus.Common.Objects.Attribute att, bool isTitle)
        {
            // A null attribute yields Empty, which the builders turn into an empty string.
            if (att == null)
            {
                return AttributeTitleTypes.Empty;
            }
            if (isTitle)
            {
                return AttributeTitleTypes.Title;
            }
            else
            {
                return AttributeTitleTypes.ColumnTitle;
            }
        }

        #endregion

        #region variable descriptions 
        /// <summary>
        /// Only variables based on an attribute get a description expression. Any other base
        /// object, including null, returns null.
        /// </summary>
        public static string GetVariableDescription(Jalnora.Genexus.Common.Objects.Transaction trn, KBObject basedOn, bool isTitle)
        {
            if (basedOn is Jalnora.Genexus.Common.Objects.Attribute)
            {
                return GetAttributeDescription(trn, basedOn as Jalnora.Genexus.Common.Objects.Attribute, isTitle);
            }
            return null;
        }
        #endregion
    }


}
