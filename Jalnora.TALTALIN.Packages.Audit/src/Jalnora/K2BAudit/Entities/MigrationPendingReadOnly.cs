/*
 * Marks properties read-only while the context is closed or the audit settings still need a
 * migration or upgrade, through one shared stateless resolver.
 */
using Jalnora.Common.Properties;
using Settings = Jalnora.TALTALINAudit.Entities.Settings;

namespace Jalnora.K2BAudit.Entities
{
    public class MigrationPendingReadOnly : IReadOnlyResolver
    {
        public static readonly IReadOnlyResolver Resolver = new MigrationPendingReadOnly();
        public string[] GetDependencies()
        {
            return Jalnora.Genexus.Common.Resolvers.ResolverHelper.NoDependencies;
        }

        public bool IsReadOnly(IPropertyBag properties)
        {
            // The property bag is ignored, so all properties get the same answer.
            return !(LanviRa.Utils.Context.IsOpen) || Settings.Instance.NeedsMigration || Settings.Instance.NeedsUpgrade;
        }
    }
}
