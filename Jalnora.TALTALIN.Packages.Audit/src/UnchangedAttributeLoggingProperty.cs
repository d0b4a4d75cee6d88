/*
 * Exposes a singleton property of type UnchangedAttributeLogging and a typed accessor for its
 * definition.
 */
#region Using directives

using System.Diagnostics.CodeAnalysis;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Entities;
using LanviRa.Utils;

#endregion

namespace Jalnora.TALTALIN.Packages.Audit
{
    public class UnchangedAttributeLoggingProperty : Property<UnchangedAttributeLogging>
    {
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        public static new UnchangedAttributeLoggingProperty Instance { get; } = new UnchangedAttributeLoggingProperty();

        /// <summary>
        /// Reads the singleton's Definition on each access and casts it, so access fails if the
        /// definition is of another type.
        /// </summary>
        public static new PropDefinition PropertyDefinition => (PropDefinition)Instance.Definition;
    }
}
