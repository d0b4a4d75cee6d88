/*
 * Generates procedure source text into a StringBuilder that logs an access entry: it clears the
 * attribute-value collection, appends one name/value item per logged fact, then appends a call to
 * the structured-message procedure. LogAccess fixes the order of steps (StartLogEntry, grid key
 * items, custom items, AddLogEntry), and the public helpers must keep that order when called
 * directly, because StartLogEntry clears the collection. Whether logging is on comes from the
 * audit package, resolved by reflection in the static constructor. When that package is absent,
 * every setting reads as Disabled or false. Helpers also list property values and update the
 * context SDT and the entry class domain in a model.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;

using Strings = Jalnora.Common.Helpers.Strings;

namespace LanviRa.Utils
{
	public static class ActivityLog
	{
		/// <summary>
		/// Item names that StartLogEntry writes for the action name and the missing permission.
		/// </summary>
		public class Literals
		{
			public const string
				Action = "Action",
				MissingPermission = "MissingPermission"
				;
		}

		/// <summary>
		/// Object parameter pairs. Empty returns a new instance on every read, so adding to it
		/// never affects another caller.
		/// </summary>
		public class Parameters : ActivityItems
		{
			new public static Parameters Empty { get { return new Parameters(); } }
		}

		/// <summary>
		/// Grid key pairs. AddGridKeyItems logs them only when the default items setting equals
		/// GridSelectionKey.
		/// </summary>
		public class GridKey : ActivityItems
		{
			new public static GridKey Empty { get { return new GridKey(); } }
		}

		/// <summary>
		/// Ordered list of (name, expression) pairs. The second element is written verbatim after
		/// "=" in the generated code, so it must be a valid expression; literal text has to go
		/// through AddConstant or DelimitString.
		/// </summary>
		public abstract class ActivityItems
		{
			List<(string,string)> parameters;

			/// <summary>
			/// Constants are wrapped by DelimitString and so become string literals. The plain Add
			/// and Insert overloads further down keep the value unchanged as an expression.
			/// </summary>
			public void AddConstant(string name, string value) { this.parameters.Add((name, DelimitString(value))); }
			public void InsertConstant(int index, string name, string value) { this.parameters.Insert(index, (name, DelimitString(value))); }

			/// <summary>
			/// A pair whose type GetExpressionToLog rejects, such as a collection, is dropped
			/// silently. This overload uses the name as the expression too.
			/// </summary>
			public void Add(string name, ITypedObject dataType) { if (GetExpressionToLog(dataType, name, name, out var parameter)) { this.parameters.Add(parameter); } }
			public void Add(string name, string expression, ITypedObject dataType) { if (GetExpressionToLog(dataType, name, expression, out var parameter)) { this.parameters.Add(parameter); } }

			public void Add(string name, string value) { this.parameters.Add((name, value)); }
			public void Insert(int index, string name, string value) { this.parameters.Insert(index, (name, value)); }

			public void AddRange(IEnumerable<(string, string)> list) { this.parameters.AddRange(list); }

			/// <summary>
			/// Returns the internal list itself rather than a snapshot.
			/// </summary>
			public IEnumerable<(string, string)> Values { get { return parameters; } }

			/// <summary>
			/// Turns text into a string literal for the generated code. For example, Customer
			/// becomes !'Customer'.
			/// </summary>
			public static string DelimitString(string value) { return "!'" + value + "'"; }

			protected ActivityItems()
			{
				this.parameters = new List<(string, string)>();
			}
		}

		/// <summary>
		/// The reflected audit settings class and its two methods stay null when the package, type
		/// or method is missing, and every reader checks for that.
		/// </summary>
		static Type m_activityLogClass;
		static MethodInfo m_activityLogMethod;
		static MethodInfo m_activityLogVisibleMethod;

		public static readonly string EntryTypeDomain;
		public static readonly string LogLevelDomain;
		public static readonly string RequestAddressDomain;

		public const string
			EntryClassUnknown = "Unknown",
			EntryClassObjectAccess = "ObjectAccess"
			;

		public const string AnalyzerModuleName = "TALTALINLogAnalyzer";

		/// <summary>
		/// Fixed identity of the entry class domain, used to find the domain when no domain has the
		/// expected qualified name.
		/// </summary>
		static Guid EntryClassGuid;

		/// <summary>
		/// Any exception while resolving the audit package is swallowed, so the class still loads
		/// and logging simply reads as disabled.
		/// </summary>
		static ActivityLog()
		{
			EntryTypeDomain = "TALTALINLog.EntryType";
			LogLevelDomain = "TALTALINLog.LogLevel";
			RequestAddressDomain = "TALTALINLog.RequestAddress";
			EntryClassGuid = new Guid("79323e9a-7fd6-457f-a751-943eb2d6e641");
			try
			{
				if (Context.AuditGxPackage != null)
				{
					Type genClass = Context.AuditGxPackage.GetType();
					Assembly auditAssembly = (genClass != null) ? genClass.Assembly : null;
					if (auditAssembly != null)
					{
						m_activityLogClass = auditAssembly.GetType("Jalnora.TALTALINAudit.Entities.Settings");

						// The null-conditional calls leave both methods null when the settings
						// type is not found in the assembly.
						m_activityLogMethod = m_activityLogClass?.GetMethod("GetActivityLogValue", new[] { typeof(KBModel) });
						m_activityLogVisibleMethod = m_activityLogClass?.GetMethod("GetActivityLogVisible", new[] { typeof(KBModel) });
					}
				}
			}
			catch (Exception) // package assembly not found or not referenced
			{
			}
		}

		/// <summary>
		/// Calls the reflected method with the model and unboxes its bool. It returns false when
		/// the method was not resolved.
		/// </summary>
		public static bool GetActivityLogSettingsVisible(KBModel model)
		{
			if (m_activityLogVisibleMethod != null)
				return (bool)m_activityLogVisibleMethod.Invoke(m_activityLogClass, new[] { model });
			else
				return false;
		}

		/// <summary>
		/// Falls back to Disabled, which makes LogAccess emit nothing.
		/// </summary>
		public static ActivityLogValue GetActivityLogSettingsValue(KBModel model)
		{
			if (m_activityLogMethod != null)
				return (ActivityLogValue)m_activityLogMethod.Invoke(m_activityLogClass, new[] { model });
			else
				return ActivityLogValue.Disabled;
		}

		public static bool GetActivityLogDefaultItemsVisible(ActivityLogValue activityLogValue)
		{
			return activityLogValue == ActivityLogValue.Enabled;
		}

		/// <summary>
		/// Reads the default items property from the object behind the bag. The object must be a
		/// PropertiesObject, or the cast throws.
		/// </summary>
		public static ActivityLogDefaultItems GetActivityLogDefaultItemsValue(Jalnora.Common.Properties.IPropertyBag properties)
		{
			return ((Jalnora.Common.Properties.PropertiesObject)Jalnora.Genexus.Common.Resolvers.ResolverHelper.GetObject(properties)).GetPropertyValue<ActivityLogDefaultItems>("TALTALINActivityLogDefaultItems");
		}

		public static ActivityLogItemsCollection GetActivityLogItemsValue(Jalnora.Common.Properties.IPropertyBag properties)
		{
			return ((Jalnora.Common.Properties.PropertiesObject)Jalnora.Genexus.Common.Resolvers.ResolverHelper.GetObject(properties)).GetPropertyValue<ActivityLogItemsCollection>("TALTALINActivityLogItems");
		}

		public static bool GetNonExclusiveValuesSupported()
		{
			return false;
		}

		/// <summary>
		/// Display name of a value. GetValueFromName reverses it by removing whitespace and parsing
		/// the result as ActivityLogDefaultItems.
		/// </summary>
		public static string GetNameFromValue(object value)
		{
			return value == null ? null : Strings.SplitCamelCase(value.ToString());
		}

		public static object GetValueFromName(string name)
		{
			if (name == null)
				return null;

			// The TryParse result is ignored: an unknown name returns the enum's default value,
			// not null.
			Enum.TryParse(Strings.RemoveWhitespace(name), out ActivityLogDefaultItems itemDefinition);
			return itemDefinition;
		}

		/// <summary>
		/// Yields every ActivityLogDefaultItems value with its display name. ObjectParameters is
		/// left out for Action owners, and GridSelectionKey is left out for WebForm owners and the
		/// default owner.
		/// </summary>
		public static IEnumerable<Jalnora.Common.Properties.ValuesItem> GetValues(Jalnora.Common.Properties.IPropertyBag properties, PropertiesOwner owner)
		{
			foreach (ActivityLogDefaultItems item in Enum.GetValues(typeof(ActivityLogDefaultItems)))
			{
				if (item == ActivityLogDefaultItems.ObjectParameters && owner == PropertiesOwner.Action)
					continue;

				if (item == ActivityLogDefaultItems.GridSelectionKey && (owner == default(PropertiesOwner) || owner == PropertiesOwner.WebForm))
					continue;

				yield return new Jalnora.Common.Properties.ValuesItem(item, Strings.SplitCamelCase(item.ToString()));
			}
		}

		/// <summary>
		/// Yields the two working variables only when logging is Enabled, and nothing otherwise.
		/// </summary>
		public static IEnumerable<VariableDefinition> Variables(ActivityLogValue activityLogValue)
		{
			if (activityLogValue == ActivityLogValue.Enabled)
			{
				foreach (var variable in Variables())
					yield return variable;
			}
		}

		public static IEnumerable<VariableDefinition> Variables()
		{
			yield return StandardVariables.AttributeValue;
			yield return StandardVariables.AttributeValueItem;
		}

		/// <summary>
		/// Names of the logging procedures and domains used in generated code. Only the Low message
		/// level is emitted, in AddLogEntry.
		/// </summary>
		static string AddStructuredMessage { get { return "TALTALINLog.AddStructuredMessage"; } }
		public static string GetPermissionFromActivityName { get { return "TALTALINLog.GetPermissionFromActivity"; } }
		public static string GetPermissionFromActivityElementsName { get { return "TALTALINLog.GetPermissionFromActivityElements"; } }
		public static string EntryTypeInformation { get { return EntryTypeDomain + ".Information"; } }
		public static string EntryTypeWarning { get { return EntryTypeDomain + ".Warning"; } }
		public static string EntryTypeError { get { return EntryTypeDomain + ".Error"; } }
		static string MessageLevelLow { get { return LogLevelDomain + ".Low"; } }
		static string MessageLevelMedium { get { return LogLevelDomain + ".Medium"; } }
		static string MessageLevelHigh { get { return LogLevelDomain + ".High"; } }

		/// <summary>
		/// Each name is trusted as a variable or attribute and turned to text with no type check.
		/// For example, &amp;CustomerId becomes &amp;CustomerId.tostring().trim().
		/// </summary>
		public static void LogObjectAccess(string entryClass, ActivityLogValue activityLogValue, ActivityLogDefaultItems activityLogDefaultItems, ActivityLogItemsCollection activityLogItems, IEnumerable<string> parmDef, StringBuilder sb)
		{
			var objectParameters = new ActivityLog.Parameters();
			foreach (var parm in parmDef)
			{
				objectParameters.Add(parm, parm + ".tostring().trim()");
			}
			LogAccess(activityLogValue, activityLogDefaultItems, activityLogItems, EntryTypeInformation, entryClass, null, objectParameters, GridKey.Empty, null, sb);
		}

		/// <summary>
		/// Same as the informational overload, but it logs as an Error entry and adds the missing
		/// permission, which is written verbatim as an expression.
		/// </summary>
		public static void LogUnauthorizedObjectAccess(string entryClass, ActivityLogValue activityLogValue, ActivityLogDefaultItems activityLogDefaultItems, ActivityLogItemsCollection activityLogItems, IEnumerable<string> parmDef, string missingPermission, StringBuilder sb)
		{
			var objectParameters = new ActivityLog.Parameters();
			foreach (var parm in parmDef)
			{
				objectParameters.Add(parm, parm + ".tostring().trim()");
			}
			LogAccess(activityLogValue, activityLogDefaultItems, activityLogItems, EntryTypeError, entryClass, null, objectParameters, GridKey.Empty, missingPermission, sb);
		}

		/// <summary>
		/// Parameters come from the object's rule signatures and pass through the typed Add, so
		/// collections and unsupported types are skipped.
		/// </summary>
		public static void LogObjectAccess(string entryClass, ActivityLogValue activityLogValue, ActivityLogDefaultItems activityLogDefaultItems, ActivityLogItemsCollection activityLogItems, KBObject kbObject, StringBuilder sb)
		{
			var objectParameters = new ActivityLog.Parameters();
			foreach (var parm in GetObjectParametersToLog(kbObject))
			{
				objectParameters.Add(parm.Item1, parm.Item2);
			}
			LogAccess(activityLogValue, activityLogDefaultItems, activityLogItems, EntryTypeInformation, entryClass, null, objectParameters, GridKey.Empty, null, sb);
		}

		public static void LogUnauthorizedObjectAccess(string entryClass, ActivityLogValue activityLogValue, ActivityLogDefaultItems activityLogDefaultItems, ActivityLogItemsCollection activityLogItems, KBObject kbObject, string missingPermission, StringBuilder sb)
		{
			var objectParameters = new ActivityLog.Parameters();
			foreach (var parm in GetObjectParametersToLog(kbObject))
			{
				objectParameters.Add(parm.Item1, parm.Item2);
			}
			LogAccess(activityLogValue, activityLogDefaultItems, activityLogItems, EntryTypeError, entryClass, null, objectParameters, GridKey.Empty, missingPermission, sb);
		}

		/// <summary>
		/// Passes Parameters.Empty, so no object parameters are logged for actions even when the
		/// default items setting is ObjectParameters. The action name is written as a literal.
		/// </summary>
		public static void LogActionAccess(string entryClass, ActivityLogValue activityLogValue, ActivityLogDefaultItems activityLogDefaultItems, ActivityLogItemsCollection activityLogItems, string actionName, GridKey gridKey, StringBuilder sb)
		{
			LogAccess(activityLogValue, activityLogDefaultItems, activityLogItems, EntryTypeInformation, entryClass, actionName, Parameters.Empty, gridKey, null, sb);
		}

		/// <summary>
		/// Logs as an Error entry with no grid key, because it always passes GridKey.Empty.
		/// </summary>
		public static void LogUnauthorizedActionAccess(string entryClass, ActivityLogValue activityLogValue, ActivityLogDefaultItems activityLogDefaultItems, ActivityLogItemsCollection activityLogItems, string actionName, string missingPermission, StringBuilder sb)
		{
			LogAccess(activityLogValue, activityLogDefaultItems, activityLogItems, EntryTypeError, entryClass, actionName, Parameters.Empty, GridKey.Empty, missingPermission, sb);
		}

		/// <summary>
		/// Builds a text expression for a typed value. For &amp;Qty, a numeric type gives
		/// &amp;Qty.tostring().trim(), a string type gives .trimend(), date and datetime give
		/// .toformattedstring(), and boolean and guid give .tostring(). Collections and other types
		/// return false with Item2 null. The type argument must not be null.
		/// </summary>
		public static bool GetExpressionToLog(ITypedObject type, string name, string expression, out (string, string) parameter)
		{
			parameter.Item1 = name;
			parameter.Item2 = null;
			if (type.IsCollection)
			{
				return false;
			}

			if (EnumUtils.IsNumericDataType(type.Type))
			{
				parameter.Item2 = expression + ".tostring().trim()";
			}
			else if (EnumUtils.IsStringDataType(type.Type))
			{
				parameter.Item2 = expression + ".trimend()";
			}
			else if (type.Type == eDBType.DATE || type.Type == eDBType.DATETIME)
			{
				parameter.Item2 = expression + ".toformattedstring()";
			}
			else if (type.Type == eDBType.BOOLEAN || type.Type == eDBType.GUID)
			{
				parameter.Item2 = expression + ".tostring()";
			}
			else
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Emits the four-line pattern: create an item, set its name as a literal, set its value as
		/// the raw expression, then add it to the collection.
		/// </summary>
		public static void AddLogProperty(string name, string value, StringBuilder sb)
		{
			sb.AppendLine(StandardVariables.AttributeValueItem.Name + " = new()");
			sb.AppendLine(StandardVariables.AttributeValueItem_Name + " = " + ActivityLog.ActivityItems.DelimitString(name));
			sb.AppendLine(StandardVariables.AttributeValueItem_Value + " = " + value);
			sb.AppendLine(StandardVariables.AttributeValue.Name + ".Add(" + StandardVariables.AttributeValueItem.Name + ")");
		}

		/// <summary>
		/// Emits the final call with the entry type, the entry class qualified within the entry
		/// class domain, &amp;PgmName, the filled collection and the Low level. It must come after
		/// all items are added.
		/// </summary>
		public static void AddLogEntry(string entryType, string entryClass, StringBuilder sb)
		{
			sb.AppendLine(AddStructuredMessage + "(" +
				" " + entryType + ", " +
				Constants.ActivityLog.EntryClassDomain.QualifiedNameStr + "." + entryClass + ", &PgmName, " +
				StandardVariables.AttributeValue.Name + ", " +
				MessageLevelLow + ")"
			);
		}

		// private methods

		static void LogAccess(ActivityLogValue activityLogValue, ActivityLogDefaultItems activityLogDefaultItems, ActivityLogItemsCollection activityLogItems, string entryType, string entryClass, string actionName, Parameters objectParameters, GridKey gridKey, string missingPermission, StringBuilder sb)
		{
			// Exits before any code is written, so a disabled setting leaves sb untouched.
			if (activityLogValue != ActivityLogValue.Enabled)
				return;

			// StartLogEntry runs first because it clears the collection, and AddLogEntry runs last
			// because it consumes the filled collection.
			StartLogEntry(activityLogDefaultItems, actionName, objectParameters, missingPermission, sb);
			AddGridKeyItems(activityLogDefaultItems, gridKey, sb);
			AddActivityLogItems(activityLogItems, sb);
			AddLogEntry(entryType, entryClass, sb);
		}

		public static void AddGridKeyItems(ActivityLogDefaultItems activityLogDefaultItems, GridKey gridKey, StringBuilder sb)
		{
			// Uses an equality test, so grid keys are logged only when this exact value is
			// selected.
			if (activityLogDefaultItems == ActivityLogDefaultItems.GridSelectionKey)
			{
				foreach (var parm in gridKey.Values)
				{
					sb.AppendLine(StandardVariables.AttributeValueItem.Name + " = new()");
					sb.AppendLine(StandardVariables.AttributeValueItem_Name + " = " + ActivityLog.ActivityItems.DelimitString(parm.Item1));
					sb.AppendLine(StandardVariables.AttributeValueItem_Value + " = " + parm.Item2);
					sb.AppendLine(StandardVariables.AttributeValue.Name + ".Add(" + StandardVariables.AttributeValueItem.Name + ")");
				}
			}
		}

		public static void AddActivityLogItems(ActivityLogItemsCollection activityLogItems, StringBuilder sb)
		{
			// A null collection adds nothing. Each item's Value is written verbatim as an
			// expression.
			if (activityLogItems != null)
			{
				foreach (var parm in activityLogItems)
				{
					sb.AppendLine(StandardVariables.AttributeValueItem.Name + " = new()");
					sb.AppendLine(StandardVariables.AttributeValueItem_Name + " = " + ActivityLog.ActivityItems.DelimitString(parm.Name));
					sb.AppendLine(StandardVariables.AttributeValueItem_Value + " = " + parm.Value);
					sb.AppendLine(StandardVariables.AttributeValue.Name + ".Add(" + StandardVariables.AttributeValueItem.Name + ")");
				}
			}
		}

		static IEnumerable<(string, ITypedObject)> GetObjectParametersToLog(KBObject kbObject)
		{
			IBaseCollection<Signature> signatures = null;
			// Only web panels and transactions provide signatures. Any other object yields no
			// parameters.
			if (kbObject is WebPanel webpanel)
			{
				signatures = webpanel.Rules.Signatures;
			}
			else if (kbObject is Transaction transaction)
			{
				signatures = transaction.Rules.Signatures;
			}
			else
			{
				signatures = new BaseCollection<Signature>();
			}
			foreach (var signature in signatures)
			{
				foreach (var parameter in signature.Parameters)
				{
					// Output-only parameters are skipped, since they hold no input value at access
					// time.
					if (parameter.Accessor == Jalnora.Genexus.Common.CustomTypes.RuleDefinition.ParameterAccess.Output)
					{
						continue;
					}
					string parmName = parameter.Name;
					// Variables get the & prefix so the generated expression refers to the
					// variable and not to an attribute.
					if (!parameter.IsAttribute)
					{
						parmName = "&" + parmName;
					}
					// Parameters without a typed object are dropped, so GetExpressionToLog never
					// receives null from here.
					if (parameter.Object != null)
					{
						yield return (parmName, (ITypedObject)parameter.Object);
					}
				}
			}
		}

		public static void StartLogEntry(ActivityLogDefaultItems activityLogDefaultItems, string actionName, Parameters parameters, string missingPermission, StringBuilder sb)
		{
			// Clearing first stops items from an earlier entry in the same generated code from
			// being logged again.
			sb.AppendLine(StandardVariables.AttributeValue.Name + ".Clear()");
			if (actionName != null)
			{
				sb.AppendLine(StandardVariables.AttributeValueItem.Name + " = new()");
				sb.AppendLine(StandardVariables.AttributeValueItem_Name + " = " + ActivityLog.ActivityItems.DelimitString(Literals.Action));
				sb.AppendLine(StandardVariables.AttributeValueItem_Value + " = " + ActivityLog.ActivityItems.DelimitString(actionName));
				sb.AppendLine(StandardVariables.AttributeValue.Name + ".Add(" + StandardVariables.AttributeValueItem.Name + ")");
			}
			// The missing permission is emitted as an expression, unlike the action name, which is
			// delimited as a literal.
			if (missingPermission != null)
			{
				sb.AppendLine(StandardVariables.AttributeValueItem.Name + " = new()");
				sb.AppendLine(StandardVariables.AttributeValueItem_Name + " = " + ActivityLog.ActivityItems.DelimitString(Literals.MissingPermission));
				sb.AppendLine(StandardVariables.AttributeValueItem_Value + " = " + missingPermission);
				sb.AppendLine(StandardVariables.AttributeValue.Name + ".Add(" + StandardVariables.AttributeValueItem.Name + ")");
			}
			// Object parameters are logged only when the default items setting is exactly
			// ObjectParameters.
			if (activityLogDefaultItems == ActivityLogDefaultItems.ObjectParameters)
			{
				foreach (var parm in parameters.Values)
				{
					sb.AppendLine(StandardVariables.AttributeValueItem.Name + " = new()");
					sb.AppendLine(StandardVariables.AttributeValueItem_Name + " = " + ActivityLog.ActivityItems.DelimitString(parm.Item1));
					sb.AppendLine(StandardVariables.AttributeValueItem_Value + " = " + parm.Item2);
					sb.AppendLine(StandardVariables.AttributeValue.Name + ".Add(" + StandardVariables.AttributeValueItem.Name + ")");
				}
			}
		}

		/// <summary>
		/// Passes the three field definitions from ContextSDTFields to KBObjectUtils.UpdateSDT for
		/// the context SDT and returns its result.
		/// </summary>
		public static bool UpdateContextSDT(KBModel model)
		{
			return KBObjectUtils.UpdateSDT(model, CommonObjects.ContextSDT, ContextSDTFields());
		}

		public static IEnumerable<VariableDefinition> ContextSDTFields()
		{
			yield return new VariableDefinition("RequestAddress", FieldDefinition.BasedOnValue.Domain, ActivityLog.RequestAddressDomain);
			yield return new VariableDefinition("UserCode", FieldDefinition.BasedOnValue.Domain, CommonObjects.TALTALINUserCodeDomain.QualifiedNameStr);
			yield return new VariableDefinition("LogLevel", FieldDefinition.BasedOnValue.Domain, ActivityLog.LogLevelDomain);
		}

		/// <summary>
		/// Looks up the domain first by qualified name, then by EntryClassGuid, and otherwise
		/// creates it. Name, module and guid are set only when the name lookup fails. It then sets
		/// the Unknown=1 and ObjectAccess=4 values, saves, and always returns true.
		/// </summary>
		public static bool UpdateEntryClassDomain(KBModel model)
		{
			var entryClassDomain = Domain.Get(model, Constants.ActivityLog.EntryClassDomain.QualifiedName);
			if (entryClassDomain is null)
			{
				entryClassDomain = Domain.Get(model, EntryClassGuid);
				if (entryClassDomain is null)
					entryClassDomain = new Domain(model);
				entryClassDomain.Name = Constants.ActivityLog.EntryClassDomain.Name;
				entryClassDomain.Module = KBObjectUtils.CreateModules(Constants.ActivityLog.EntryClassDomain.ModuleName, model);
				entryClassDomain.Guid = EntryClassGuid;
			}
			var items = new KBObjectUtils.EnumeratedValues(entryClassDomain);
			items.AddOrUpdate(new Jalnora.Genexus.Common.CustomTypes.EnumValue { Name = EntryClassUnknown, Value = "1" });
			items.AddOrUpdate(new Jalnora.Genexus.Common.CustomTypes.EnumValue { Name = EntryClassObjectAccess, Value = "4" });
			items.SetTo(entryClassDomain);
			entryClassDomain.Save();
			return true;
		}
	}
}
