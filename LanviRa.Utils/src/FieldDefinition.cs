/*
 * Describes one field of a data structure and keeps its type in one of three forms: a free type
 * string, a reference to a model Domain or Attribute, or a database type with precision and scale.
 * Only Name, Description and Type take part in XML serialization. Type folds the other fields into
 * one string when written, and splits a "dom:" or "att:" prefix back into a model lookup when
 * read. SetDatatype pushes the held type onto a typed model object, checking the sources in a
 * fixed order and reparsing only when the object's current type text differs. TypeToString renders
 * an object's type in the same text form.
 */
using System;
using System.Xml;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;

namespace LanviRa.Utils
{
    /// <summary>
    /// Defintion of a data structure field
    /// </summary>
    public partial class FieldDefinition
    {
        public enum DataTypes
        {
            Numeric,
            Character,
            VarChar,
            Boolean,
            Messages,
            XMLReader,
            XMLWriter,
            WebSession,
            HttpResponse,
            File,
            ExcelDocument,
            Window
        }
        public enum BasedOnValue { Domain, Attribute}

        /// <summary>
        /// The typing fields are kept out of XML, and the Type property carries them as one string
        /// instead.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string Datatype;
        [System.Xml.Serialization.XmlIgnore]
        public eDBType? DbType;
        [System.Xml.Serialization.XmlIgnore]
        public int? Precision;
        [System.Xml.Serialization.XmlIgnore]
        public int? Scale;
        [System.Xml.Serialization.XmlIgnore]
        public string SdtType;
        [System.Xml.Serialization.XmlIgnore]
        public Jalnora.Genexus.Common.Objects.Domain Domain;
        [System.Xml.Serialization.XmlIgnore]
        public Jalnora.Genexus.Common.Objects.Attribute Attribute;
        [System.Xml.Serialization.XmlIgnore]
        public string KWMDefinition;

        private string m_Name;
        [System.Xml.Serialization.XmlAttribute]
        public virtual string Name
        {
            get { return this.m_Name; }
            set { this.m_Name = value; }
        }

        private string m_Description;
        [System.Xml.Serialization.XmlAttribute]
        public virtual string Description
        {
            get { return this.m_Description; }
            set { this.m_Description = value; }
        }

        [System.Xml.Serialization.XmlAttribute]
        public string Type
        {
            // Picks the first source that is set, in the order Datatype, Domain, Attribute,
            // SdtType, so a Datatype hides any Domain or Attribute also set. A Domain named Amount
            // alone gives "dom:Amount". DbType is not read here, so a field built only from an
            // eDBType reads back as null.
            get
            {
                if (Datatype != null)
                    return this.Datatype;
                else if (Domain != null)
                    return "dom:" + this.Domain.Name;
                else if (Attribute != null)
                    return "att:" + this.Attribute.Name;
                else if (SdtType != null)
                    return this.SdtType;
                else
                    return null;
            }
            set
            {
                // The prefix test ignores case, and the text after the four-character prefix is
                // the name looked up in Context.Model. Each branch sets one field and clears none.
                // Any value without a prefix goes to Datatype, never to SdtType. The value is
                // expected to be non-null, since StartsWith is called on it.
                if (value.StartsWith("dom:", StringComparison.InvariantCultureIgnoreCase)) //its a domain
                {
                    // For example, "dom:Amount" becomes Substring(4) "Amount", wrapped as a
                    // QualifiedName.
                    Domain = Jalnora.Genexus.Common.Objects.Domain.Get(Context.Model, new Jalnora.Architecture.Common.Objects.QualifiedName(value.Substring(4))); //remove "dom: from typename
                }
                else if (value.StartsWith("att:", StringComparison.InvariantCultureIgnoreCase)) //its an attribute
                {
                    Attribute = Jalnora.Genexus.Common.Objects.Attribute.Get(Context.Model, value.Substring(4)); //remove "att: from typename
                }
                else //just a type name
                    this.Datatype = value;
            }
        }

        /// <summary>
        /// Parameterless constructor
        /// </summary>
        public FieldDefinition() : this(String.Empty) { }


