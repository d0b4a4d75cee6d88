/*
 * Holds one shared boolean property, built in the static constructor, and exposes it and its
 * Definition through static getters; no resolvers or value lists are attached.
 */
using System.Runtime.CompilerServices;
using Jalnora.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.TALTALIN.Packages.Audit
{
	public partial class AuditSetAttributesDescriptionsProperty : Property<bool>
	{
		private static AuditSetAttributesDescriptionsProperty m_AuditSetAttributesDescriptions;

		/// <summary>
		/// Single shared instance whose Definition is what registers this flag.
		/// </summary>
		public static AuditSetAttributesDescriptionsProperty Instance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return m_AuditSetAttributesDescriptions; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static AuditSetAttributesDescriptionsProperty()
		{
			// Runs once before any static member is read, so both getters return this same
			// non-null object.
			m_AuditSetAttributesDescriptions = new AuditSetAttributesDescriptionsProperty();
		}

		public static PropDefinition PropertyDefinition
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return m_AuditSetAttributesDescriptions.Definition; }
		}
	}
}
