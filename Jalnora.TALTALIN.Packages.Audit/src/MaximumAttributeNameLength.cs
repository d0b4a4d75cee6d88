/*
 * Holds one shared integer property object whose default is 128. The static constructor creates it
 * once, and both Instance and PropertyDefinition, which returns its definition, read that same
 * object.
 */
using System.Runtime.CompilerServices;

using Jalnora.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.TALTALIN.Packages.Audit
{
	public partial class MaximumAttributeNameLength : Property<int>
	{
		private static MaximumAttributeNameLength m_Instance;

		/// <summary>
		/// Without a value in the model, column names are cut at 128 characters.
		/// </summary>
		private MaximumAttributeNameLength()
		{
			Definition.DefaultValue = 128;
		}

		public static MaximumAttributeNameLength Instance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return m_Instance; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static MaximumAttributeNameLength()
		{
			// The static constructor runs before any static member is first used, so Instance is
			// set before it can be read.
			m_Instance = new MaximumAttributeNameLength();
		}

		public static PropDefinition PropertyDefinition
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return m_Instance.Definition; }
		}
	}
}
