// Stand-in for the outside host IDE's SDK: type declarations, filled with the members the project calls.
using System;
using System.Collections.Generic;

namespace Jalnora.Architecture.Common.Objects
{
    public partial class KnowledgeBase { }
    public partial class KBModel { }
    public partial class KBObject { }
    public partial class Entity { }
    public partial class EntityKey { }
    public partial class EntityReference { }
    public partial class QualifiedName { }
    public partial class KBObjectReference { }
    public partial class KBObjectNameKey { }
    public partial class KBVersion { }
    public partial class KBEnvironment { }
    public partial class Module { }
    public partial class ExportOptions { }
    public partial class ExportAction { }
    public static partial class ApplicationModelUtility { }
}
namespace Jalnora.Architecture.Common.Events
{
    public partial class KBObjectEventArgs : EventArgs { }
}
namespace Jalnora.Architecture.Common.Packages
{
    public partial interface IGxPackage { }
}
namespace Jalnora.Common.Properties
{
    public partial class PropDefinition { }
    public partial interface IPropertyBag { }
    public partial class PropertiesObject { }
    public partial class PropertyValueChangedArgs : EventArgs { }
    public partial interface IResolver { }
    public partial interface IDefaultResolver : IResolver { }
    public partial interface IVisibleResolver : IResolver { }
    public partial interface IValidResolver : IResolver { }
    public partial interface IReadOnlyResolver : IResolver { }
    public partial interface IValuesResolver { }
    public partial class ValuesItem { }
}
namespace Jalnora.Genexus.Common
{
    public partial interface ITypedObject { }
    public enum eDBType { NUMERIC, CHARACTER, VARCHAR, LONGVARCHAR, DATE, DATETIME, BOOLEAN, GUID, INT, BLOB, BINARY, GEOGRAPHY, GEOPOINT, GEOLINE, GEOPOLYGON, INT16, INT32, INT64, DECIMAL }
    public partial class Variable { }
}
namespace Jalnora.Genexus.Common.Parts
{
    public partial class VariablesPart { }
}
namespace Jalnora.Genexus.Common.Objects
{
    public partial class Attribute { }
    public partial class Transaction { }
    public partial class TransactionAttribute { }
    public partial class Table { }
    public partial class Procedure { }
    public partial class Domain { }
    public partial class SDT { }
    public partial class Theme { }
    public partial class ThemeStyle { }
    public partial class ThemeStyleCollection { }
    public partial class Image { }
}
namespace Jalnora.Genexus.Common.CustomTypes
{
    public partial class LanguageReference { }
    public partial class EnumValue { }
    public partial class EnumValues { }
    public partial class DirectoryType { }
}
namespace Jalnora.Genexus.Common.Entities
{
    public partial class GxDataStore { }
    public partial class GxGenerator { }
}
namespace Jalnora.Genexus.Common.ModelParts
{
    public partial class DataStoresPart { }
    public partial class GeneratorsPart { }
}
namespace Jalnora.Architecture.Language.Parser
{
    public enum ParserType { Condition, Conditions, VariableAssignment }
    public partial interface ICodeDocument { }
    public partial interface ICodeDocumentInfoProvider { }
    public partial interface IVariablesProvider : ICodeDocumentInfoProvider { }
    public partial class ParserInfo { }
    public partial class ParserManager { }
    public partial class SourceCodePosition { }
}
namespace Jalnora.Genexus.Common.Objects
{
    public partial class TranslationMessage { }
}
namespace Jalnora.Genexus.Common.Parts
{
    public partial class VariableReference { }
    public partial class SourcePart { }
}
namespace Jalnora.MsBuild.Common
{
    public abstract partial class JalnoraTask { public abstract bool Execute(); }
}
namespace Jalnora.Genexus.Common.Services
{
    public partial interface IBuildService { }
}
namespace Jalnora.Common.Framework.Commands
{
    public partial class CommandKey { }
}
namespace Jalnora.Architecture.Common.Packages
{
    public abstract partial class AbstractPackage { }
}
namespace Jalnora.Genexus.Common
{
    public static partial class ObjClass { }
}
namespace Jalnora.Common.Helpers
{
    public static partial class Strings { }
}
namespace Jalnora.Genexus.Common
{
    public partial class ImageItem { }
}
