/*
 * Binds at run time to an optional helper assembly in the packages folder and forwards resource
 * updates to it through reflection. The static constructor loads the assembly once, looks up the
 * type and its UpdateAllResources method, and caches them in static fields. UpdateAllResources
 * then invokes the cached method, and it returns false when nothing was found.
 */
using System;
using System.IO;
using System.Reflection;
using Jalnora.Common.Helpers.IO;
using Jalnora.Architecture.Common.Objects;
using System.Runtime.CompilerServices;

namespace LanviRa.Utils
{
    public class Integration
    {
        private static bool m_referencesLoaded = false;
        private static bool m_loadSuccess = false;

        private static MethodInfo m_updateAllResourcesMethod = null;
        private static Type m_generatorType = null;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static Integration()
        {
            LoadReferences();
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool LoadReferences()
        {
            string assemblyPath;
            string typeName;

            // The flag is set before loading, so a failed attempt is never retried, and later
            // calls return the first result.
            if (m_referencesLoaded)
            {
                return m_loadSuccess;
            }

            m_referencesLoaded = true;

            assemblyPath = Path.Combine(PathHelper.PackagesPath, "LanviRa.KBUtilities.dll");
                
            try
            {
                Assembly possibleGeneratorAssembly = Assembly.LoadFrom(assemblyPath);

                if (possibleGeneratorAssembly != null)
                {
                    typeName = "LanviRa.KBUtilities.AuditIntegration";

                    m_generatorType = possibleGeneratorAssembly.GetType(typeName);

                    if (m_generatorType != null)
                    {
                        //We found the type, now we search the methods
                        m_updateAllResourcesMethod = m_generatorType.GetMethod("UpdateAllResources");

                        m_loadSuccess = true;
                    }
                    else
                    {
                        TALTALINOutput.Error("Assembly '" + assemblyPath + "' does not contain type '" + typeName + "'.", null);
                    }
                }
                else
                {
                    TALTALINOutput.Error("Could not load assembly '" + assemblyPath + "'.", null);
                }
            }
            catch (Exception ex)
            {
                // Exceptions thrown while loading, such as for a missing file, are reported here
                // and leave m_loadSuccess false.
                TALTALINOutput.ExceptionToEventViewer(ex, Context.Model);
            }

            return m_loadSuccess;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool UpdateAllResources(KBModel model)
        {
            return ExecuteUpdateResources(m_updateAllResourcesMethod, model);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool ExecuteUpdateResources(MethodInfo method, KBModel model)
        {
            // The target is invoked as a static method with the model as its only argument, and
            // its result is unboxed as bool. A null method short-circuits to false.
            return method != null && ((bool)method.Invoke(null, new object[] { model }));
        }
    }
}
