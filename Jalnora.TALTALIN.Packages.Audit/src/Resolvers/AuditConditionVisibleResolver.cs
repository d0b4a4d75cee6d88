using Jalnora.Common.Properties;

namespace Jalnora.TALTALIN.Packages.Audit.Resolvers
{
	/// <summary>
	/// Shows the property only when its enable property is set and audit is enabled.
	/// </summary>
	public abstract class AuditConditionVisibleResolver : IVisibleResolver
	{
		protected abstract string EnablePropertyName();

		public string[] GetDependencies()
		{
			// Both names are listed so visibility is rechecked when either the enable switch or
			// the audit switch changes.
			return new string[] { EnablePropertyName(), HasAuditProperty.Instance.Name };
		}

		public bool IsVisible(IPropertyBag properties)
		{
			// Visible only when both flags are true; either one off hides it.
			return (properties.GetPropertyValue<bool>(EnablePropertyName()) && HasAuditProperty.Instance.GetValue(properties));
		}
	}
}
