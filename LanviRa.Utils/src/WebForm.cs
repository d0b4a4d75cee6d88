/*
 * Builds and reads an in-memory tree of layout tags that describes a web form. FromWebFormPart
 * parses a part's XML into a WebForm and falls back to an empty WebForm when the content is null
 * or malformed. Clear rebuilds a fixed responsive skeleton: a GxMultiForm root, then Form, detail
 * and layout nodes, then a main ResponsiveTable that it stores in FormTag. GetFirtsTableTag
 * searches that tree breadth-first for a table and, as a last resort, creates one under the layout
 * node below FormTag. The nested classes are typed views over tags, and most of their properties
 * read and write named entries through the base Get/Add helpers. Some of those properties switch
 * to custom properties when IsResponsiveForm is set.
 */
using Jalnora.Common.Diagnostics;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Properties;
using Jalnora.Genexus.Common.Resolvers;
using LanviRa.Utils;
using System;
using System.Xml;
using System.Collections.Generic;
using System.Text;
using Jalnora.Udm.Framework;
using System.Web;

namespace LanviRa.Utils
{

    public partial class WebForm : HTMLContainerTag
    {
        /// <summary>
        /// Name given to the main ResponsiveTable, both by Clear and by GetFirtsTableTag when it
        /// has to create a table.
        /// </summary>
        public const string MainTableName = "MainTable";
        public const string MultiFormRootName = "GxMultiForm";
        /// <summary>
        /// Single static ErrorViewer created once with a null Parent argument and shared by every
        /// user of WebForm.
        /// </summary>
        public static readonly WebForm.ErrorViewer ErrorViewerControl = new ErrorViewer((HTMLContainerTag)null);
        /// <summary>
        /// GetHTML renders the form starting from this tag.
        /// </summary>
        private WebForm RootTag;
        /// <summary>
        /// Clear sets this to the main ResponsiveTable. GetFirtsTableTag looks for a "layout" node
        /// from here when its search finds no table.
        /// </summary>
        public HTMLContainerTag FormTag { get; private set; }
        /// <summary>
        /// Starts false. Clear sets it to true while building the responsive skeleton.
        /// </summary>
        public bool IsResponsiveForm = false;

        /// <summary>
        /// Has three outcomes: null content gives a WebForm from the parameterless constructor
        /// without parsing; unparsable XML gives the same kind of empty form; any other failure is
        /// logged and rethrown.
        /// </summary>
        public static WebForm FromWebFormPart(WebFormPart webFormPart)
        {
            WebForm webForm;

            System.Xml.XmlDocument document;
            string xml;

            document = new System.Xml.XmlDocument();
            // A GxException while reading the content is logged and turned into "".
            // XmlDocument.LoadXml("") throws XmlException, which the catch below handles, so this
            // path also ends in an empty WebForm.
            try
            {
                xml = webFormPart.EditableContent;
            }
            catch (GxException ex)
            {
                TALTALINOutput.InternalError(ex);
                xml = "";
            }

            if (xml == null)
            {
                return new WebForm();
            }
            try
            {
                document.LoadXml(xml);

                // Only document.FirstChild is handed to the constructor, which builds the tree
                // from that single node.
                webForm = new WebForm(document.FirstChild);
                webForm.RemoveParentsWithoutChildren();
            }
            catch (System.Xml.XmlException)
            {
                webForm = new WebForm();
            }
            catch (Exception ex)
            {
                TALTALINOutput.InternalError(ex);
                throw ex;
            }

            return webForm;
        }

        /// <summary>
        /// Resets through base.Clear, then builds the skeleton. Each AddChild result is used as the
        /// parent of the next level, so the chain is root, Form, detail, layout, main table.
        /// </summary>
        public override void Clear()
        {
            base.Clear();

            // Set before any children are added, so the whole skeleton is built while the form
            // counts as responsive.
            IsResponsiveForm = true;
            // The same value "1" becomes the root's rootId and the Form node's id, which links the
            // two nodes.
            string ThemeName = "1";
            SetTag(MultiFormRootName);
            this.AddProperty("rootId", ThemeName);

            this.AddProperty("version", "layout:10.3.8");
            HTMLContainerTag Layout1 = this.AddChild(new HTMLContainerTag("Form", "Form", this));
            Layout1.AddProperty("id", ThemeName);
            Layout1.AddProperty("type", "layout");
            // Each node is attached to the child list of its parent: Form, then detail, then
            // layout, then the main table.
            HTMLContainerTag Detail = Layout1.AddChild(new HTMLContainerTag("detail", "detail", Layout1));
            HTMLContainerTag Layout = Detail.AddChild(new HTMLContainerTag("layout", "layout", Detail));
            // The main table is named MainTable and is kept in FormTag for later lookups.
            FormTag = Layout.AddChild(new ResponsiveTable(MainTableName, Layout));
        } // Clear

