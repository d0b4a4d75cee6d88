/*
 * Holds the lookup tables used for previews and serialises them to and from XML: image controls,
 * objects, colour palettes and colours. Each Add method appends an entry only if the list does not
 * already contain an equal one, and returns whether it was added. The Get methods do a linear scan
 * and return the first match, or null or false when nothing matches. Colors differs from the other
 * lists: it is kept sorted and is created lazily.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace LanviRa.Utils.Preview.StaticMaps
{
    [XmlRoot("PreviewStaticMaps")]
    public class PreviewStaticMaps
    {
        [XmlArrayItem("image")] [XmlArray("images")]
        public List<ImageControlStaticMap> Images;

        [XmlArrayItem("object")] [XmlArray("objects")]
        public List<ObjectStaticMap> Objects;

        [XmlArray("colorPalettes")] [XmlArrayItem("colorPalette")]
        public List<PreviewColorPalette> ColorPalettes;

        [XmlArrayItem("color")] [XmlArray("colors")]
        public List<PreviewColor> Colors;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PreviewStaticMaps()
        {
            // Colors is left null here. AddThemeColor creates it on first use, and GetPreviewColor
            // returns null while it is still null.
            Images = new List<ImageControlStaticMap>();
            Objects = new List<ObjectStaticMap>();
            ColorPalettes = new List<PreviewColorPalette>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AddImage(ImageControlStaticMap image)
        {
            // Contains uses the element type's equality, so what counts as a duplicate depends on
            // that type. A duplicate is not added and the method returns false.
            if (Images.Contains(image))
                return false;
            Images.Add(image);
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetImageFileName(string controlName, string className)
        {
            // The control name and the class name must both match. If nothing matches, image is
            // null and so is the returned file name.
            ImageControlStaticMap image = Images.FirstOrDefault(x =>
                x.ControlName == controlName && x.ClassName == className);
            return image?.FileName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AddObject(ObjectStaticMap @object)
        {
            if (Objects.Contains(@object))
                return false;
            Objects.Add(@object);
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AddColorPalette(PreviewColorPalette colorPalette)
        {
            if (ColorPalettes.Contains(colorPalette))
                return false;
            ColorPalettes.Add(colorPalette);
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PreviewColorPalette GetColorPaletteByName(string qualifiedName)
        {
            return ColorPalettes.FirstOrDefault(x => x.Name == qualifiedName);
        }
        
        /// <summary>
        /// On a miss, the out values are set to img, null and null, so callers must check the
        /// return value before using them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetObjectByFileName(string fileName, out ObjectType type, out string themeName, out string qualifiedName)
        {
            ObjectStaticMap objectByName = Objects.FirstOrDefault(x => x.FileName == fileName);
            if (objectByName == null)
            {
                type = ObjectType.img;
                themeName = null;
                qualifiedName = null;
                return false;
            }
            type = objectByName.Type;
            // Only ImageStaticMap entries carry a theme name. For any other entry, themeName is
            // null.
            if (objectByName is ImageStaticMap mapByName)
                themeName = mapByName.ThemeName;
            else
                themeName = null;
            qualifiedName = objectByName.QualifiedName;
            return true;
        }

        public enum ObjectType
        {
            img,
            theme,
            colpal
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ObjectStaticMap GetObject(ObjectType type, string qualifiedName)
        {
            return Objects.FirstOrDefault(x => x.Type == type && x.QualifiedName == qualifiedName);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ImageStaticMap GetObject(string themeName, string qualifiedName)
        {
            // The theme name is read only from ImageStaticMap entries. Any other entry is compared
            // as if its theme name were null.
            return Objects.FirstOrDefault(x =>
            {
                string name = null;
                if (x is ImageStaticMap map)
                    name = map.ThemeName;
                return x.Type == ObjectType.img && name == themeName && x.QualifiedName == qualifiedName;
            }) as ImageStaticMap;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AddThemeColor(PreviewColor themeColor)
        {
            if (Colors == null)
                Colors = new List<PreviewColor>();
            // Insertion keeps Colors in ascending CompareTo order. The loop skips smaller entries
            // and inserts before the first larger one. For example, adding B to [A, C] skips A and
            // inserts before C, giving [A, B, C]. An entry that compares equal rejects the new
            // colour.
            for (int i = 0; i < Colors.Count; i++)
            {
                int v = Colors[i].CompareTo(themeColor);
                if (v == 0)
                    return false;
                if (v <= 0) continue;
                Colors.Insert(i, themeColor);
                return true;
            }
            // No existing entry was larger, so the new colour goes at the end. This also covers an
            // empty list.
            Colors.Add(themeColor);
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PreviewColor GetPreviewColor(string colorName)
        {
            // Name.CompareTo is called on each entry, so an entry with a null Name would throw
            // here.
            return Colors?.FirstOrDefault(x => x.Name.CompareTo(colorName) == 0);
        }
    }
}
