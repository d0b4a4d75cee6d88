using System.Runtime.CompilerServices;

using Jalnora.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.TALTALIN.Packages.Audit
{
	public partial class MaximumAttributeNameLength : Property<int>
	{
		private static MaximumAttributeNameLength m_UpdateTriggerName;

		/// <summary>
		/// Without a value in the model, column names are cut at 128 characters.
		/// </summary>
		private MaximumAttributeNameLength()
		{
			Definition.DefaultValue = 128;
		}

		/// <summary>
		/// Single shared property instance; its backing field name does not match the class, so
		/// edit it by the field name shown.
		/// </summary>
		public static MaximumAttributeNameLength Instance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return m_UpdateTriggerName; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static MaximumAttributeNameLength()
		{
			m_UpdateTriggerName = new MaximumAttributeNameLength();
		}

		public static PropDefinition PropertyDefinition
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return m_UpdateTriggerName.Definition; }
		}
	}
}