        /// <summary>
        /// Walks ChildTags breadth-first from the given WebForm and returns the first Table found;
        /// a ResponsiveTable counts, since it derives from Table. Within a level, tags are checked
        /// in child order. For the skeleton from Clear the queue moves WebForm, Form, detail,
        /// layout, and MainTable is found while the layout node's children are scanned. If no table
        /// exists, it adds one under the layout node, or returns null when there is no layout node
        /// either.
        /// </summary>
        public static Table GetFirtsTableTag(WebForm WebForm)
        {
            Table ReturnValue = null;
            Queue<HTMLContainerTag> queue = new Queue<HTMLContainerTag>();

            HTMLContainerTag Layout = null;

            if (queue.Count == 0)
                queue.Enqueue(WebForm);

            // The break statements below only leave the foreach loop; the ReturnValue test here is
            // what ends the outer loop once a table is found.
            while (queue.Count != 0 && ReturnValue == null)
            {
                foreach (HTMLTag ChildTag in queue.Dequeue().ChildTags)
                {
                    if (ChildTag is ResponsiveTable)
                    {
                        ReturnValue = ChildTag as ResponsiveTable;

                        break;
                    }
                    else
                    {
                        if (ChildTag is Table)
                        {
                            ReturnValue = (Table)ChildTag;
                            break;
                        }

                        // Only containers that are not tables are queued for the next level. Leaf
                        // tags are skipped, and the search never looks inside a table it has
                        // found.
                        if (ChildTag is HTMLContainerTag)
                            queue.Enqueue(ChildTag as HTMLContainerTag);
                    }
                }
            }

            // This fallback dereferences FormTag, so FormTag must already be set, as Clear does.
            if (ReturnValue == null)
            {
                Layout = (HTMLContainerTag)WebForm.FormTag.GetFirstNodeTag("layout");
                if (Layout != null)
                    ReturnValue = Layout.AddChild(new ResponsiveTable(MainTableName, Layout));
            }

            return ReturnValue;
        }

        /// <summary>
        /// Renders RootTag recursively into one StringBuilder passed by reference and returns the
        /// accumulated text.
        /// </summary>
        public string GetHTML()
        {
            StringBuilder sb = new StringBuilder();
            RootTag.GetHTML(ref sb);
            return sb.ToString();

        }

        /// <summary>
        /// An id counts as an attribute only when it does not start with '&amp;' and no field
        /// specifier is given. For example, ("Name", null) gives true, ("&amp;Name", null) gives
        /// false, and ("Name", "Item") gives false. sId must be non-empty, because sId[0] on ""
        /// throws IndexOutOfRangeException.
        /// </summary>
        public static bool IsAttribute(string sId, string FieldSpecifier)
        {
            if (sId[0] == '&' || FieldSpecifier != null)
                return false;

            return true;
        }

        /// <summary>
        /// Returns false when the node has no AttID. Otherwise it HTML-decodes AttID before the
        /// check, so "&amp;amp;Total" becomes "&amp;Total" and counts as a variable. A missing
        /// FieldSpecifier is passed as null.
        /// </summary>
        public static bool IsAttribute(System.Xml.XmlNode xmlnode)
        {
            System.Xml.XmlNode AttIDItem;
            System.Xml.XmlNode FieldSpecifier;
            string FieldSpecifierValue;

            AttIDItem = xmlnode.Attributes.GetNamedItem("AttID");

            if (AttIDItem == null)
                return false;

            FieldSpecifierValue = null;
            FieldSpecifier = xmlnode.Attributes.GetNamedItem("FieldSpecifier");
            if (FieldSpecifier != null)
                FieldSpecifierValue = FieldSpecifier.Value;

            return IsAttribute(System.Web.HttpUtility.HtmlDecode(AttIDItem.Value), FieldSpecifierValue);
        }

