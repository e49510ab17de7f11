/*
 * Holds two helpers: a converter that shows enum values by their Description attribute, and an
 * update check. The update check downloads a version file into a folder under roaming AppData and
 * compares it with the running version. The downloaded text goes into a static field that New
 * exposes, so New is filled only after a check has read the file.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using Syncfusion.UI.Xaml.Charts;

using System.Net;

namespace ExcelAddIn1
{
    /// <summary>
    /// This is used for getting the type description for display
    /// </summary>
    public class EnumDescriptionTypeConverter : EnumConverter
    {
        public EnumDescriptionTypeConverter(Type type)
            : base(type)
        {
        }
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                if (value != null)
                {
                    var fieldInfo = value.GetType().GetField(value.ToString());
                    if (fieldInfo != null)
                    {
                        var attribs = (DescriptionAttribute[])fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);
                        return ((attribs.Length > 0) && (!string.IsNullOrEmpty(attribs[0].Description))) ? attribs[0].Description : value.ToString();
                    }
                }
                // Reached for a null value, or for one whose ToString names no single field, such
                // as a combination of flags.
                return string.Empty;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    public class ExDEGAUpdater
    {
        public static string New { get { return newVersion; } set { newVersion = value; } }
        public const string urlInfo = "https://updates.example/ExDEGA/version.info";
        public const string urlExDEGA = "https://updates.example/ExDEGA/ExDEGA%20";
        private static string directoryPath;
        private static string newVersion;


        public static bool UpdateCheck(string current)
        {
            directoryPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\lordalor\\ExDEGA\\";
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }

            // Any failure, in the download, in file access or in parsing either string as a
            // Version, makes the check report no update. Versions compare by numeric parts, so
            // 1.2.10 counts as newer than 1.2.9.
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.DownloadFile(urlInfo, directoryPath + "version.info");
                    // newVersion is set before parsing, so New may hold text even when the check
                    // returns false.
                    newVersion = File.ReadAllText(directoryPath + "version.info");

                    // true when a newer version is available
                    return new Version(newVersion.Trim()).CompareTo(new Version(current)) > 0;
                }
            }
            catch (Exception)
            {
                return false;
            }

        }

    }

}
