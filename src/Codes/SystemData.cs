using System;
using System.IO;
using System.Reflection;
using System.Windows;

namespace dxfQR.Codes
{
    public static class SystemData
    {
        public static string App_Version
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        /// <summary>
        /// The text of a WPF resource file of this assembly, such as "Files/history.txt".
        /// </summary>
        public static string LoadResourceTextFiles(string path)
        {
            using (StreamReader sr = new StreamReader(Application.GetResourceStream(new Uri(path, UriKind.Relative)).Stream))
            {
                return sr.ReadToEnd();
            }
        }
    }
}