        /// <summary>
        /// Column setters store these values with ToString, so the enum name such as "Top" is
        /// saved, not the number.
        /// </summary>
        public enum VAlign
        {
            Top = 1,
            Middle = 2,
            Bottom = 3
        };

        public enum HAlign
        {
            Left = 1,
            Center = 2,
            Right = 3
        };

        /// <summary>
        /// The constructors that take a Parent use "table" for both the layout name and the HTML
        /// name. The controlName overload also stores ControlName.
        /// </summary>
        public class Table : HTMLContainerTag
        {
            public const string Tag = "table";
            public Table(HTMLContainerTag Parent) : base("table", "table", Parent)
            {
            }
            public Table(System.Xml.XmlNode xmlnode, HTMLContainerTag Parent) : base(xmlnode, Parent)
            {
            }
            public Table(string controlName, HTMLContainerTag Parent) : base("table", "table", Parent)
            {
                ControlName = controlName;
            }

            /// <summary>
            /// Row uses "row" as its layout name and "tr" as its HTML name. Its constructors are
            /// internal, so outside code gets rows through AddRow or XML loading.
            /// </summary>
            public class Row : HTMLContainerTag
            {
                internal Row(HTMLContainerTag Parent) : base("row", "tr", Parent)
                {
                }

                internal Row(System.Xml.XmlNode xmlnode, HTMLContainerTag Parent) : base(xmlnode, Parent)
                {
                }

                /// <summary>
                /// Creates a cell whose parent is this row, appends it to the row's children and
                /// returns it.
                /// </summary>
                public Row.Column AddColumn()
                {
                    return this.AddChild(new Row.Column(this));
                }

                /// <summary>
                /// A table cell with layout name "cell" and HTML name "td". Its span and alignment
                /// properties can only be written, never read.
                /// </summary>
                public class Column : HTMLContainerTag
                {
                    public Column(HTMLContainerTag Parent) : base("cell", "td", Parent)
                    {

                    }

                    public Column(System.Xml.XmlNode xmlnode, HTMLContainerTag Parent) : base(xmlnode, Parent)
                    {

                    }

                    /// <summary>
                    /// Stores the number as text; for example, colSpan = 2 saves "2" under
                    /// "colSpan".
                    /// </summary>
                    public int colSpan
                    {
                        set { this.AddProperty("colSpan", value.ToString()); }
                    }

                    public int rowSpan
                    {
                        set { this.AddProperty("rowSpan", value.ToString()); }
                    }

                    /// <summary>
                    /// For example, hAlign = HAlign.Center saves "Center" under "hAlign".
                    /// </summary>
                    public WebForm.HAlign hAlign
                    {
                        set { this.AddProperty("hAlign", value.ToString()); }
                    }

                    public WebForm.VAlign vAlign
                    {
                        set { this.AddProperty("vAlign", value.ToString()); }
                    }

                    /// <summary>
                    /// For a cell, ControlName and themeClass are stored under "cellControlName"
                    /// and "cellClass" instead of the keys the base class uses.
                    /// </summary>
                    public override string ControlName
                    {
                        get { return this.GetProperty<string>("cellControlName"); }
                        set { this.AddProperty("cellControlName", value); }
                    }
                    public override string themeClass
                    {
                        get { return this.GetProperty<string>("cellClass"); }
                        set { this.AddProperty("cellClass", value); }
                    }
                } // Row.Column
            } // class Row
            /// <summary>
            /// Table body tag that uses "tbody" as both its layout name and its HTML name.
            /// </summary>
            public class Body : HTMLContainerTag
            {
                public const string Tag = "tbody";
                internal Body(HTMLContainerTag Parent) : base("tbody", "tbody", Parent)
                {
                    initialize();
                }

                internal Body(System.Xml.XmlNode xmlnode, HTMLContainerTag Parent) : base(xmlnode, Parent)
                {
                    initialize();
                }

                private void initialize()
                {
                }
            } // class Body
            /// <summary>
            /// Creates a row whose parent is this table, appends it and returns it so cells can be
            /// added with AddColumn.
            /// </summary>
            public Row AddRow()
            {
                return this.AddChild(new Row(this));
            }

        }

