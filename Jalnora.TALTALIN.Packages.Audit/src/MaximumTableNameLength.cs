using System.Runtime.CompilerServices;
using Jalnora.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.TALTALIN.Packages.Audit
{
	/// <summary>
	/// The longest table name the model's DBMS takes; trigger names built from table names are cut
	/// to it.
	/// </summary>
	public partial class MaximumTableNameLength : Property<int>
	{
		private static readonly MaximumTableNameLength m_Instance = new MaximumTableNameLength();

		private MaximumTableNameLength()
		{
			Definition.DefaultValue = 128;
		}

		public static MaximumTableNameLength Instance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return m_Instance; }
		}

		public static PropDefinition PropertyDefinition
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return m_Instance.Definition; }
		}
	}
}
