using System.Linq;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using LanviRa.Utils;
using Jalnora.Architecture.Common.Packages;

namespace Jalnora.TALTALIN.Packages.Audit
{
	/// <summary>
	/// Property that holds the audit version setting.
	/// </summary>
	public class K2BAuditVersionProperty : Property<string>
	{ 
		private static readonly K2BAuditVersionProperty m_K2BAuditVersionProperty;

		/// <summary>
		/// The static constructor creates the one instance before Instance is first read, so
		/// PropertyDefinition and GetValue always have a non-null instance to use.
		/// </summary>
		static K2BAuditVersionProperty()
		{
			m_K2BAuditVersionProperty = new K2BAuditVersionProperty();
		}

		/// <summary>
		/// Gets the singleton instance of this class.
		/// </summary>
		public static K2BAuditVersionProperty Instance
		{
			get
			{
				return m_K2BAuditVersionProperty;
			}
		} 

		/// <summary>
		/// Gets the definition of this property.
		/// </summary>
		public new static PropDefinition PropertyDefinition
		{
			get
			{
				return Instance.Definition;
			} 
		} 

		/// <summary>
		/// Gets the value of this property from the audit settings. 
		/// </summary>
		public new static string GetValue()
		{	
			// Reads from the shared audit settings object rather than a caller-supplied bag, so
			// every caller sees the single configured audit version.
			return Instance.GetValue(Jalnora.TALTALINAudit.Entities.Settings.Instance);
		} 
	} 
} 