        /// <summary>
        /// Both constructors add tableType "Responsive", so every ResponsiveTable carries that
        /// property whether it is new or loaded from XML.
        /// </summary>
        public class ResponsiveTable : Table
        {
            public ResponsiveTable(string controlName, HTMLContainerTag Parent) : base(controlName, Parent)
            {
                Initialize();
            }
            public ResponsiveTable(System.Xml.XmlNode xmlnode, HTMLContainerTag Parent) : base(xmlnode, Parent)
            {
                Initialize();
            }

            private void Initialize()
            {
                AddProperty("tableType", "Responsive");
            }
        } // class ResponsiveTable

        /// <summary>
        /// A text block tag with layout name "textblock" and HTML name "gxtextblock". Caption and
        /// Event delegate to CommonProperties wrappers that Initialize creates. Both constructors
        /// call Initialize, so the wrappers exist before the properties are used. The caption
        /// wrapper is bound to the explicit key "caption".
        /// </summary>
        public class Text : HTMLTag
        {
            public Text(HTMLContainerTag Parent) : base("textblock", "gxtextblock", Parent)
            {
                Initialize();
            }

            public Text(System.Xml.XmlNode xmlnode, HTMLContainerTag Parent) : base(xmlnode, Parent)
            {
                Initialize();

            }

            private void Initialize()
            {
                EventProperty = new CommonProperties.Event(this);
                CaptionProperty = new CommonProperties.Caption(this, "caption");
            }
            public string Caption
            {
                get { return CaptionProperty.Value; }
                set { CaptionProperty.Value = value; }
            }
            public string Event
            {
                get { return EventProperty.Value; }
                set { EventProperty.Value = value; }
            }
            private CommonProperties.Caption CaptionProperty;
            private CommonProperties.Event EventProperty;
        }

        public class Attribute : HTMLTag
        {
            public enum labelPosition
            {
                None = 1,
                Left = 2
            }
            /// <summary>
            /// The name constructor stores the name under "attribute". FieldName reads AttID first
            /// and falls back to that value. For example, new Attribute("CustomerId", p) reports
            /// FieldName "CustomerId", and after FieldName = "X" the AttID value "X" wins.
            /// </summary>
            public Attribute(string name, HTMLContainerTag Parent) : base("data", "gxattribute", Parent) { this.AddProperty("attribute", name); }
            public Attribute(string LayoutTagName, string HTMLTagName, HTMLContainerTag Parent) : base(LayoutTagName, HTMLTagName, Parent) { }
            public Attribute(System.Xml.XmlNode xmlnode, HTMLContainerTag Parent) : base(xmlnode, Parent) { }

            virtual public string FieldName
            {
                get
                {
                    string attName;

                    attName = this.GetProperty<string>("AttID");

                    if (attName == null)
                        attName = this.GetProperty<string>("attribute");

                    return attName;
                }
                set { this.AddProperty("AttID", value); }
            }

