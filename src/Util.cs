using System;
using System.Diagnostics;

namespace REVIT_WPF
{
    /// <summary>
    /// Library addresses and error reporting shared by App and the commands.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// The library's page for one product: action names the page ("similar", "properties"),
        /// value is the product's library id and versionNumber the running Revit's version.
        /// </summary>
        public static string CreateURL(string action, string value, string versionNumber)
        {
            return "http://library.example/" + action + "?id=" + Uri.EscapeDataString(value) +
                "&version=" + versionNumber;
        }

        /// <summary>
        /// Writes the message to the debug output only. App.RibbonPanel hands it the expected
        /// "already exists" exceptions on every start, so it must never show a dialog.
        /// </summary>
        public static void HandleError(Exception ex)
        {
            Debug.WriteLine(ex.Message);
        }
    }
}
