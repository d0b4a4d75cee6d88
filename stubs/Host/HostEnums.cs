// Stand-in for the outside host IDE's SDK: the host's property enumerations that the project names.
namespace Jalnora.Genexus.Common.Properties
{
    public static class PRC
    {
        public enum CallProtocol_Enum { INTERNAL, HTTP, EJB, SOAP, CLINE }
    }
    public static class CSHARP
    {
        public enum DeployToCloud_Enum { False, True }
    }
    public static class DS_AS400NATIVE
    {
        public enum DateDataTypeDefinition_Enum { Date, Date_Null }
    }
    public static partial class WBP
    {
        public enum Type_Enum { Component, WebPage, MasterPage }
    }
    public static partial class MODEL
    {
        public enum WebFormDefaults_Enum { Responsive, Previous }
    }
}
namespace Jalnora.Genexus.Common.Properties.ATT
{
    public enum ControlType_Enum { Edit, CheckBox, ComboBox, DynamicComboBox, ListBox, RadioButton, Image, EditDescriptionList }
}
namespace Jalnora.Genexus.Common.CustomTypes
{
    /// <summary>The type of a control's list of values.</summary>
    public partial class CT_GXTXVAL_type { }
}