            /// <summary>
            /// ControlName only has a getter here, and it simply returns FieldName.
            /// </summary>
            public override string ControlName { get => FieldName; }
            /// <summary>
            /// Despite its name, this setter writes "labelPosition", storing the enum name such as
            /// "Left".
            /// </summary>
            virtual public labelPosition hAlign
            {
                set { this.AddProperty("labelPosition", value.ToString()); }
            }
            virtual public string label
            {
                set { this.AddProperty("labelCaption", value); }
            }
            /// <summary>
            /// On a plain Attribute the getter returns null and the setter discards the value.
            /// Variable and Grid.Column override this with stored properties.
            /// </summary>
            virtual public bool? ReadOnly
            {
                get { return null; }
                set { }
            }
            virtual public ATT.Format_Enum? TextFormat
            {
                get { return this.GetEnumProperty<ATT.Format_Enum>("GxFormat"); }
                set { this.AddEnumProperty("GxFormat", value); }
            }
            virtual public string ControlTitle
            {
                get { return this.GetProperty<string>("ControlTitle"); }
                set { this.AddProperty("ControlTitle", value); }
            }
            virtual public string ControlValues
            {
                get { return this.GetProperty<string>("ControlValues"); }
                set { this.AddProperty("ControlValues", value); }
            }
            virtual public string ItemValue
            {
                get { return this.GetProperty<string>("ControlItemValues"); }
                set { this.AddProperty("ControlItemValues", value); }
            }
            virtual public string ItemDescription
            {
                get { return this.GetProperty<string>("ControlItemDescription"); }
                set { this.AddProperty("ControlItemDescription", value); }
            }
            virtual public string ItemCondition
            {
                get { return this.GetProperty<string>("ControlWhere"); }
                set { this.AddProperty("ControlWhere", value); }
            }
            virtual public bool? SortDescription
            {
                get { return this.GetBooleanProperty("ControlSortDescription"); }
                set { this.AddBooleanProperty("ControlSortDescription", value); }
            }
            virtual public ATT.InputType_Enum? InputType
            {
                get { return this.GetEnumProperty<ATT.InputType_Enum>("InputType"); }
                set { this.AddEnumProperty("InputType", value); }
            }
            virtual public ATT.Suggest_Enum? SuggestType
            {
                get { return this.GetEnumProperty<ATT.Suggest_Enum>("EditAutocomplete"); }
                set { this.AddEnumProperty("EditAutocomplete", value); }
            }
            virtual public int? SuggestMaxItems
            {
                get { return this.GetIntProperty("MaxItems"); }
                set { this.AddIntProperty("MaxItems", value); }
            }
            virtual public bool? CaseSensitive
            {
                get { return this.GetBooleanProperty("CaseSensitive"); }
                set { this.AddBooleanProperty("CaseSensitive", value); }
            }
            virtual public ATT.RadioDirection_Enum? RadioDirection
            {
                get { return this.GetEnumProperty<ATT.RadioDirection_Enum>("ControlDirection"); }
                set { this.AddEnumProperty("ControlDirection", value); }
            }
            virtual public ATT.FilterOperator_Enum? FilterOperator
            {
                get { return this.GetEnumProperty<ATT.FilterOperator_Enum>("FilterOperator"); }
                set { this.AddEnumProperty("FilterOperator", value); }
            }
            virtual public string InstantiatedAttributes
            {
                get { return this.GetProperty<string>("ControlRestrictedBy"); }
                set { this.AddProperty("ControlRestrictedBy", value); }
            }
            virtual public string InviteMessage
            {
                get { return this.GetProperty<string>("invitemsg"); }
                set { this.AddProperty("invitemsg", value); }
            }
            virtual public string CheckedValue
            {
                get { return this.GetProperty<string>("ControlCheckValue"); }
                set { this.AddProperty("ControlCheckValue", value); }
            }
            virtual public string UnCheckedValue
            {
                get { return this.GetProperty<string>("ControlUnCheckValue"); }
                set { this.AddProperty("ControlUnCheckValue", value); }
            }

            /// <summary>
            /// Reads and writes a custom property when IsResponsiveForm is set and an ordinary
            /// property otherwise. The flag must have the same value for the read as for the write,
            /// or the value is looked up in the other store.
            /// </summary>
            virtual public bool? EmptyItem
            {
                get
                {
                    if (IsResponsiveForm)
                        return this.GetBooleanCustomProperty("AddEmptyItem");
                    else
                        return this.GetBooleanProperty("AddEmptyItem");
                }
                set
                {
                    if (IsResponsiveForm)
                        this.AddBooleanCustomProperty("AddEmptyItem", value);
                    else
                        this.AddBooleanProperty("AddEmptyItem", value);
                }
            }
            virtual public string EmptyItemText
            {
                get { return this.GetProperty<string>("EmptyItemText"); }
                set { this.AddProperty("EmptyItemText", value); }
            }
            virtual public bool? AutoResize
            {
                get { return this.GetBooleanProperty("AutoResize"); }
                set { this.AddBooleanProperty("AutoResize", value); }
            }
            virtual public string Width
            {
                get { return this.GetProperty<string>("GxWidth"); }
                set { this.AddProperty("GxWidth", value); }
            }
            virtual public string Height
            {
                get { return this.GetProperty<string>("GxHeight"); }
                set { this.AddProperty("GxHeight", value); }
            }
            virtual public ATT.DataSourceFrom_Enum? DataSourceFrom
            {
                get { return this.GetEnumProperty<ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
                set { this.AddEnumProperty("DataSourceFrom", value); }
            }
            virtual public string DataProvider
            {
                get { return this.GetProperty<string>("DataProvider"); }
                set { this.AddProperty("DataProvider", value); }
            }
            virtual public string DataProviderParameters
            {
                get { return this.GetProperty<string>("DataProviderParameters"); }
                set { this.AddProperty("DataProviderParameters", value); }
            }
        }

