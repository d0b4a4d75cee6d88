/*
 * Declares a string property that takes one of two fixed values, through a single shared instance
 * whose values resolver maps each stored value to a display name and back. AuditAllS reads the
 * property from a property bag by the shared instance's name and checks whether it holds AuditAll.
 * The nested resolver keeps both entries in one static list, built once, and answers every lookup
 * by scanning that list in order, returning null when nothing matches.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using Jalnora.Common.Properties;

using LanviRa.Utils;

namespace Jalnora.TALTALIN.Packages.Audit
{
	public partial class AuditNotReferencedAttributesProperty : Property<string>
	{
		/// <summary>
		/// The stored values: audit every attribute of the table, or only those the transaction references.
		/// </summary>
		public const string AuditAll = "AuditAll";
		public const string AuditInTransactionOnly = "AuditInTransactionOnly";

		/// <summary>
		/// Created once in the static constructor, and read by both Instance and
		/// PropertyDefinition.
		/// </summary>
		private static AuditNotReferencedAttributesProperty m_AuditNotReferencedAttributesProperty;

		public static AuditNotReferencedAttributesProperty Instance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return m_AuditNotReferencedAttributesProperty; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static AuditNotReferencedAttributesProperty()
		{
			// The object initializer attaches the nested resolver, so the property's allowed
			// values and their names come from that resolver's list.
			m_AuditNotReferencedAttributesProperty = new AuditNotReferencedAttributesProperty 
			{
				ValuesResolver = new PropertyResolvers()
			};
		}

		public static PropDefinition PropertyDefinition
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return m_AuditNotReferencedAttributesProperty.Definition; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool AuditAllS(IPropertyBag propertiesObject)
		{
			// Plain string equality, so AuditInTransactionOnly, null or any other stored value
			// gives false.
			return propertiesObject.GetPropertyValue<string>(m_AuditNotReferencedAttributesProperty.Name) == AuditAll;
		}

		private partial class PropertyResolvers : IValuesResolver
		{
			/// <summary>
			/// Shared by all resolver instances; its order is the order GetValues hands out.
			/// </summary>
			private static List<Jalnora.Common.Properties.ValuesItem> Values;

			[MethodImpl(MethodImplOptions.NoInlining)]
			static PropertyResolvers()
			{
				Values = new List<Jalnora.Common.Properties.ValuesItem>
				{
					new Jalnora.Common.Properties.ValuesItem(AuditAll, "Audit all attributes"),
					new Jalnora.Common.Properties.ValuesItem(AuditInTransactionOnly, "Audit referenced attributes only")
				};
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public string GetNameFromValue(object value)
			{
				// A non-string argument becomes null here, and no listed item has a null value, so
				// it ends in null.
				string val = value as string;

				foreach(Jalnora.Common.Properties.ValuesItem item in Values)
				{
					if ((string)item.Value == val)
					{
						return (string)item.Name;
					}
				}

				// A value outside the list has no name.
				return null;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool GetNonExclusiveValuesSupported()
			{
				return false;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public object GetValueFromName(string name)
			{
				// Exact, case-sensitive match on the display name, e.g. "Audit all attributes"
				// gives AuditAll.
				foreach(Jalnora.Common.Properties.ValuesItem item in Values)
				{
					if ((string)item.Name == name)
					{
						return item.Value;
					}
				}

				return null;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			IEnumerable<Jalnora.Common.Properties.ValuesItem> IValuesResolver.GetValues(IPropertyBag properties)
			{
				// Hands out the static list itself rather than a new list.
				return Values;
			}
		}
	}
}
