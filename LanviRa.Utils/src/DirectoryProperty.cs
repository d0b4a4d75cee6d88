/*
 * Stores a directory as a typed property value and exposes it as a plain path string, so callers
 * can read, write and check the directory on disk through that string form.
 */
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.CustomTypes;
using System.IO;
using System.Runtime.CompilerServices;

namespace LanviRa.Utils
{
    public class DirectoryProperty : Property<Jalnora.Genexus.Common.CustomTypes.DirectoryType>
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string GetStringValue(IPropertyBag kbobject)
        {
            var dirtype = this.GetValue(kbobject);
            return dirtype == null ? null : dirtype.Location;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void SetStringValue(IPropertyBag kbobject, string value)
        {
            this.SetValue(kbobject, new DirectoryType(value));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool DirectoryExists(IPropertyBag kbobject)
        {
            // A missing value or an empty location returns false without touching the file system.
            var dir = GetStringValue(kbobject);
            if (string.IsNullOrEmpty(dir))
                return false;
            return Directory.Exists(dir);
        }
    }
}