        /// <summary>
        /// A Variable built from an Attribute object gets "&amp;" before the attribute's name. For
        /// example, att.Name "Price" is stored as "&amp;Price" under "attribute".
        /// </summary>
        public class Variable : Attribute
        {
            internal Variable(string LayoutTagName, string HTMLTagName, HTMLContainerTag Parent) : base(LayoutTagName, HTMLTagName, Parent) { }

            public Variable(Jalnora.Genexus.Common.Objects.Attribute att, HTMLContainerTag Parent) : this("&" + att.Name, Parent) { }
            public Variable(string varname, HTMLContainerTag Parent) : base(varname, Parent) { }
            public Variable(System.Xml.XmlNode xmlnode, HTMLContainerTag Parent) : base(xmlnode, Parent) { }

            override public bool? ReadOnly
            {
                get { return this.GetBooleanProperty("ReadOnly"); }
                set { this.AddBooleanProperty("ReadOnly", value); }
            }
            /// <summary>
            /// The getter and the setter both use the ordinary FieldSpecifier property.
            /// </summary>
            virtual public string FieldItem
            {
                get { return this.GetProperty<string>("FieldSpecifier"); }
                set { this.AddProperty("FieldSpecifier", value); }
            }
            /// <summary>
            /// Computed on first read and cached in m_ControlName, so later property changes do not
            /// alter it. BaseControlName wins if set. Otherwise, with no FieldItem, it uses
            /// FieldName, or "attribute" when FieldName is null. With a FieldItem, the resolver
            /// derives the name from it. For example, "&amp;Price" with no field specifier or base
            /// name gives "&amp;Price".
            /// </summary>
            public override string ControlName
            {
                get
                {
                    string attName;
                    if (m_ControlName == null)
                        if (BaseControlName != null)
                            m_ControlName = BaseControlName;
                        else if (FieldItem == null)
                            if (this.FieldName == null)
                            {
                                attName = GetProperty<string>("attribute");
                                m_ControlName = attName;
                            }
                            else
                                m_ControlName = this.FieldName;
                        else
                            m_ControlName = OBJ_CTRL_NAME_DefaultResolver.GetControlNameFromField(FieldItem);

                    return m_ControlName;
                }
            }
            /// <summary>
            /// Strips one leading '&amp;': "&amp;Price" becomes "Price", and "Price" is returned
            /// unchanged. ControlName must be non-null and non-empty.
            /// </summary>
            public string ControlNameNoAmperSign
            {
                get
                {
                    string controlName = ControlName;
                    if (controlName[0] == '&')
                        return controlName.Substring(1);
                    else
                        return controlName;
                }
            }
            /// <summary>
            /// Drops the first character unconditionally. "&amp;Price" gives "Price", so FieldName
            /// must be set and start with '&amp;'.
            /// </summary>
            public virtual string FieldNameNoAmperSign
            {
                get { return FieldName.Substring(1); }
            }
            /// <summary>
            /// Cache for ControlName; it stays null until the getter first runs.
            /// </summary>
            string m_ControlName;
        }
        /// <summary>
        /// Layout name "action" and HTML name "input". Unlike Text, its caption wrapper is built
        /// without an explicit key.
        /// </summary>
        public class Button : HTMLTag
        {
            public Button(HTMLContainerTag Parent) : base("action", "input", Parent)
            {
                Initialize();
            }

            public Button(System.Xml.XmlNode xmlnode, HTMLContainerTag Parent) : base(xmlnode, Parent)
            {
                Initialize();
            }