        /// <summary>
        /// Constructs a field with a name.
        /// </summary>
        /// <param name="Name"></param>
        public FieldDefinition(String Name)
        {
            // NUMERIC is the fallback that SetDatatype uses only when no Datatype, Domain,
            // Attribute or SdtType applies.
            this.SetDefaultDatatype();

            this.Name = Name;
        }
        /// <summary>
        /// Constructs a field with name and data type.
        /// </summary>
        /// <param name="Name"></param>
        /// <param name="Datatype"></param>
        public FieldDefinition(String Name, String Datatype)
        {
            this.SetDefaultDatatype();

            this.Name = Name;
            this.Datatype = Datatype;
        }
        /// <summary>
        /// Constructs a field with name and data type.
        /// </summary>
        /// <param name="Name"></param>
        /// <param name="type"></param>
        public FieldDefinition(String Name, eDBType type)
        {
            this.SetDefaultDatatype();

            this.Name = Name;
            this.DbType = type;
        }
        /// <summary>
        /// Constructs a field with name and data type.
        /// </summary>
        /// <param name="Name"></param>
        /// <param name="type"></param>
        public FieldDefinition(String Name, eDBType type, int? precision, int? scale)
        {
            // Skips SetDefaultDatatype, since DbType is assigned right away.
            this.Name = Name;
            this.DbType = type;
            this.Precision = precision;
            this.Scale = scale;
        }
        /// <summary>
        /// Constructs a field with a name and data type.
        /// </summary>
        /// <param name="Name"></param>
        /// <param name="Datatype"></param>
        public FieldDefinition(String Name, DataTypes Datatype)
            : this(Name, Datatype.ToString())
        { }
        /// <summary>
        /// The concatenation uses the enum name, so (Character, 20) gives the Datatype
        /// "Character(20)".
        /// </summary>
        public FieldDefinition(String Name, DataTypes Datatype, int length)
            : this(Name, Datatype + "(" + length + ")")
        { }
        /// <summary>
        /// (Numeric, 10, 2) gives "Numeric(10.2)", the precision.scale form that SetDatatype also
        /// builds.
        /// </summary>
        public FieldDefinition(String Name, DataTypes Datatype, int precision, int scale)
            : this(Name, Datatype + "(" + precision + "." + scale + ")")
        { }
        public FieldDefinition(String name, BasedOnValue basedOn, String basedOnName)
        {
            this.SetDefaultDatatype();

            this.Name = name;
            // Goes through the Type setter, so the prefix chooses a Domain or an Attribute lookup
            // by name.
            this.Type = (basedOn == BasedOnValue.Domain ? "dom:" : "att:") + basedOnName;
            // UpdateSDT types an item from Datatype: the based-on object's name, as DataType.ParseInto reads it.
            this.Datatype = basedOnName;
        }

