using System;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Navigation;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace REVIT_WPF
{
    /// <summary>
    /// The online library in a browser, kept in front of Revit. When apiCall is set, a link to a
    /// Revit family file is downloaded and handed to Revit instead of being browsed: dlCase 0
    /// loads it into the project, dlCase 1 loads it and puts it in place of Ele (of every
    /// instance of Ele's type when All is set).
    /// </summary>
    public partial class MainWindow : Window
    {
        readonly EventHandlerWithStringArg eventhandler;
        readonly EventHandlerWithWpfArg eventhandlerWpf;
        readonly bool apiCall;
        readonly int dlCase;

        public MainWindow(UIApplication uiapp, EventHandlerWithStringArg eventhandler,
            EventHandlerWithWpfArg eventhandlerWpf, string url, bool apiCall, int dlCase, Element ele, bool all)
        {
            InitializeComponent();
            new WindowInteropHelper(this).Owner = uiapp.MainWindowHandle;
            this.eventhandler = eventhandler;
            this.eventhandlerWpf = eventhandlerWpf;
            this.apiCall = apiCall;
            this.dlCase = dlCase;
            Ele = ele;
            All = all;
            browser.Navigate(url);
        }

        /// <summary>The element to replace.</summary>
        public Element Ele { get; }
        /// <summary>Whether every instance of Ele's type is replaced too.</summary>
        public bool All { get; }
        /// <summary>The family file last downloaded from the page.</summary>
        public string FamilyPath { get; private set; }

        void Browser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            if (!apiCall || e.Uri == null || !e.Uri.AbsolutePath.EndsWith(".rfa", StringComparison.OrdinalIgnoreCase))
                return;

            e.Cancel = true;
            FamilyPath = Path.Combine(Path.GetTempPath(), Path.GetFileName(e.Uri.LocalPath));
            using (WebClient client = new WebClient())
                client.DownloadFile(e.Uri, FamilyPath);

            if (dlCase == 1)
                eventhandlerWpf.Raise(this);
            else
                eventhandler.Raise(FamilyPath);
        }
    }
}