            private void Initialize()
            {
                EventProperty = new CommonProperties.Event(this);
                CaptionProperty = new CommonProperties.Caption(this);
            }
            public string Caption
            {
                get { return CaptionProperty.Value; }
                set { CaptionProperty.Value = value; }
            }
            public string Event
            {
                get { return EventProperty.Value; }
                set { EventProperty.Value = value; }
            }
            private CommonProperties.Caption CaptionProperty;
            private CommonProperties.Event EventProperty;
        }

        /// <summary>
        /// Can only be built from XML. Its event wrapper is bound to the key "eventGX".
        /// </summary>
        public class Image : HTMLTag
        {
            public const string Tag = "img";
            public Image(System.Xml.XmlNode xmlnode, HTMLContainerTag Parent) : base(xmlnode, Parent)
            {
                Initialize();
            }
            private void Initialize()
            {
                EventProperty = new CommonProperties.Event(this, "eventGX");
            }

            public string ImageReference
            {
                get { return this.GetProperty<string>("imagereference"); }
                set { this.AddProperty("imagereference", value); }
            }

            public string ImageSource
            {
                get { return this.GetProperty<string>("srcGX"); }
                set { this.AddProperty("srcGX", value); }
            }

            virtual public string AlternateText
            {
                get { return this.GetProperty<string>("alt"); }
                set { this.AddProperty("alt", value); }
            }
            public string Event
            {
                get { return EventProperty.Value; }
                set { EventProperty.Value = value; }
            }
            private CommonProperties.Event EventProperty;
        }

        public class ErrorViewer : HTMLTag
        {
            public ErrorViewer(HTMLContainerTag Parent) : base("errorviewer", "gxerrorviewer", Parent) { }
            public ErrorViewer(System.Xml.XmlNode xmlnode, HTMLContainerTag Parent) : base(xmlnode, Parent) { }
        }

        public class ContentHolder : HTMLTag
        {
            public const string Tag = "contentholder";
            public ContentHolder(System.Xml.XmlNode xmlnode, HTMLContainerTag Parent) : base(xmlnode, Parent)
            {
            }
        }

        /// <summary>
        /// The name constructor assigns ControlName through the property, after the base
        /// constructor has set the "component" and "gxwebcomponent" tags.
        /// </summary>
        public class WebComponent : HTMLTag
        {
            public WebComponent(System.Xml.XmlNode xmlnode, HTMLContainerTag Parent) : base(xmlnode, Parent) { }
            public WebComponent(string ControlName, HTMLContainerTag Parent) : base("component", "gxwebcomponent", Parent) { this.ControlName = ControlName; }
        }

        /// <summary>
        /// Layout name "simplegrid" and HTML name "gxgrid". MaxRows, ControlOrder and Conditions
        /// pick custom or ordinary properties based on IsResponsiveForm, so each value must be read
        /// with the same flag it was written with.
        /// </summary>
        public class Grid : HTMLContainerTag
        {
            public Grid(HTMLContainerTag Parent) : base("simplegrid", "gxgrid", Parent) { }
            public Grid(System.Xml.XmlNode xmlnode, HTMLContainerTag Parent) : base(xmlnode, Parent) { }

            public int? MaxRows
            {
                get
                {
                    if (IsResponsiveForm)
                        return GetCustomProperty<int>("MaxRows");
                    else
                        return this.GetIntProperty("MaxRows");
                }
                set
                {
                    if (IsResponsiveForm)
                        this.AddCustomProperty("MaxRows", value);
                    else
                        this.AddIntProperty("MaxRows", value);
                }
            }
            virtual public string ControlOrder
            {
                get
                {
                    if (IsResponsiveForm)
                        return GetCustomProperty<string>("ControlOrder");
                    else
                        return this.GetProperty<string>("ControlOrder");
                }
                set
                {
                    if (IsResponsiveForm)
                        this.AddCustomProperty("ControlOrder", value);
                    else
                        this.AddProperty("ControlOrder", value);
                }
            }

            virtual public string Conditions
            {
                get
                {
                    if (IsResponsiveForm)
                        return GetCustomProperty<string>("ControlWhere");
                    else
                        return this.GetProperty<string>("ControlWhere");
                }
                set
                {
                    if (IsResponsiveForm)
                        this.AddCustomProperty("ControlWhere", value);
                    else
                        this.AddProperty("ControlWhere", value);
                }
            }

