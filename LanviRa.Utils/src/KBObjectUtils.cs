/*
 * Provides static helpers for looking up, creating, deleting and editing objects in a
 * knowledge-base model, plus small wrappers for theme styles, images, version models, enumerated
 * domains, structured data type items and translation messages. Most lookups are built on Get<T>,
 * which finds an object by type GUID and qualified name and, if none exists, builds an unsaved one
 * through New<T> and New. New<T> calls CreateModules to find or save the chain of modules the name
 * needs. The nested EnumeratedValues and SdtStructure classes edit a value list or structure in
 * memory and raise a Dirty flag as they do. The caller then writes or saves the result, as SetTo
 * and UpdateSDT do.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Architecture.Common.Services;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Architecture.Common.Packages;

using System.Runtime.CompilerServices;
using Jalnora.Architecture.Common;
using System.Globalization;
using System.Text.RegularExpressions;
using System.IO;
using Jalnora.Genexus.Common.Entities;

using System.Diagnostics;


using Jalnora.Genexus.Common.Resolvers;

namespace LanviRa.Utils
{
	public static class KBObjectUtils
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static KBModel GetModel(this IPropertyBag me)
		{
			// Delegates to the resolver helper, so any property bag (an object, part or element)
			// can be asked for its model.
			return ResolverHelper.GetModel(me);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ThemeStyle GetStyleForRule(ThemeStyleCollection styles, string ruleId)
		{
			// Returns the first style whose responsive rule id equals ruleId, or null when none
			// matches.
			return styles.FirstOrDefault(x => Jalnora.Genexus.Common.Properties.BaseCSSClassThemeStyle.GetResponsiveRuleId(x) == ruleId);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ThemeStyle CreateThemeStyle(ThemeStyle baseStyle, Theme theme)
		{
			// Stays null when the base style has no parent, which makes the new style a top-level
			// one.
			ThemeStyle parentStyle = null;

			if (baseStyle.Parent != null)
			{
				// The parent is looked up by name in the target theme, so the copy links to that
				// theme's style rather than to the parent object of the base theme.
				parentStyle = theme.ThemeStyles.GetStyle(baseStyle.Parent.Name);
			}

			return CreateThemeStyle(baseStyle, parentStyle, theme);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void DumpPropertiesObject(PropertiesObject obj)
		{
			foreach (var prop in obj.Properties)
			{
				// Only values that differ from their defaults are written, one message line per
				// property.
				if (obj.IsPropertyDefault(prop.Name))
					continue;

				PropDefinition def = obj.GetPropertyDefinition(prop.Name);
				TALTALINOutput.Message("\tProperty \"" + def.DisplayName + "\" (" + def.Name + "):" + obj.GetPropertyValueString(def.Name));
			}
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ThemeStyle CreateThemeStyle(ThemeStyle baseStyle, ThemeStyle parent, Theme theme)
		{
			ThemeStyle newStyle = null;

			// The first matching check wins, so the order of these tests decides the kind created
			// for a style that matches more than one; only a class style of this first kind keeps
			// the base class name.
			if (baseStyle is GxClassThemeStyle)
			{
				newStyle = new GxClassThemeStyle(theme.ThemeStyles, parent, baseStyle.BaseClassName);
			}
			else if (baseStyle is ClassThemeStyle)
			{
				newStyle = new ClassThemeStyle(theme.ThemeStyles, parent);
			}
			else if (baseStyle is ElementThemeStyle)
			{
				newStyle = new ElementThemeStyle(theme.ThemeStyles, parent);
			}
			else if (baseStyle is IdThemeStyle)
            {
				newStyle = new IdThemeStyle(theme.ThemeStyles, parent);
			}
			else
			{
				// Any other style kind is reported as an error and yields null, so callers must
				// check the result.
				TALTALINOutput.Error(string.Format("Do not know how to create an empty class of type \"{0}\" for \"{1}\".", baseStyle.GetType(), baseStyle.GetFullName()));
				return null;
			}

			return newStyle;
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public static QualifiedName GetQualifiedObjectName(string name, KBObject parent = null)
		{
			// A module parent qualifies the name inside that module; any other parent lends its
			// own module; with no parent the name is left unqualified.
			if (parent is Module)
			{
				return new QualifiedName((Module)parent, name);
			}
			else if (parent != null)
			{
				return new QualifiedName((Module)parent.Module, name);
			}

			return new QualifiedName(name);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static KBObject Clone(KBObject kbObject)
		{
			return BLServices.KnowledgeManager.Clone(kbObject);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Procedure GetProcedure(KBModel model, string procedureName, KBObject parent = null)
		{
			// A module parent or no parent only qualifies the name; any other parent is also
			// passed on so that Get assigns it as the procedure's Parent.
			if (parent is Module || parent == null)
			{
				return Get<Procedure>(model, GetQualifiedObjectName(procedureName, parent));
			}
			
			return Get<Procedure>(model, new QualifiedName((Module)parent.Module, procedureName), parent);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static T Get<T>(KBModel model, ObjectDefinition objectDefinition, KBObject parent = null) where T : KBObject
		{
			return Get<T>(model, objectDefinition.QualifiedName, parent);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static T Get<T>(KBModel model, string qualifiedNameString, KBObject parent = null) where T : KBObject
		{
			return Get<T>(model, new QualifiedName(qualifiedNameString), parent);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static T Get<T>(KBModel model, QualifiedName qualifiedName, KBObject parent = null) where T : KBObject
		{
			// The CLR type GUID of T is used as the object-type identifier for both the lookup and
			// any creation.
			Guid guid = typeof(T).GUID;
			T obj = KBObject.Get(model, guid, qualifiedName) as T;

			if(obj == null)
			{
				// Creates the object in memory only; nothing here saves it, so a newly made object
				// exists in the model only once the caller saves it.
				obj = New<T>(model, qualifiedName, guid);
			}

			// A parent whose key id is 0 is skipped and the object keeps no parent.
			if (parent != null && parent.Key.Id != 0)
			{
				obj.Parent = parent;
			}

			return obj;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static KBObject New(KBModel model, Guid objType)
		{
			KBObject toBeReturned = null;
			
			// Maps each supported type GUID to its constructor; any other GUID leaves the result
			// null.
			if(objType == ObjClass.DataView)
			{
				toBeReturned = new DataView(model);
			}
			else if(objType == ObjClass.Image)
			{
				toBeReturned = new Image(model);
			}
			else if (objType == ObjClass.Transaction)
			{
				toBeReturned = new Transaction(model);
			}
			else if (objType == ObjClass.SDT)
			{
				toBeReturned = new SDT(model);
			}
			else if (objType == ObjClass.Group)
			{
				toBeReturned = new Jalnora.Genexus.Common.Objects.Group(model);
			}
			else if (objType == ObjClass.Attribute)
			{
				toBeReturned = new Jalnora.Genexus.Common.Objects.Attribute(model);
			}
			else if (objType == ObjClass.Procedure)
			{
				toBeReturned = new Procedure(model);
			}
			else if (objType == typeof(Module).GUID)
			{
				toBeReturned = new Module(model);
			}
			else if (objType == ObjClass.WebPanel)
			{
				toBeReturned = new WebPanel(model);
			}
			else if (objType == ObjClass.DataViewIndex)
			{
                toBeReturned = new DataViewIndex(model);
            }
			else if (objType == ObjClass.Domain)
            {
				toBeReturned = new Domain(model);
			}

			return toBeReturned;
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public static T New<T>(KBModel model, QualifiedName qualifiedName, Guid objType) where T : KBObject
		{
			// The cast fails for an unsupported GUID or a mismatched T, and either case ends in
			// the ArgumentException below.
			T obj = New(model, objType) as T;

			if (obj == null)
			{
				throw new ArgumentException(string.Format("Failed to create a '{0}' of type {1}.", qualifiedName, objType));
			}

			// Objects that must live in a module get the full module chain of the qualified name,
			// with missing modules created and saved first.
			if(obj.TypeDescriptor.ModuleAssociation == ModuleAssociation.Required)
			{
				obj.Module = CreateModules(qualifiedName, model);
			}

			// Only the last segment is the object name; the module part was handled above.
			obj.Name = qualifiedName.ObjectName;
                
			return obj;
		}
            
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Module CreateModules(QualifiedName name, KBModel model)
		{
			// An existing module is returned as is; otherwise the module-name part of the
			// qualified name is built segment by segment.
			Module module = name.GetModule(model);

			if (module != null)
			{
				return module;
			}

			return CreateModules(name.ModuleName, model);
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Module CreateModules(string qualifiedModuleName, KBModel model)
		{
			// Walks the dot-separated path from the root, finding or creating each level under the
			// one before it.
			Module topModule = Module.GetRoot(model);
			string currentParentName = string.Empty;
			Module currentRootModule = topModule;

			// Example: "Sales.Orders" finds or creates "Sales" under the root, then looks up
			// "Sales.Orders" and creates "Orders" under Sales if it is missing.
			string[] hierarchy = qualifiedModuleName.Split(new char[] { '.' });

			for (int i = 0; i < hierarchy.Length; i++)
			{
				string name = hierarchy[i];

				// A segment that fails the entity name pattern is skipped and the walk stays at
				// the current level; if no segment matches, the root module is returned.
				if (Entity.MatchesNameRegEx(name))
				{
					currentRootModule = Module.Get(model, new QualifiedName(currentParentName + name));
					if (currentRootModule == null)
					{
						currentRootModule = new Module(model);
						currentRootModule.Name = name;
						currentRootModule.Module = topModule;
						// Each created module is saved at once, so the lookup of the next segment
						// can find it.
						currentRootModule.Save();
					}

					topModule = currentRootModule;
					// The trailing dot builds the qualified prefix for the next segment's lookup.
					currentParentName = topModule.QualifiedNameString + ".";
				}
			}

			return currentRootModule;
		}

		

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool Delete(KBModel model, Guid GUID, string name)
		{
			return Delete(model, GUID, new QualifiedName(name));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool Delete(KBModel model, Guid GUID, QualifiedName name)
		{
			try
			{
				// Any exception from the lookup or the delete is swallowed and reported as false.
				return Delete(KBObject.Get(model, GUID, name));					
			}
			catch (Exception)
			{
			}

			return false;
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool Delete(KBModel model, ObjectDefinition definition)
		{
            return Delete(model, definition.TypeGuid, definition.QualifiedName);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Delete(KBObject obj)
        {
            try
            {
                // A null object, such as a failed lookup, gives false instead of an error.
                if (obj != null)
                {
                    obj.Delete();
                    return true;

                }
            }
            catch (Exception)
            {
            }

            return false;
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static KBObjectReference KBObjectReferenceFromString(string StoredKBObjectReference, KBModel Model)
		{
			// Convert to kbobject reference by using the typeconverter

			KBObjectReferenceConverter converter = new KBObjectReferenceConverter();
			// The converter is given a context carrying the model, which it needs to resolve the
			// stored reference.
			System.ComponentModel.ITypeDescriptorContext context = new TypeDescriptorContext(null, Model);

			// Parses with the invariant culture; a result that is not a KBObjectReference comes
			// back as null.
			return converter.ConvertFrom(context, System.Globalization.CultureInfo.InvariantCulture,  new StringStorage(StoredKBObjectReference)) as KBObjectReference;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static IEnumerable<EntityReference> ThemeStyleReferences(Theme theme, ThemeStyle style)
		{
			// Returns the references from the theme's properties that point at the given style.
			return KBObject.GetPropertiesReferences(theme.Model, theme.Key, style);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void RemovePatternReferences(KBObject kbobject)
		{
			//Remove all apply entries
			foreach (var prop in kbobject.GetPropertiesDefinition())
			{
				// Every property whose name starts with "Apply:" is reset to its default,
				// detaching the object from the patterns applied to it.
				if (prop.Name.StartsWith("Apply:"))
				{
					kbobject.ResetProperty(prop.Name);
				}
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool ObjectExists(KBModel model, Guid objectClass, QualifiedName name, bool warn)
		{
			KBObject targetObject = Jalnora.Architecture.Common.Objects.KBObject.Get(model, objectClass, name);
			if (targetObject == null)
			{
				if (warn)
				{
					// The warning names the object type by its descriptor name rather than by its
					// GUID.
					TALTALINOutput.Warning(string.Format("Object '{0}' type {1} does not exist.", name, Jalnora.Architecture.Common.Packages.PackageManager.Manager.GetKBObjectDescriptor(objectClass).Name));
				}

				return false;
			}
			return true;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsAttributeReferencedByTable(Jalnora.Genexus.Common.Objects.Attribute att)
		{
			// True when at least one reference to the attribute comes from a table.
			return att.GetReferencesTo().Any(er => er.From.Type == ObjClass.Table);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool UpdateSDT(KBModel model, ObjectDefinition sdtInfo, IEnumerable<VariableDefinition> elements)
		{
			//Structure compare and update process
			bool result = true;

			// Get creates an unsaved SDT when none exists, so this also serves to create a new
			// structure.
			var sdt = Get<SDT>(model, sdtInfo);
			SdtStructure sdtStructure = new SdtStructure(sdt.SDTStructure);

			// Process all variables
			foreach (VariableDefinition varDef in elements)
			{
				// Items are matched by the variable name without its ampersand; missing ones are
				// added at root level.
				var sdtItem = sdtStructure.GetOrAddItem(varDef.NameNoAmp);

				if (sdtItem != null)
				{
					// A data type that fails to parse marks the whole update as failed, but the
					// remaining elements are still processed.
					if (!DataType.ParseInto(model, varDef.Datatype, sdtItem))
					{
						result = false;
					}
				}
				else
				{
					result = false;
				}
			}

			// Save updated SDT
			try
			{
				// Save runs whatever the outcome above; a validation failure is logged and returns
				// false, while other exceptions propagate.
				sdt.Save();
			}
			catch (ValidationException validation)
			{
				TALTALINOutput.Error(validation);
				result = false;
			}

			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static IEnumerable<EnumValue> GetEnumeratedDomainValues(Domain domain)
		{
			// Runs lazily as an iterator, so nothing is read until the caller enumerates; a null
			// domain yields an empty sequence.
			if (domain == null)
			{
				yield break;
			}

			EnumValues values = domain.GetPropertyValue<EnumValues>("IDEnumDefinedValues");

			if (values != null)
			{
				foreach (EnumValue enumValue in values.Values)
				{
					yield return enumValue;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static KBObject GetKBObjectFromGUID(KBModel model, Guid guid)
		{
			// The GUID is first resolved to an entity key; an unknown GUID gives null.
			EntityKey key = KBObject.GetKey(model, guid);
			if (key != null)
			{
				return KBObject.Get(model, key);
			}

			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetCurrenInVersionNames(Entity obj)
		{
			// Uses the active knowledge base from the context.
			return GetCurrenInVersionNames(Context.ActiveKnowledgBase, obj);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetCurrenInVersionNames(Jalnora.Architecture.Common.Objects.KnowledgeBase kb, Entity obj)
		{
			List<string> lst = new List<string>();
			// Lists every model that holds this exact version of the entity.
			IEnumerator<KBModel> modelsEnum = kb.GetModelsByEntityVersion(obj.Type, obj.Id, obj.VersionId).GetEnumerator();
			try
			{
				while (modelsEnum.MoveNext())
				{
					KBModel model = modelsEnum.Current;

					// Only design models count; other models for the same version are skipped.
					if (model != model.GetDesignModel())
					{
						continue;
					}

					KBVersion version = model.KBVersion;

					if (version != null)
					{
						lst.Add(version.Name);
					}
				}

				if (lst.Count > 0)
				{
					// Example: two matching versions named "A" and "B" give "A, B"; with none the
					// method returns null.
					return string.Join(", ", lst);
				}
			}
			finally
			{
				// The enumerator is disposed even if a model lookup throws.
				if (modelsEnum != null)
					modelsEnum.Dispose();
			}

			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        public static KBModel GetModelForObjectVersion(KBObject obj)
        {
            // Falls back to the object's own model when no model is registered for its version.
            return obj.Model.KB.GetModelsByEntityVersion(obj.Type, obj.Id, obj.VersionId).FirstOrDefault() ?? obj.Model;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ImageItem GetImageItem(Image img, EntityKey themeKey, EntityKey languageKey, string density)
		{
			ImageItem imageItem = null;

            // Tries an exact item for the theme and language first, then a density-specific match,
            // then the image helper's default.
            ImageItemDescriptor descriptor = img.GetDescriptorImageFor(themeKey, languageKey);
            imageItem = img.GetItem(descriptor);
            if (imageItem == null)
            {
                imageItem = img.GetImageFor(themeKey, languageKey, density);
            }

            if (imageItem == null)
            {
                imageItem = ImageUtils.GetImageItemForWithDefault(img, themeKey, languageKey, density, null);
			}
            return imageItem;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string CleanObjectName(this string name)
		{
			if (name == null) { return null; }

			//Remove unsupported characters
			name = new Regex("[^a-zA-Z0-9_]").Replace(name, string.Empty);

			//Remove objects names staring with numbers or _
			while (Regex.IsMatch(name, "^[0-9_]"))
			{
				name = name.Substring(1);
			}
    
		return name;
		}

		public class Versions
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public static KBModel GetVersionModel(string versionName)
			{
				return GetVersionModel(Context.ActiveKnowledgBase, versionName);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public static KBModel GetVersionModel(Jalnora.Architecture.Common.Objects.KnowledgeBase kb, string versionName)
			{
				// A version name that is not found gives null rather than a model.
				KBVersion version = KBVersion.Get(kb, versionName);

				if (version == null)
				{
					return null;
				}
				return version.Model;

			}
		}


		public class EnumeratedValues
		{
			/// <summary>
			/// Working copy of the enumerated values; all edits happen here until SetTo writes them
			/// to a domain.
			/// </summary>
			private EnumValues m_enumvalues;

			/// <summary>
			/// When set, the EnumValues getter sorts by description, but only after a change.
			/// </summary>
			public bool SortedValues = false;

			public EnumeratedValues(EnumValues enumValues)
			{
				Dirty = false;

				// A null list is replaced by an empty one so the other members need no null
				// checks.
				if (enumValues != null)
				{
					m_enumvalues = enumValues;
				}
				else
				{
					m_enumvalues = new EnumValues();
				}
			}


			public EnumeratedValues(Domain domain) : this(domain.GetPropertyValue<EnumValues>("IDEnumDefinedValues"))
			{ }

			public bool Clear()
			{
				// Marks dirty only when there was something to clear; the return value is the
				// cumulative Dirty flag, not whether this call changed anything.
				if (m_enumvalues.Values.Count > 0)
				{
					Dirty = true;
				}

				m_enumvalues.Values.Clear();

				return Dirty;
			}

			public bool Contains(string name)
			{
				return GetByName(name) != null;
			}

			public EnumValue GetByName(string name)
			{
				return m_enumvalues.Values.Find(x => x.Name == name);
			}

			public EnumValue GetByDescription(string Description)
			{
				return m_enumvalues.Values.Find(x => x.Description == Description);
			}

			public EnumValue GetByValue(string value)
			{
				return m_enumvalues.Values.Find(x => x.Value == value);
			}

			public void AddOrUpdate(EnumValue enumValue)
			{
				// An entry is matched first by value, then by name, so a changed name with an
				// unchanged value updates the existing entry.
				EnumValue tempEnum = GetByValue(enumValue.Value);

				if (tempEnum == null)
				{
					tempEnum = GetByName(enumValue.Name);
				}

				if (tempEnum != null)
				{
					// A null description on the input leaves the stored description untouched.
					if (enumValue.Description != null && tempEnum.Description != enumValue.Description)
					{
						Dirty = true;
						tempEnum.Description = enumValue.Description;
					}
					if (tempEnum.Name != enumValue.Name)
					{
						Dirty = true;
						tempEnum.Name = enumValue.Name;
					}
					if (tempEnum.Value != enumValue.Value)
					{
						Dirty = true;
						tempEnum.Value = enumValue.Value;
					}
				}
				else
				{
					if (enumValue.Description == null)
					{
						// New entries without a description get one split from the camel-case
						// name.
						enumValue.Description = Strings.SplitCamelCase(enumValue.Name);
					}
					Dirty = true;
					m_enumvalues.Values.Add(enumValue);
				}
			}

			public bool Remove(EnumValue enumvalue)
			{
				// Matching follows the same value-then-name order as AddOrUpdate; the result is
				// the cumulative Dirty flag.
				EnumValue tempEnum = GetByValue(enumvalue.Value);

				if (tempEnum == null)
				{
					tempEnum = GetByName(enumvalue.Name);
				}

				if (tempEnum != null)
				{
					Dirty = true;
					m_enumvalues.Values.Remove(tempEnum);
				}

				return Dirty;
			}

			public bool isDuplicateValue(EnumValue enumvalue)
			{
				return GetByValue(enumvalue.Value) != null;
			}

			public bool isDuplicateName(EnumValue enumvalue)
			{
				return GetByName(enumvalue.Name) != null;
			}

			public bool isDuplicateDescription(EnumValue enumvalue)
			{
				return GetByDescription(enumvalue.Description) != null;
			}

			public bool SetTo(Domain domain)
			{
				if (Dirty == true)
				{
					// Writes to the domain only when something changed, and returns whether it
					// did.
					domain.SetPropertyValue("IDEnumDefinedValues", this.EnumValues);
				}

				return Dirty;
			}

			/// <summary>
			/// Dirty only ever goes from false to true in this class and is never reset.
			/// </summary>
			public bool Dirty { get; private set; }

			public EnumValues EnumValues
			{
				get
				{
					if (Dirty && SortedValues)
					{
						// Sorting happens in place on the underlying list each time the getter
						// runs while Dirty and SortedValues are both set.
						m_enumvalues.Values.Sort((x, y) => x.Description.CompareTo(y.Description));
					}


					return m_enumvalues;
				}
			}
		}


		public class SdtStructure
		{
			readonly SDTStructurePart m_structurePart;

			/// <summary>
			/// Set when GetOrAddItem adds an item.
			/// </summary>
			public bool Dirty = false;

			SDTLevel m_rootItem
			{
				get
				{
					return (SDTLevel)m_structurePart.Root;
				}
			}

			public SdtStructure(Jalnora.Genexus.Common.Parts.SDTStructurePart structurePart)
			{
				Dirty = false;
				m_structurePart = structurePart;
			}

			public SDTItem GetOrAddItem(string itemName)
			{
				// Full names are rooted at the structure's root level, for example "Customer.Name"
				// for item "Name" under root "Customer".
				SDTItem workingItem = FindItem(m_rootItem.Name + "." + itemName);

				if (workingItem == null)
				{
					workingItem = new SDTItem(m_structurePart);
					workingItem.Name = itemName;
					Dirty = true;
					// New items are always added directly under the root level.
					m_rootItem.AddItem(workingItem);
				}

				return workingItem;
			}

			public IEnumerable<SDTItem> Items
			{
				get
				{
					// Despite its name this is a stack, so nested levels are walked depth-first
					// and items come out lazily.
					Stack<IStructureItem> queue = new Stack<IStructureItem>();
					queue.Push(m_rootItem);
					IStructureItem currentItem = null;

					while (queue.Count > 0)
					{
						currentItem = queue.Pop();

						using (IEnumerator<IStructureItem> iterator = currentItem.GetAllItems<IStructureItem>().GetEnumerator())
						{
							while (iterator.MoveNext())
							{
								var item = iterator.Current;
								if (item is SDTItem)
								{
									yield return (SDTItem)item;
								}

								// A level is pushed to be expanded later; skipping currentItem
								// keeps a level from being pushed again while it is being
								// expanded.
								if (item is SDTLevel && item != currentItem)
								{
									queue.Push(item);
								}
							}
						}
					}
				}
			}

			public SDTItem FindItem(string itemFullName)
			{
				// The comparison ignores case, so names differing only in case count as the same
				// item.
				return Items.FirstOrDefault(x => String.Compare(x.FullName, itemFullName, true) == 0);
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IEnumerable<TranslationMessage> ToolsTranslationMessages(KBModel model)
        {
            // Selects translation messages whose names begin with the fixed prefix.
            return TranslationMessage.GetAll(model.KB).Where(x => x.Name.StartsWith("K2BT_"));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IEnumerable<TranslationMessage> ToolsReferencedTranslationMessages(KBModel model)
        {
            // Keeps only those messages that have at least one reference in the model.
            return ToolsTranslationMessages(model).Where(x => model.GetReferencesTo(x).Any());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ExportToolsTranslations(KBModel model)
        {
			string exportPath = Path.Combine(FileUtils.GetTemporaryDirectory(""), "LanviRaMessages.xpz");
			// Ids are put in a set so that each translation's check below is a hash lookup.
			HashSet<int> referenceToolsTranslations = new HashSet<int>(ToolsReferencedTranslationMessages(model).Select(y => y.Id));
			List<KBObject> objects = new List<KBObject>();

			foreach (var lang in Language.Versioning.SupportedLanguages)
			{
				Jalnora.Genexus.Common.Objects.Language language = Jalnora.Genexus.Common.Objects.Language.Get(model, lang);

				// Supported languages not present in the model are skipped.
				if(language == null)
				{
					continue;
				}

				// A fresh, unsaved language object gathers only the selected translations for
				// export.
				Jalnora.Genexus.Common.Objects.Language toCopy = new Jalnora.Genexus.Common.Objects.Language(model);

				toCopy.Name = lang;

				foreach (Translation translation in language.LNGStructure.Translations)
				{
					if (referenceToolsTranslations.Contains(translation.MessageId)) 
					{
						// The translation is marked Invalid before being added to the export copy;
						// the same instance is changed, not a copy made here.
						translation.MsgType = Translation.MessageType.Invalid;
						toCopy.LNGStructure.Translations.Add(translation);
					}
				}

				objects.Add(toCopy);
			}

			ExportOptions exportOptions = new ExportOptions();

			// Built-in and untranslated messages are left out of the export file.
			exportOptions.IncludeGeneXusMessages = false;
			exportOptions.IncludeUntranslatedMessages = false;

            return ((IKnowledgeManagerService)BLServices.KnowledgeManager).Export(model, objects, exportPath, exportOptions);
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool RemoveUnreferencedTranslations(KBModel model)
		{
			List<TranslationMessage> messagesToBeDeleted = new List<TranslationMessage>();
			
			foreach (var translationMessage in ToolsTranslationMessages(model))
			{
				// Messages are collected first and deleted afterwards, so the source sequence is
				// not changed while it is being enumerated.
				if (!model.GetReferencesTo(translationMessage).Any())
				{
					messagesToBeDeleted.Add(translationMessage);
				}
			}

			foreach (var message in messagesToBeDeleted)
			{
				message.Delete();
			}
			
			// Always returns true; a failing delete surfaces as an exception.
			return true;
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
        public static bool UpdateGeneXusModule(KBModel model)
		{
			// Runs only for a knowledge base that is not a server one; otherwise, or when the
			// module is missing, the method returns false.
			if (!Context.GetIsServerKnowledgeBase(model))
			{
                string genexusModuleName = "GeneXus";
                Module genexusModule = Module.Get(model, new QualifiedName(genexusModuleName));

                if (genexusModule != null)
                {
                    // Returns the module manager's update result for the fixed top-level module.
                    return BLServices.ModuleManager.Update(model, genexusModule, null);
                }
            }

            return false;
        }
	}

}
