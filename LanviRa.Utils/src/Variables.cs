using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Properties;
using System.Collections.Generic;
using System.Linq;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;

namespace LanviRa.Utils
{
    public class Variables
    {
        /// <summary>
        /// Descriptions are reset to this value by the SetDefaultDescription overloads.
        /// </summary>
        public static readonly string DefaultDescription = string.Empty;
        private VariablesPart m_variables;
        private KBModel model => m_variables.Model;

        /// <summary>
        /// Uses the first VariablesPart among the object's parts. Objects without one are rejected
        /// here, so every other instance member can rely on m_variables being set.
        /// </summary>
        public Variables(KBObject kbobject)
        {
            foreach (KBObjectPart part in kbobject.Parts)
            {
                if (part is VariablesPart)
                {
                    m_variables = (VariablesPart)part;
                    break;
                }
            }
            if (m_variables == null)
            {
                throw new System.ArgumentException(kbobject.Name + " does not have Variables");
            }
        }

        /// <summary>
        /// Add a variable by name to the Variables part.  If the variable already exist, returns the existing instance.  If create a new variable, returns the new instance
        /// </summary>
        /// <param name="name">variable name</param>
        /// <returns></returns>
        public Variable GetOrCreate(string name)
        {
            return GetOrCreate(name, m_variables);
        }

        /// <summary>
        /// Get variable by name from the Variables part. Returns null  if not exist
        /// </summary>
        /// <param name="name">variable name</param>
        /// <returns></returns>
        public Variable GetByName(string name)
        {
            return GetByName(name, m_variables);
        }


        /// <summary>
        /// Clear all variables
        /// </summary>
        public void Clear()
        {
            m_variables.Clear();
        }

        /// <summary>
        /// Add variable to variables part by name and datatype
        /// </summary>
        /// <param name="name">variable name</param>
        /// <param name="dataType">datatype</param>
        public void Add(string name, string dataType)
        {
            // The variable is created before the type is parsed, so an invalid data type still
            // leaves an untyped variable in the part after the error is reported.
            if (!DataType.ParseInto(model, dataType, GetOrCreate(name)))
            {
                TALTALINOutput.InternalError(string.Format("Variable '{0}' has an invalid data type '{1}'.", name, dataType));
            }

        }
        /// <summary>
        /// Domain takes precedence over attribute, and attribute over data type; only the first
        /// non-null one is applied.
        /// </summary>
        public void Add(VariableDefinition usedVariable)
        {
            if (usedVariable.Domain != null)
            {
                Add(usedVariable.NameNoAmp, usedVariable.Domain);
                return;
            }
            if (usedVariable.Attribute != null)
            {
                Add(usedVariable.NameNoAmp, usedVariable.Attribute);
                return;
            }
            Add(usedVariable.NameNoAmp, usedVariable.Datatype);
        }

        /// <summary>
        /// Add a variable based on an attribute and return its definition
        /// </summary>
        /// <param name="att"></param>
        /// <returns></returns>
        public VariableDefinition Add(Jalnora.Genexus.Common.Objects.Attribute att)
        {
            // The variable takes the attribute's name; an existing variable with that name, in any
            // case, is re-based on the attribute.
            GetOrCreate(att.Name).AttributeBasedOn = att;
            return new VariableDefinition(att);
        }
        private void Add(string name, Jalnora.Genexus.Common.Objects.Attribute att)
        {
            GetOrCreate(name).AttributeBasedOn = att;
        }

        public void Add(string name, Jalnora.Genexus.Common.Objects.Domain dom)
        {
            GetOrCreate(name).DomainBasedOn = dom;
        }

        public void Remove(string name)
        {

            Jalnora.Genexus.Common.Variable var = GetByName(name);
            if (var != null)
            {
                m_variables.Variables.Remove(var);
            }
        }
        public void Remove(VariableDefinition var)
        {
            Remove(var.NameNoAmp);
        }
        public static Variable GetOrCreate(string name, VariablesPart m_variables)
        {
            // Lookup is case-insensitive: "Total" finds an existing "total" and returns it instead
            // of adding a duplicate. The name is not trimmed or checked, so an empty name creates
            // a variable with an empty name.
            Variable var = m_variables.Variables.Find(x =>
                      x.Name.ToLower() == name.ToLower()
            );
            if (var == null)
            {
                var = new Variable(m_variables);
                var.Name = name;
                m_variables.Add(var);
            }
            return var;
        }
        public static Variable GetById(int id, VariablesPart m_variables)
        {

            return m_variables.Variables.Find(x =>
                      x.Id == id
            );
        }
        public static Variable GetByName(string name, VariablesPart m_variables)
        {

            return m_variables.Variables.Find(x =>
                      x.Name.ToLower() == name.ToLower()
            );
        }