            /// <summary>
            /// Adds a Grid.Column that stores the attribute or variable name under "attribute", and
            /// returns it.
            /// </summary>
            public Grid.Column AddColumn(string attOrVarName)
            {
                return this.AddChild(new Grid.Column(attOrVarName, this));
            }

            /// <summary>
            /// A grid column that reuses Variable's naming logic, with layout name "item" and HTML
            /// name "gxcolumn".
            /// </summary>
            public class Column : Variable
            {
                public Column(string name, HTMLContainerTag Parent) : base("item", "gxcolumn", Parent) { this.AddProperty("attribute", name); }
                public Column(System.Xml.XmlNode xmlnode, HTMLContainerTag Parent) : base(xmlnode, Parent) { }

                /// <summary>
                /// Runs WebForm.IsAttribute on FieldName and FieldItem. "CustomerId" with no field
                /// specifier is an attribute column, while "&amp;Total" is a variable column.
                /// FieldName must be non-empty.
                /// </summary>
                public bool IsAttributeColumn
                {
                    get
                    {
                        return WebForm.IsAttribute(this.FieldName, this.FieldItem);
                    }
                }
                public bool IsVariableColumn
                {
                    get
                    {
                        return !IsAttributeColumn;
                    }
                }
                /// <summary>
                /// Both return the column itself, typed as Attribute or as Variable.
                /// </summary>
                public Attribute Attribute { get { return this; } }
                public Variable Variable { get { return this; } }
                /// <summary>
                /// Cached after the first read. It uses ColTitleExpression when present, or else
                /// builds a default from ControlName, such as "=&amp;Total.ColumnTitle". The setter
                /// updates both the cache and the stored expression.
                /// </summary>
                virtual public string Title
                {
                    get
                    {
                        if (m_Title == null)
                        {
                            m_Title = GetProperty<string>("ColTitleExpression");
                            if (m_Title == null)
                                m_Title = "=" + ControlName + ".ColumnTitle";
                        }
                        return m_Title;
                    }
                    set
                    {
                        m_Title = value;
                        this.AddProperty("ColTitleExpression", value);
                    }
                }
                /// <summary>
                /// Visible, Width and ReadOnly are always stored as custom "Col..." properties,
                /// whatever IsResponsiveForm holds.
                /// </summary>
                virtual public bool? Visible
                {
                    get { return this.GetBooleanCustomProperty("ColVisible"); }
                    set { this.AddBooleanCustomProperty("ColVisible", value); }
                }
                public override string Width
                {
                    get { return this.GetCustomProperty<string>("ColWidth"); }
                    set { this.AddCustomProperty("ColWidth", value); }
                }
                public override bool? ReadOnly
                {
                    get { return this.GetBooleanCustomProperty("ColReadOnly"); }
                    set { this.AddBooleanCustomProperty("ColReadOnly", value); }
                }
                /// <summary>
                /// Reads ColAttId first, then "attribute". The setter writes ColAttId instead of
                /// Attribute's AttID.
                /// </summary>
                public override string FieldName
                {
                    get
                    {
                        string attName;
                        attName = this.GetProperty<string>("ColAttId");

                        if (attName == null)
                            attName = this.GetProperty<string>("attribute");

                        return attName;
                    }
                    set { this.AddProperty("ColAttId", value); }
                }
                string m_Title;
            } // class Column
        } // class Grid

        /// <summary>
        /// Can only be built from XML. MaxRows, Order and Conditions always use ordinary
        /// properties, under the same keys as the non-responsive path of Grid.
        /// </summary>
        public class FreeStyleGrid : HTMLContainerTag
        {
            public const string Tag = "gxfreestyle";
            public FreeStyleGrid(System.Xml.XmlNode xmlnode, HTMLContainerTag Parent) : base(xmlnode, Parent) { }


            public int? MaxRows
            {
                get { return this.GetIntProperty("MaxRows"); }
                set { this.AddIntProperty("MaxRows", value); }
            }
            virtual public string Order
            {
                get { return this.GetProperty<string>("ControlOrder"); }
                set { this.AddProperty("ControlOrder", value); }
            }

            virtual public string Conditions
            {
                get { return this.GetProperty<string>("ControlWhere"); }
                set { this.AddProperty("ControlWhere", value); }
            }
        }
    } // class WebForm
}
