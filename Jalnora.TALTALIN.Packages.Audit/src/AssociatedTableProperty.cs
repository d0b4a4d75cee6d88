/*
 * Defines a single shared property that holds a knowledge-base object reference and is configured
 * with reference settings when the class is first used.
 */
using Jalnora.Architecture.Common.Objects;
using LanviRa.Utils;
using Jalnora.Common.Properties;

namespace Jalnora.TALTALIN.Packages.Audit
{
  public class AssociatedTableProperty : Property<KBObjectReference>
  {
    private static AssociatedTableProperty m_AssociatedTable;

    public static AssociatedTableProperty Instance
    {
      get { return m_AssociatedTable; }
    }

    public static PropDefinition PropertyDefinition
    {
      get { return m_AssociatedTable.Definition; }
    }
    /// <summary>
    /// The static constructor attaches the settings: use the design model, reject a none value, and
    /// leave the reference type undefined.
    /// </summary>
    static AssociatedTableProperty()
    {
      m_AssociatedTable = new AssociatedTableProperty();
      {
        KBObjectReferenceSettingsAttribute attr = new KBObjectReferenceSettingsAttribute();
        attr.UseDesignModel = true;
        attr.AllowNone = false;
        attr.DeclareReferences = ReferenceType.Undefined;
        m_AssociatedTable.AddAttribute(attr);
      }
    }

  }

}
