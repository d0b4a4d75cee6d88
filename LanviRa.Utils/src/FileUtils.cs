using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using Jalnora.Common.Helpers.IO;

namespace LanviRa.Utils
{
    public static class FileUtils
    {
        #region Public Methods
        public static void Delete(string fileName)
        {
            File.Delete(fileName);
        }

        public static string GetTemporaryDirectory(string prefix = "")
        {
            // The random name is appended right after the prefix, so a prefix of "job_" gives a
            // folder like "job_x3k2.tmp" under the user's temp path.
            string tempDirectory = Path.Combine(Path.GetTempPath(), prefix + Path.GetRandomFileName());
            Directory.CreateDirectory(tempDirectory);
            return tempDirectory;
        }

        public static string GetTemporaryFile(string prefix="")
        {
            // GetTempFileName creates an empty file in the temp folder, but only its bare name,
            // with the prefix added, is returned; the created file stays behind.
            return prefix + Path.GetFileName(Path.GetTempFileName());
        }

        public static void CreateDirectory(string directory)
        {
            try
            {
                Directory.CreateDirectory(directory);
            }
            catch (IOException) { }
        }

        public static string FindInPath(string fileName)
        {
            // Returns the matching PATH directory rather than the full file path, or null when no
            // entry contains the file.
            return Environment.GetEnvironmentVariable("PATH").Split(';')
                .FirstOrDefault(p => File.Exists(Path.Combine(p, fileName)));
        }

        public static string UrlToFile(string srcFileName)
        {
            if (srcFileName.StartsWith("file://"))
            {
                srcFileName = srcFileName.Substring(7);
                if (srcFileName.StartsWith("/")) srcFileName = srcFileName.Substring(1);
            }
            return srcFileName.Replace("/", "\\");
        }

        public static string FileToUrl(string fileName)
        {
            return "file:///" + SecurityElement.Escape(fileName.Replace("\\", "/"));
        }

        [DllImport("shlwapi.dll", CharSet = CharSet.Auto)]
        static extern bool PathCompactPathEx([Out] StringBuilder pszOut, string szPath, int cchMax, int dwFlags);

        public static string PathShortener(string path, int length)
        {
            // The extra character leaves room for the terminating null, which the native call
            // counts within its size limit.
            var pathBuilder = new StringBuilder(length + 1);
            PathCompactPathEx(pathBuilder, path, length, 0);
            return pathBuilder.ToString();
        }

        public static void Copy(string from, string to)
        {
            // Open throws when the source is missing; File.Create overwrites any existing
            // destination.
            using (FileStream source = new FileStream(from, FileMode.Open), destination = File.Create(to))
            {
                source.CopyTo(destination);
            }
        }
    
        public static bool GetFileFlag(string fileName)
        {
            return HiddenFeatureFlag.GetFileFlag(fileName);
        }
        #endregion

    }
}
