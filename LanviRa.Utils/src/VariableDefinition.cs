/*
 * Describes a variable (name, collection flag, control type, description and data type) and writes
 * it into a VariablesPart. Add finds the target Variable by name without the leading ampersand,
 * creating and adding one if none matches. ToVariable then copies the definition onto it, changing
 * collection, control type and description only where they differ, and returns the result of
 * SetDatatype. When a freshly created variable gets false from that, an internal error is
 * reported.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Properties.ATT;
using System;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace LanviRa.Utils
{
    public partial class VariableDefinition : FieldDefinition
    {
        /// <summary>
        /// Raised by the ControlType setter. While false, ToVariable resets the variable's
        /// ControlType to its default, so the initial EditDescriptionList value is written only
        /// once this flag is true.
        /// </summary>
        public bool ControlTypeSet = false;
        private ControlType_Enum controlType = ControlType_Enum.EditDescriptionList;
        [XmlAttribute]
        public Boolean IsCollection;

        /// <summary>
        /// A base name "Total" is exposed here as "&amp;Total". NameNoAmp is what gets stored on
        /// the Variable and used for lookup.
        /// </summary>
        public override string Name => "&" + base.Name;

        public string NameNoAmp => base.Name;

        public ControlType_Enum ControlType
        {
            get => controlType;
            // Any assignment marks the type as set, even the default value, so it will then be
            // written explicitly rather than reset.
            set
            {
                ControlTypeSet = true;
                controlType = value;
            }
        }

        public VariableDefinition()
        {

        }

        public VariableDefinition(string Name) : base(Name)
        {
        }

        public VariableDefinition(string Name, ITypedObject obj) : base(Name, TypeToString(obj))
        {
        }

        public VariableDefinition(string Name, string DataType) : base(Name, DataType)
        {
        }


        public static VariableDefinition CreateFromKWMDefinition(string Name, string KWMDefinition)
        {
            // The object initializer runs after the name-only constructor, so KWMDefinition is
            // assigned with no data type passed to the base.
            return new VariableDefinition(Name) { KWMDefinition = KWMDefinition };
        }

        public static VariableDefinition CreateFromKWMDefAndITypedObject(string Name, string KWMDefinition, Jalnora.Genexus.Common.ITypedObject obj)
        {
            return new VariableDefinition(Name,obj) { KWMDefinition = KWMDefinition };
        }


        public VariableDefinition(string name, FieldDefinition.BasedOnValue basedOn, string basedOnName) : base(name, basedOn, basedOnName)
        {
        }

        public VariableDefinition(string Name, FieldDefinition.DataTypes Datatype) : base(Name, Datatype.ToString())
        {
        }

        public VariableDefinition(string Name, FieldDefinition.DataTypes Datatype, int length) : base(Name, Datatype, length)
        {
        }

        public VariableDefinition(string Name, FieldDefinition.DataTypes Datatype, int precision, int scale) : base(Name, Datatype, precision, scale)
        {
        }

        public VariableDefinition(string name, Jalnora.Genexus.Common.Objects.Attribute att) : base(name, att)
        {
        }

        public VariableDefinition(string name, Jalnora.Genexus.Common.Objects.Domain att) : base(name, att)
        {
        }

        public VariableDefinition(Jalnora.Genexus.Common.Objects.Attribute att) : base(att.Name, att)
        {
        }

        public VariableDefinition(string name, eDBType type) : base(name, type)
        {
        }

        public VariableDefinition(string name, eDBType type, int length) : base(name, type, length, null)
        {
        }

        public void AddTo(KBObject kbobject)
        {
            VariableDefinition.Add(kbobject.Parts.Get<VariablesPart>(), this);
        }

        public void AddTo(VariablesPart variables)
        {
            VariableDefinition.Add(variables, this);
        }

        public bool ToVariable(Variable var)
        {
            return VariableDefinition.ToVariable(this, var);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ToVariable(VariableDefinition variableDefinition, Variable @var)
        {
            // Always overwritten, so a case-only difference matched by GetByName ("total" vs
            // "Total") takes the definition's casing.
            var.Name = variableDefinition.NameNoAmp;
            if (var.IsCollection != variableDefinition.IsCollection)
            {
                var.IsCollection = variableDefinition.IsCollection;
            }
            if (variableDefinition.ControlTypeSet)
            {
                if (var.GetPropertyValue<ControlType_Enum>("ControlType") != variableDefinition.ControlType)
                {
                    var.SetPropertyValue("ControlType", variableDefinition.ControlType);
                }
            }
            else
            {
                // Without an explicit control type, any earlier custom value on the variable is
                // cleared back to its default.
                if (!var.IsPropertyDefault("ControlType"))
                {
                    var.ResetProperty("ControlType");
                }
            }
            // A null Description leaves the variable's existing text untouched, unlike an unset
            // ControlType, which is reset.
            if (variableDefinition.Description != null && var.Description != variableDefinition.Description)
            {
                var.Description = variableDefinition.Description;
            }

            // Whatever SetDatatype returns is this method's result, and Add reads false on a new
            // variable as an invalid data type.
            return variableDefinition.SetDatatype(var);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Add(VariablesPart variables, VariableDefinition variableDefinition)
        {
            Variable v = VariableDefinition.GetByName(variables, variableDefinition.NameNoAmp, out var added);

            bool Changed = VariableDefinition.ToVariable(variableDefinition, v);

            // Only newly created variables trigger the error; a false result for an existing one
            // is ignored. The new variable stays in the part either way.
            if (added && !Changed)
            {
                TALTALINOutput.InternalError($"Variable '{variableDefinition.Name}' has an invalid data type '{variableDefinition.Datatype}'.");
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Variable GetByName(VariablesPart variables, string name, out bool added)
        {
            // Both sides are lowercased, so "TOTAL" finds "Total". Find returns the first match if
            // several differ only by case.
            var v = variables.Variables.Find(x => x.Name.ToLower() == name.ToLower());
            if (v == null)
            {
                //create a variable for that task
                v = new Variable(variables);
                v.Name = name;
                // The variable joins the part before ToVariable fills in its properties, and added
                // tells the caller it was created here.
                variables.Add(v);
                added = true;
            }
            else { added = false; }

            return v;



        }

    }
}
