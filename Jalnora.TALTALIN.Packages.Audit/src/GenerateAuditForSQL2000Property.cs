/*
 * Holds a checkbox value for generating the audit for SQL Server 2000 and exposes it through one
 * shared instance. Its private resolver keeps the checkbox hidden and accepts true only when the
 * audit database system in Context is SQL Server.
 */
using Jalnora.Common.Properties;
using LanviRa.Utils;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.Architecture.Common.Objects;

namespace Jalnora.TALTALIN.Packages.Audit
{
	/// <summary>
	/// Represents the CheckBox that indicates whether the audit is generated for SQL Server 2000
	/// </summary>
	public class GenerateAuditForSQL2000Property : Property<bool>
	{
		private static readonly GenerateAuditForSQL2000Property m_GenerateAuditForSQL2000;

		static GenerateAuditForSQL2000Property()
		{
			m_GenerateAuditForSQL2000 = new GenerateAuditForSQL2000Property();
		}

		/// <summary>
		/// Gets the singleton instance 
		/// </summary>
		public static GenerateAuditForSQL2000Property Instance
		{
			get
			{
                return m_GenerateAuditForSQL2000;
			}
		}

		/// <summary>
		/// Gets the property definition.	
		/// </summary>
		public static new PropDefinition PropertyDefinition
		{
			get
			{
				return Instance.Definition;
			}
		}

		/// <summary>
		/// Resolvers of <see cref="GenerateAuditForSQL2000Property"/>.
		/// </summary>
		private class resolvers : IVisibleResolver, IResolver, IValidResolver
		{
			/// <summary>
			/// Built once by the static constructor and returned as is by GetDependencies; it holds
			/// only the knowledge base role property's name.
			/// </summary>
			static string[] dependencies;

			public string[] GetDependencies()
			{
				return dependencies;
			}

			static resolvers()
			{
				dependencies = new string[]
						{
							KnowledgeBaseRoleProperty.Instance.Name
						};
			}

            public bool IsVisible(IPropertyBag properties)
			{
				// Always false, whatever the bag holds, so the checkbox is never shown.
				return false;
			}

			public bool IsValid(Jalnora.Common.Properties.IPropertyBag propertyBag, object value)
			{
				// The property bag is not consulted and any non-bool value fails. For a bool under
				// SQL Server both values pass, while for any other system only false passes, so
				// true is rejected there.
				if (value is bool)
				{
                    if (Context.AuditDBMS is SQLServer)
                    {
                        return true;
                    }
                    else
                    {
                        return !((bool)value);
                    }
				}
				return false;
			}
		}
	}
}
