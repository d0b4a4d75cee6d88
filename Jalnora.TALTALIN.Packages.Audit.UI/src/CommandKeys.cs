/*
 * Holds the command keys of the audit UI package as static values, each built from Package.guid
 * and a name string. The static constructor creates every key once, and the read-only properties
 * return those same instances from then on. One key, ImpactAuditTriggers, is exposed directly as a
 * public field instead of through a property, so callers reach it differently from the rest.
 */
using Jalnora.Common.Framework.Commands;
namespace Jalnora.TALTALIN.Packages.Audit.UI
{
	public static class CommandKeys
	{
		private static readonly CommandKey exploreScriptDirectory;

		private static readonly CommandKey auditAnalyzerKB;

		private static readonly CommandKey createAuditTriggers;

		/// <summary>
		/// Unlike its siblings this key is a public readonly field with no property; it is still
		/// assigned only in the static constructor, so no outside code can replace it.
		/// </summary>
		public static readonly CommandKey ImpactAuditTriggers;

		private static readonly CommandKey trnSelector;

		private static readonly CommandKey auditLicenceManager;

		private static readonly CommandKey licenceManagerFolder;

		private static readonly CommandKey initializeActivityLogDB;

		private static readonly CommandKey upgradeAudit;

		private static readonly CommandKey impactAnalysis;

		/// <summary>
		/// Each getter returns the instance built in the static constructor, so repeated reads give
		/// the same object and nothing is created per call.
		/// </summary>
		public static CommandKey ExploreScriptDirectory
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return CommandKeys.exploreScriptDirectory;
			}
		}

		public static CommandKey AuditAnalyzerKB
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return CommandKeys.auditAnalyzerKB;
			}
		}

		public static CommandKey CreateAuditTriggers
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return CommandKeys.createAuditTriggers;
			}
		}

		public static CommandKey TrnSelector
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return CommandKeys.trnSelector;
			}
		}

		public static CommandKey TALTALINAuditLicenceManager
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return CommandKeys.auditLicenceManager;
			}
		}

		public static CommandKey TALTALINLicenceManagerFolder
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return CommandKeys.licenceManagerFolder;
			}
		}

		public static CommandKey InitializeActivityLogDB
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return CommandKeys.initializeActivityLogDB;
			}
		}

		public static CommandKey UpgradeTALTALINAudit
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return CommandKeys.upgradeAudit;
			}
		}

		public static CommandKey OBDAVEL_ImpactAnalysis
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return CommandKeys.impactAnalysis;
			}
		}

		/// <summary>
		/// The runtime runs this constructor once, before any property or the public field is first
		/// read, so no getter can hand out an unassigned null key.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static CommandKeys()
		{
			// Every key reads Package.guid at this moment and keeps whatever value it holds then.
			// The string here, "ExploreAuditSQLScriptDirectory", is longer than the property name
			// ExploreScriptDirectory; only the string goes into the key.
			CommandKeys.exploreScriptDirectory = new CommandKey(Package.guid, "ExploreAuditSQLScriptDirectory");
			CommandKeys.auditAnalyzerKB = new CommandKey(Package.guid, "AuditAnalyzerKB");
			CommandKeys.createAuditTriggers = new CommandKey(Package.guid, "CreateAuditTriggers");
			CommandKeys.ImpactAuditTriggers = new CommandKey(Package.guid, "ImpactAuditTriggers");
			CommandKeys.trnSelector = new CommandKey(Package.guid, "TrnSelector");
			// Fields are named without the TALTALIN prefix while their properties and name strings
			// keep it; the name string is what identifies the command.
			CommandKeys.auditLicenceManager = new CommandKey(Package.guid, "TALTALINAuditLicenceManager");
			CommandKeys.licenceManagerFolder = new CommandKey(Package.guid, "TALTALINLicenceManagerFolder");
			CommandKeys.initializeActivityLogDB = new CommandKey(Package.guid, "InitializeActivityLogDB");
			CommandKeys.upgradeAudit = new CommandKey(Package.guid, "UpgradeTALTALINAudit");
			// The OBDAVEL_ prefix stays in both the property name and this string but not in the
			// field name.
			CommandKeys.impactAnalysis = new CommandKey(Package.guid, "OBDAVEL_ImpactAnalysis");
		}
	}
}