        /// <summary>
        /// The default type is a plain numeric, written as "NUMERIC(4.0)".
        /// </summary>
        private void SetDefaultDatatype()
        {
            this.DbType = eDBType.NUMERIC;
        }
        /// <summary>
        /// Constructs a field with name and attribute definition.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="att"></param>
        public FieldDefinition(String name, Jalnora.Genexus.Common.Objects.Attribute att)
        {
            this.SetDefaultDatatype();

            this.Name = name;
            this.Attribute = att;
        }
        /// <summary>
        /// Constructs a field with name and domain definition.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="dom"></param>
        public FieldDefinition(String name, Jalnora.Genexus.Common.Objects.Domain dom)
        {
            this.SetDefaultDatatype();

            this.Name = name;
            this.Domain = dom;
        }
        /// <summary>
        /// Applies this definition's data type to a typed field.
        /// </summary>
        /// <param name="field"></param>
        public bool SetDatatype(Jalnora.Common.Properties.PropertiesObject field)
        {
            // Returns false without any change when the field is not an ITypedObject.
            if (field is ITypedObject)
            {
                ITypedObject typed = (ITypedObject)field;

                // Datatype takes priority. When its text already matches the field's current type,
                // ignoring case, nothing is parsed; otherwise the result of ParseInto is returned.
                if (Datatype != null)
                {
                    if (Datatype.Equals(new DataType(typed).ToString(), StringComparison.InvariantCultureIgnoreCase))
                        return true;
                    else
                        return DataType.ParseInto(((Jalnora.Architecture.Common.Objects.IModelable)typed).Model, Datatype, typed);
                }

                // A Domain is used only when the field can hold one; otherwise control falls
                // through to the Attribute, SdtType and DbType checks. The assignment is skipped
                // when the same reference is already set.
                if (Domain != null && field is IDomainTypedObject)
                {
                    IDomainTypedObject dom = (IDomainTypedObject)field;

                    if (dom.DomainBasedOn != Domain)
                        dom.DomainBasedOn = Domain;
                    return true;
                }

                // Same pattern as the Domain branch, applied to fields that accept an attribute
                // base.
                if (Attribute != null && field is IAttributeTypedObject)
                {
                    IAttributeTypedObject att = (IAttributeTypedObject)field;

                    if (att.AttributeBasedOn != Attribute)
                        att.AttributeBasedOn = Attribute;
                    return true;
                }

                if (SdtType != null)
                {
                    if (SdtType.Equals(new DataType(typed).ToString(), StringComparison.InvariantCultureIgnoreCase))
                        return true;
                    else
                        return DataType.ParseInto(((Jalnora.Architecture.Common.Objects.IModelable)typed).Model, SdtType, typed);
                }

                // Built from DbType. Precision and scale apply only to CHARACTER, VARCHAR,
                // LONGVARCHAR and NUMERIC, so any other type is written bare.
                string description = DbType.ToString();

                if (DbType == eDBType.CHARACTER || DbType == eDBType.VARCHAR || DbType == eDBType.LONGVARCHAR || DbType == eDBType.NUMERIC)
                {
                    // Without Precision, NUMERIC falls back to "(4.0)" while the character types
                    // stay bare.
                    if (Precision.HasValue)
                    {
                        description += String.Format("({0}", Precision);
                        // A zero or missing Scale is dropped, except for NUMERIC, which always
                        // gets a decimal part. NUMERIC with Precision 10 and no Scale gives
                        // "NUMERIC(10.0)". CHARACTER with Precision 20 gives "CHARACTER(20)".
                        // VARCHAR with Precision 40 and Scale 2 gives "VARCHAR(40.2)".
                        if (Scale.HasValue && Scale != 0)
                            description += String.Format(".{0}", Scale);
                        else if (DbType == eDBType.NUMERIC)
                            description += ".0";
                        description += ")";
                    }
                    else if (DbType == eDBType.NUMERIC)
                        description += "(4.0)";
                }

                // The same compare-then-parse step as the earlier branches, so an unchanged type
                // is not reparsed.
                if (description.Equals(new DataType(typed).ToString(), StringComparison.InvariantCultureIgnoreCase))
                    return true;
                else
                    return DataType.ParseInto(((Jalnora.Architecture.Common.Objects.IModelable)typed).Model, description, typed);
            }
            return false;
        }

        /// <summary>
        /// Builds the text like SetDatatype does, but from the object's Type, Length and Decimals.
        /// It adds the length for any type whose Length is nonzero, not only the four types listed
        /// there. NUMERIC with Length 0 gives "NUMERIC(4.0)", and with Length 8 and Decimals 2 it
        /// gives "NUMERIC(8.2)".
        /// </summary>
        public static String TypeToString(ITypedObject type)
        {
            String dataTypeString = type.Type.ToString();

            if (type.Length != 0)
            {
                dataTypeString += String.Format("({0}", type.Length);
                if (type.Decimals != 0)
                    dataTypeString += String.Format(".{0}", type.Decimals);
                else if (type.Type == eDBType.NUMERIC)
                    dataTypeString += ".0";
                dataTypeString += ")";
            }
            else if (type.Type == eDBType.NUMERIC)
                dataTypeString += "(4.0)";
            return dataTypeString;
        }
    }
}
