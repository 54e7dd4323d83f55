using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Threading;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RevitHost
{
    /// <summary>
    /// Does Revit's part on the stand-in for Revit's API: loads the add-in that REVIT_WPF.addin
    /// names, builds its ribbon and prints it, and runs the command of the button named on the
    /// command line.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            XElement addIn = XDocument.Load(Path.Combine(folder, "REVIT_WPF.addin")).Root.Element("AddIn");
            Assembly assembly = Assembly.LoadFrom(Path.Combine(folder, addIn.Element("Assembly").Value));
            IExternalApplication app = (IExternalApplication)assembly.CreateInstance(addIn.Element("FullClassName").Value);

            // Revit's own UI is a WPF application: the add-in's pack URIs and windows need one.
            new System.Windows.Application();
            UIControlledApplication ribbon = new UIControlledApplication();
            app.OnStartup(ribbon);

            List<PushButton> buttons = new List<PushButton>();
            foreach (RibbonPanel panel in ribbon.GetRibbonPanels("dalvovio"))
            {
                Console.WriteLine(panel.Name);
                foreach (RibbonItem item in panel.GetItems())
                {
                    PulldownButton pulldown = item as PulldownButton;
                    if (pulldown != null)
                        Console.WriteLine("  " + pulldown.Name + ":");
                    foreach (PushButton button in pulldown != null ? pulldown.GetItems() : new[] { (PushButton)item })
                    {
                        Console.WriteLine((pulldown != null ? "    " : "  ") + button.Name + " -> " + button.ClassName);
                        buttons.Add(button);
                    }
                }
            }
            if (args.Length == 0)
                return;

            IExternalCommand command = (IExternalCommand)assembly.CreateInstance(buttons.First(b => b.Name == args[0]).ClassName);
            UIApplication uiapp = new UIApplication(new Autodesk.Revit.ApplicationServices.Application());
            uiapp.OpenAndActivateDocument("Project1.rvt");
            string message = "";
            Console.WriteLine(command.Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
            // Revit's UI thread goes on pumping messages, which the add-in's windows need.
            Dispatcher.Run();
        }
    }
}