        public void CopyTo(VariablesPart target)
        {
            Copy(m_variables, target);
        }
        public static void Copy(VariablesPart from, VariablesPart to)
        {
            foreach (Variable fromVar in from.Variables)
            {
                // Standard variables are never copied, so the target keeps its own.
                if (fromVar.IsStandard)
                    continue;
                // A same-named variable in the target is removed before the source one is added,
                // so the source definition replaces it and the name is not listed twice.
                Variable toVar = GetByName(fromVar.Name, to);
                if (toVar != null)
                {
                    to.Variables.Remove(toVar);
                }
                // The source Variable instance itself is added to the target part.
                to.Variables.Add(fromVar);
            }
        }

        public static void RemoveUnused(VariablesPart variablesPart)
        {
            // The full reference list is built once, before any variable is removed, so every name
            // is checked against the same snapshot. Name matching here ignores case,
            // like GetByName and the single-variable overload.
            var referencedVariables = new List<VariableReference>(GetReferencedVariables(variablesPart.KBObject));
            var variablesToRemove = new List<Jalnora.Genexus.Common.Variable>();

            //Get the variables that can be removed
            foreach (Jalnora.Genexus.Common.Variable var in variablesPart.Variables)
            {
                //Locate the variable in the referenced list
                if (referencedVariables.FirstOrDefault(x => x.Name.Equals(var.Name, System.StringComparison.InvariantCultureIgnoreCase)) == null)
                {
                    //Keep standard variables
                    if (var.IsStandard)
                        continue;
                    //Unused variables to be removed.
                    variablesToRemove.Add(var);
                }
            }
            // Removal happens in a second pass because removing from variablesPart.Variables while
            // enumerating it would change the collection under the loop.
            foreach (Jalnora.Genexus.Common.Variable var in variablesToRemove)
                variablesPart.Remove(var);

        }

        /// <summary>
        /// Remove a variable only if not in use in Source code
        /// </summary>
        /// <param name="var"></param>
        public static void RemoveUnused(VariablesPart variablesPart, Jalnora.Genexus.Common.Variable var)
        {
            // The referenced-variable list is rebuilt on every call; when removing several
            // variables, pass one list to the overload below instead.
            RemoveUnused(variablesPart, new List<VariableReference>(GetReferencedVariables(variablesPart.KBObject)), var);
        }
        /// <summary>
        /// Remove a variable only if not in use in Source code
        /// </summary>
        /// <param name="var"></param>
        public static void RemoveUnused(VariablesPart variablesPart, IEnumerable<VariableReference> referencedVariables, Jalnora.Genexus.Common.Variable var)
        {
            // Null and standard variables are left in place.
            if (var == null || var.IsStandard)
                return;

            // Names are compared ignoring case, so a reference to "&Total" keeps a variable named
            // "total".
            if (referencedVariables.FirstOrDefault(x => x.Name.Equals(var.Name, System.StringComparison.InvariantCultureIgnoreCase)) != null)
                return;
            variablesPart.Remove(var);
        }

        /// <summary>
        /// Include all Variables referenced by the kbobject
        /// </summary>
        /// <param name="kbobject"></param>
        /// <returns></returns>
        public static IEnumerable<VariableReference> GetReferencedVariables(KBObject kbobject)
        {
            // Every part that exposes variable references is scanned, so a variable used in any
            // such part counts as referenced. Results are produced lazily, on enumeration.
            foreach (KBObjectPart part in kbobject.Parts)
            {
                if (part is IHasVariableReferences)
                {
                    foreach (VariableReference reference in ((IHasVariableReferences)part).GetReferencedVariables())
                        yield return reference;
                }
            }
        }

        /// <summary>
        /// A variable definition as text: the variable, what it is based on, and its properties,
        /// such as "&amp;Total:Domain=Amount;Description=".
        /// </summary>
        public static string BasedOnAttribute(string variableName, string attributeName, Dictionary<string, object> properties)
        {
            return Define(variableName, "Attribute", attributeName, properties);
        }

        public static string BasedOnDomain(string variableName, string domainName, Dictionary<string, object> properties)
        {
            return Define(variableName, "Domain", domainName, properties);
        }

        public static string Sdt(string variableName, string sdtName, Dictionary<string, object> properties = null)
        {
            return Define(variableName, "Type", sdtName, properties);
        }

        private static string Define(string variableName, string basedOn, string name, Dictionary<string, object> properties)
        {
            string definition = variableName + ":" + basedOn + "=" + name;
            if (properties != null)
                definition += string.Concat(properties.Select(p => ";" + p.Key + "=" + p.Value));
            return definition;
        }

        public static Variable SetDefaultDescription(Variable var)
        {
            var.Description = DefaultDescription;
            return var;
        }
        public static VariableDefinition SetDefaultDescription(VariableDefinition var)
        {
            var.Description = DefaultDescription;
            return var;
        }

        /// <summary>
        /// Overwrites or adds the "Description" key and returns the same dictionary.
        /// </summary>
        public static Dictionary<string, object> SetDefaultDescription(Dictionary<string, object> properties)
        {
            properties["Description"] = DefaultDescription;
            return properties;
        }
    }
}
