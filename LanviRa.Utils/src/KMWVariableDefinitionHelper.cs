/*
 * Builds variable-definition strings by passing a variable name, a serialized type name and
 * optional properties to the Variables helpers. Attributes go in by name alone. Domains, SDTs and
 * transactions outside the root module get their module's qualified name appended after a comma.
 * Domains use a bare comma, while SDTs and transactions use a comma and a space.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;

namespace LanviRa.Utils
{
    public static class KMWVariableDefinitionHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string DefineVariable(string variableName, ITypedObject typeObject, Dictionary<string, Object> properties)
        {
            //https://wiki.genexus.com/commwiki/servlet/wiki?22014,Variables,
            if (typeObject is Jalnora.Genexus.Common.Objects.Attribute)
                return Variables.BasedOnAttribute(variableName, ((Jalnora.Genexus.Common.Objects.Attribute)typeObject).Name, properties);
            if (typeObject is Domain)
            {
                // A domain D in a non-root module M serializes as "D,M", with no space after the
                // comma.
                if (((Domain)typeObject).Module.IsRoot)
                    return Variables.BasedOnDomain(variableName, ((Domain)typeObject).Name, properties);
                else
                    return Variables.BasedOnDomain(variableName, ((Domain)typeObject).Name + "," + ((Domain)typeObject).Module.QualifiedName.ToString(), properties);
            }
            // Any other typed object, including null, fails the type checks above and ends here.
            throw new ArgumentException(String.Format(UserMessages.BasedonMustBeAttributeOrDomain, variableName));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string DefineVariableOnSDTLevel(string variableName, SDT sdt, string level)
        {
            // The level selects a nested level of the SDT, as described in GetSerializedSDTName.
            string name= GetSerializedSDTName(sdt, level);
            return Variables.Sdt(variableName, name);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetSerializedSDTName(SDT sdt, string level)
        {
            // A null or empty level gives the bare type name. Otherwise, SDT S with level L in
            // module M gives "S.L, M", or "S.L" in the root module.
            if (String.IsNullOrEmpty(level))
            {
                //Usr defined Types
                if (!sdt.Module.IsRoot)
                    return sdt.Name + ", " + sdt.Module.QualifiedName.ToString();
                else
                    return sdt.Name;
            }
            else
            {
                //Complex Vars
                if (!sdt.Module.IsRoot)
                    return sdt.Name + "." + level + ", " + sdt.Module.QualifiedName.ToString();
                else
                    return sdt.Name + "." + level;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetSerializedTransactionName(Transaction sdt, string level)
        {
            // Uses the same name, level and module format as GetSerializedSDTName, checking the
            // level first.
            if (!String.IsNullOrEmpty(level))
            {
                //we are defining a complex var {gx_sdt}.{level} where gx_sdt is the sdt the {level} belongs to
                if (!sdt.Module.IsRoot)
                    return sdt.Name + "." + level + ", " + sdt.Module.QualifiedName.ToString();
                else
                    return sdt.Name + "." + level;
            }
            else
            {
                if (!sdt.Module.IsRoot)
                    return sdt.Name + ", " + sdt.Module.QualifiedName.ToString();
                else
                    return sdt.Name;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string DefineVariableAsSDTCollection(string variableName, SDT sdt)
        {
            // A new dictionary is built on each call, so its AttCollection flag never reaches
            // other definitions.
            var properties = new Dictionary<string, Object>();
            properties["AttCollection"] = true;
            // A null level serializes the SDT name without any level part.
            return Variables.Sdt(variableName, GetSerializedSDTName(sdt,null), properties);
        }
    }
}
