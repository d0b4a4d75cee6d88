/*
 * Makes the audit operation property visible only while HasAuditProperty reads true, and defaults
 * its value to that same flag. Both answers depend on that one property, which is named in a
 * dependency array built once by the static constructor.
 */
using Jalnora.Common.Properties;

namespace Jalnora.TALTALIN.Packages.Audit.Resolvers
{
	/// <summary>
	/// AuditOperationPropertyResolver
	/// </summary>
	public class AuditOperationPropertyResolver : IVisibleResolver, IDefaultResolver
	{
		#region Private Fields
		private static string[] dependencies;
		#endregion

		#region IDefaultResolver implementation

		public string[] GetDependencies()
		{
			return dependencies;
		}

		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			// Returning true marks the default as supplied, so the option starts on exactly when
			// audit is on.
			value = HasAuditProperty.Instance.GetValue(properties);
			return true;
		}


		#endregion
		#region IVisibleResolver implementation

		public bool IsVisible(IPropertyBag properties)
		{
			return HasAuditProperty.Instance.GetValue(properties);
		}

		#endregion

        #region Constructors

        static AuditOperationPropertyResolver()
        {
            dependencies = new string[] { HasAuditProperty.Instance.Name};
        }
        
        #endregion
    }
}
