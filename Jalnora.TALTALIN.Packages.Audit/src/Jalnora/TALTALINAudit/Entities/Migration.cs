/*
 * Converts an older audit settings object into the current settings and removes procedures that
 * were generated under the old naming patterns. The static constructor builds three property
 * lists. The first holds properties to carry over, with their old default patterns. The second
 * holds removed DBMS flags. The third holds those flags plus two removed pattern properties.
 * MigrateTo60.Task first redefines the removed properties on the old object so their values can be
 * read. It then copies those values into the settings and captures the naming patterns. After that
 * it deletes the old object, saves the settings, deletes each audited table's old procedures and
 * finally runs the install step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanviRa.Utils;
using Context = Jalnora.TALTALIN.Packages.Audit.Context;
using Jalnora.Architecture.Common.Objects;
using Jalnora.TALTALIN.Packages.Audit;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Objects;

namespace Jalnora.TALTALINAudit.Entities
{
	static class Migration
	{
		internal static readonly List<Property> dbmsPropertiesRemovedInVersion60;
		internal static readonly List<Property> propertiesRemovedInVersion60;
		internal static readonly List<Property> propertiesToMigrate;

		static Migration()
		{
			// The third argument is the pattern the property had as its default before migration.
			// Task writes it explicitly when the old object kept its default, so the patterns read
			// later still match procedures created under those defaults.
			propertiesToMigrate = new List<Property>
			{
				new Property(InsertTriggerNameStructureProperty.Instance.Name, InsertTriggerNameStructureProperty.Instance.Type, "Insert<Table>Trigger"),
				new Property(UpdateTriggerNameStructureProperty.Instance.Name, UpdateTriggerNameStructureProperty.Instance.Type, "Update<Table>Trigger"),
				new Property(DeleteTriggerNameStructureProperty.Instance.Name, DeleteTriggerNameStructureProperty.Instance.Type, "Delete<Table>Trigger"),
				new Property(TableMetadataProcedureNameProperty.Instance.Name, TableMetadataProcedureNameProperty.Instance.Type, "Audit<Table>SetAttDesc"),
				new Property("CreateTriggerDBMS", typeof(string), "Audit<Table>Trigger<Dbms>"),
				new Property("CreateMetadataProc", typeof(string), "Audit<Table>CreateMetadata"),
				new Property(CreateTriggerProcedureNameProperty.Instance.Name, CreateTriggerProcedureNameProperty.Instance.Type, "Audit<Table>Trigger<Dbms><Operation>"),
			};

			dbmsPropertiesRemovedInVersion60 = new List<Property>
			{
				new Property("MySQLSupport", typeof(bool)),
				new Property("OracleSupport", typeof(bool)),
				new Property("OtherSupport", typeof(bool)),
				new Property("SQLServerSupport", typeof(bool)),
				new Property("PostgreSQLSupport", typeof(bool)),
				new Property("DB2Support", typeof(bool)),
				new Property("SQLServer2000", typeof(bool))
			};

			// Copies the seven DBMS flags and then appends two more, giving nine entries.
			// CreateMetadataProc and CreateTriggerDBMS also appear in propertiesToMigrate, so
			// their values are both captured and carried over.
			propertiesRemovedInVersion60 = new List<Property>(dbmsPropertiesRemovedInVersion60)
			{
				new Property("CreateMetadataProc", typeof(string)),
				new Property("CreateTriggerDBMS", typeof(string))
			};
		}

		public class MigrateTo60 : Threading
		{
			public override bool Task(params object[] parameters)
			{
				// Expects at least two parameters: Settings first, then Entity. A shorter array or
				// other types makes the index or cast throw.
				Settings settings = (Settings) parameters[0];
				Entity oldEntity = (Entity) parameters[1];
				KBObject kbObj;

				// With no old entity nothing is migrated and the task reports false.
				if (oldEntity != null)
				{
					KBModel model = settings.Model;

					try
					{
						TALTALINOutput.StartSection("TALTALIN Audit convertion to version 8.0", TALTALINOutput.DefaultWindow);
						// The old object is located by the audit settings type GUID and the old
						// entity's name.
						kbObj = KBObject.Get(model, LanviRa.Utils.Constants.AuditSettingsGUID, new QualifiedName(oldEntity.Name));

						//First add the removed properties just to be able to save the old object with this properties
						Common.Properties.PropDefinitionCollection pdf = kbObj.PropDefinitionCollection;

						foreach (var property in propertiesRemovedInVersion60)
						{
							pdf.Add(new Common.Properties.PropDefinition(property.Name, property.Type));
						}

						List<propValue> props = new List<propValue>();
						//Save the removed properties values.
						foreach (var property in kbObj.Properties)
						{
							// The DBMS flags are captured here too, although propertiesToMigrate
							// has no entry for them.
							if (propertiesRemovedInVersion60.Exists(x => x.Name == property.Name) || propertiesToMigrate.Exists(x => x.Name == property.Name))
							{
								props.Add(new propValue(property.Name, property.Value, property.IsDefault));
							}
						}

						//Remove the removed properties so we can continue adding the migrated ones.
						foreach (var property in propertiesRemovedInVersion60)
						{
							// These definitions are dropped again once the values are captured, so
							// they exist only while the old values are read.
							pdf.Remove(property.Name);
						}

						// The settings take the standard audit settings object name before any
						// values are set or saved.
						settings.Name = LanviRa.Utils.Constants.AuditSettingsObject.Name;

						foreach (propValue p in props)
						{
							// Property is a struct, so a name missing from propertiesToMigrate (a
							// DBMS flag) yields a default value whose PreviousDefault is null, not
							// a null reference.
							Property prop = propertiesToMigrate.FirstOrDefault(x => x.Name == p.Name);

							// Example: if CreateMetadataProc was left at its default, the settings
							// receive "Audit<Table>CreateMetadata". An explicit value such as
							// "X<Table>" is copied as it stands. A flag left at default is
							// skipped.
							if (p.IsDefault)
							{
								if (prop.PreviousDefault != null)
								{
									settings.SetPropertyValue(p.Name, prop.PreviousDefault);
								}
							}
							else
							{
								settings.SetPropertyValue(p.Name, p.Value);
							}
						}

						// The patterns are read after the copy, so they reflect the old object's
						// values, which the cleanup below depends on.
						String tableCreateMetadata = TableMetadataProcedureNameProperty.Instance.GetValue(settings);
						String createTriggerDbmsPattern = settings.GetPropertyValue<string>("CreateTriggerDBMS");
						String createMetadataProcPattern = settings.GetPropertyValue<string>("CreateMetadataProc");
						String operationCreateTrigger = CreateTriggerProcedureNameProperty.Instance.GetValue(settings);

						// If the old object cannot be deleted, the error is logged and saving,
						// cleanup and install are all skipped.
						if (!KBObjectUtils.Delete(kbObj))
						{
							TALTALINOutput.Error("Unable to delete previous version settings (" + kbObj.Name + ").", null);
						}
						else
						{
							// The reset happens after operationCreateTrigger has captured the old
							// pattern, so cleanup uses the old name while the saved settings hold
							// the reset value.
							CreateTriggerProcedureNameProperty.Instance.Reset(settings);
							KnowledgeBaseRoleProperty.Instance.SetValueSilent(settings, AuditKnowledgebaseRole.Audited);

							// Cleared before Save so the stored settings no longer ask for
							// migration.
							settings.NeedsMigration = false;
							settings.Save();

							TALTALINOutput.Message("TALTALIN Audit Settings converted to 8.0.", null);

							TALTALINOutput.StartNestedSection("Cleaning up ...");			

							// Each level's table substitutes into the patterns. For a table named
							// Customer, "Audit<Table>CreateMetadata" becomes
							// "AuditCustomerCreateMetadata". A message is written only when a
							// delete reports success.
							foreach (Transaction transaction in Jalnora.TALTALIN.Packages.Audit.ReorganizeAudit.AuditedTransactions)
							{
								foreach (TransactionLevel level in transaction.Structure.GetLevels())
								{
									string tableName = level.AssociatedTable.Name;

									//Table procs
									string log = createMetadataProcPattern.Replace("<Table>", tableName);
									if (KBObjectUtils.Delete(Context.Model, typeof(Procedure).GUID, log)) TALTALINOutput.Message("Procedure " + log + " deleted.", null);

									log = tableCreateMetadata.Replace("<Table>", tableName);
									if (KBObjectUtils.Delete(Context.Model, typeof(Procedure).GUID, log)) TALTALINOutput.Message("Procedure " + log + " deleted.", null);

									//DBMS procs
									string logTemplate = createTriggerDbmsPattern.Replace("<Table>", tableName);
									string attTemplate = operationCreateTrigger.Replace("<Table>", tableName);

									// Trigger procedure names expand once per supported DBMS and,
									// inside that, once per operation value. For table Customer,
									// DBMS name D and operation text O,
									// "Audit<Table>Trigger<Dbms><Operation>" becomes
									// "AuditCustomerTriggerDO".
									foreach (AuditDBMS dbms in Jalnora.TALTALIN.Packages.Audit.Constants.SupportedPlatforms)
									{
										String logProc = logTemplate.Replace("<Dbms>", dbms.Name);
										if (KBObjectUtils.Delete(Context.Model, typeof(Procedure).GUID, logProc)) TALTALINOutput.Message("Procedure " + logProc + " deleted.", null);

										String attProc = attTemplate.Replace("<Dbms>", dbms.Name);

										foreach (Jalnora.TALTALIN.Packages.Audit.Constants.AUDIT_PROC_DBMS_OPERATION_VALUES operation in Enum.GetValues(typeof(Jalnora.TALTALIN.Packages.Audit.Constants.AUDIT_PROC_DBMS_OPERATION_VALUES)))
										{
											string proc = attProc.Replace("<Operation>", Jalnora.TALTALIN.Packages.Audit.Constants.AuditProcOperationValues(operation));
											if (KBObjectUtils.Delete(Context.Model, typeof(Procedure).GUID, proc)) TALTALINOutput.Message("Procedure " + proc + " deleted.", null);
										}
									}
								}
							}

							// Install runs only after the old object was deleted, passing the
							// Audited and None roles.
							Install.Do(model, true, false, AuditKnowledgebaseRole.Audited, AuditKnowledgebaseRole.None);
						}

						TALTALINOutput.EndSection();
					}
					finally
					{
						// Runs even when a step throws, so the output section is closed on failure
						// too.
						TALTALINOutput.EndSection();
					}

					// True means an entity was given, even if deleting the old object failed.
					return true;
				}
				else
				{
					return false;						
				}
			}
		}
		/// <summary>
		/// Holds one captured property: its name, its value and whether it was still at its
		/// default. ToString marks defaults with "*" after the "=".
		/// </summary>
		internal struct propValue
		{
			public readonly String Name;
			public readonly object Value;
			public readonly bool IsDefault;

			public propValue(String name, object value, bool isDefault) {Name = name; Value = value; IsDefault = isDefault;}
			public propValue (String name, object value): this(name, value, false){}

			public override string ToString()
			{
				if(IsDefault)
					return string.Format("{0}=*{1}", this.Name, this.Value);
				else
					return string.Format("{0}= {1}", this.Name, this.Value);
			}
		}

		/// <summary>
		/// Describes a property by name and type for defining, matching and migrating.
		/// PreviousDefault is null unless the three-argument constructor sets it.
		/// </summary>
		internal struct Property
		{
			public readonly String Name;
			public readonly Type Type;
			public object PreviousDefault;

			public Property(String name, Type type) {Name = name; Type = type; PreviousDefault = null;}
			public Property(String name, Type type, String previousDefault) : this(name, type) 	{	PreviousDefault = previousDefault;}

			public override string ToString()
			{
				return string.Format("{0}({1})", this.Name, this.Type);
			}
		}
	}
}
