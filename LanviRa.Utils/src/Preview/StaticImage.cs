/*
 * Exposes a model image, looked up by Name, as an editable preview asset tied to the preview
 * provider's current style. The Image object is fetched or created once and given an item for the
 * style if it has none. The item and the file path supplied by the provider are cached, and both
 * caches are cleared when the provider raises its style-changed event. Setting FilePath or
 * LocalizableImage writes new content into the item and the path's file and marks the image dirty.
 * Save persists it, merging into an existing image of the same name while the cached one is still
 * in insert mode.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Types;
using Jalnora.Udm.Framework;

namespace LanviRa.Utils.Preview
{
    public class StaticImage
    {
        private LanviRaPreviewProvider m_previewProvider;
        public readonly string Name;
        public readonly string Description;

        private KBObject StyleKBObject => m_previewProvider.StyleObject.KBObject;
        private string ThemeQualifiedName => m_previewProvider.StyleQualifiedName;
        private KBModel Model => Context.Model;

        public StaticImage(LanviRaPreviewProvider previewProvider, string name, string description)
        {
            m_previewProvider = previewProvider;
            Name = name;
            Description = description;

            // The handler clears only the path and item caches; m_image is kept, so the same Image
            // object is used across style changes.
            m_previewProvider.OnStyleChanged += M_previewProvider_OnThemeChanged;
        }

        private void M_previewProvider_OnThemeChanged()
        {
            m_originalPath = null;
            m_imageItem = null;
        }

        private string m_originalPath;
        public string OriginalPath
        {
            get
            {
                if (m_originalPath == null)
                {
                    // Computed lazily; reading Image here may create the image and add an item for
                    // the style.
                    m_originalPath = m_previewProvider.GetImagePath(Image, ThemeQualifiedName, Name);
                }
                return m_originalPath;
            }
        }

        public string FilePath
        {
            get => OriginalPath;
            set
            {
                // Writing is skipped when the new path equals the current path.
                if (OriginalPath != value)
                    SetFilePath(value);
            }
        }

        private void SetFilePath(string value)
        {
            // The name is read before LoadFile and restored afterwards, then the item is written
            // back to OriginalPath so the preview file matches it.
            string name = ImageItem.Image.Name;
            ImageItem.Image.LoadFile(value);
            ImageItem.Image.Name = name;
            ImageItem.Image.SaveToFile(OriginalPath);
            Image.Dirty = true;
        }

        public LocalizableImageReference LocalizableImage
        {
            get => new LocalizableImageReference(Image.Key);
            set
            {
                if (value != LocalizableImageReference.None)
                {
                    Image image = KBObject.Get(Model, value.EntityKey) as Image;
                    if (image != null)
                    {
                        // Copies the chosen image's item for the current style over the preview
                        // file. SetFilePath then reloads the item from that same path and marks
                        // the image dirty.
                        KBObjectUtils.GetImageItem(image, StyleKBObject?.Key, null, null).Image.SaveToFile(OriginalPath);
                        SetFilePath(OriginalPath);
                    }
                }
            }
        }

        private Image m_image;

        public Image Image
        {
            get
            {
                return ImageForStyle(this.StyleKBObject);
            }
        }

        public Image ImageForStyle(KBObject styleKbObject)
        {
            // Cached after the first call, so styleKbObject only matters the first time.
            if (m_image == null)
            {
                m_image = Image.Get(Model, Name);
                if (m_image == null)
                {
                    m_image = new Image(Model);
                    m_image.Name = Name;
                }

                // m_image must already be set here, because AddImageItem reads Image and
                // OriginalPath, which both call back into this method; with m_image still null
                // that call would recurse.
                if (!ImageUtils.HasImagesFor(m_image, styleKbObject?.Key, null, null, null))
                {
                    AddImageItem(styleKbObject);
                }
            }
            return m_image;
        }

        private void AddImageItem(KBObject styleKbObject)
        {
            m_imageItem = new ImageItem(Model);
            // The item's content is loaded from the provider's path for this style.
            m_imageItem.Image = SingleImage.FromFile(Model, OriginalPath);
            m_imageItem.Image.Name = Name;
            m_imageItem.Image.Description = Description;
            if (styleKbObject != null)
                m_imageItem.ThemeReference = new KBObjectReference(styleKbObject);
            Image.LocalizableImagePart.Images.Add(m_imageItem);
        }

        private ImageItem m_imageItem;
        private ImageItem ImageItem
        {
            get
            {
                if (m_imageItem == null)
                {
                    m_imageItem = ImageUtils.GetImageItemFor(
                        Image,
                        StyleKBObject?.Key,
                        null,
                        null,
                        null);
                    // AddImageItem assigns m_imageItem as a side effect.
                    if (m_imageItem == null)
                    {
                        AddImageItem(StyleKBObject);
                    }
                    // Also applied to an existing item found above, so it points at the current
                    // style object.
                    if (StyleKBObject != null)
                        m_imageItem.ThemeReference = new KBObjectReference(StyleKBObject);
                }
                return m_imageItem;
            }
        }

        public void Save()
        {
            // An unsaved image whose qualified name already exists has its description, dirty flag
            // and items copied onto the existing image, which is saved in its place.
            if (Image.Mode == Mode.Insert)
            {
                Image img = Image.Get(Model, Image.QualifiedNameString);
                if (img != null)
                {
                    img.Description = Image.Description;
                    img.Dirty = Image.Dirty;
                    // All existing items are removed first, so the stored image ends with exactly
                    // this image's items.
                    img.LocalizableImagePart.Images.RemoveAll(x => true);
                    foreach (ImageItem item in Image.LocalizableImagePart.Images)
                    {
                        img.LocalizableImagePart.Images.Add(item);
                    }
                    img.Save();
                    return;
                }
            }
            else if (Image.Dirty)
            {
                // The dirty flag is passed on to the localizable part before saving.
                Image.LocalizableImagePart.Dirty = true;
            }

            Image.Save();
        }
    }
}
