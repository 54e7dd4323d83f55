using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace REVIT_WPF
{
    /// <summary>
    /// An external event that carries one argument to Revit. The constructor creates the event, so
    /// it has to run in Revit's API context. Revit runs Execute on its own thread while Raise may
    /// come from the window's thread, so the argument is kept under a lock.
    /// </summary>
    public abstract class RevitEventWrapper<T> : IExternalEventHandler
    {
        readonly object _lock = new object();
        readonly ExternalEvent _revitEvent;
        T _savedArgs;

        protected RevitEventWrapper()
        {
            _revitEvent = ExternalEvent.Create(this);
        }

        public void Raise(T args)
        {
            lock (_lock)
                _savedArgs = args;
            _revitEvent.Raise();
        }

        public void Execute(UIApplication app)
        {
            T args;
            lock (_lock)
                args = _savedArgs;
            Execute(app, args);
        }

        public abstract void Execute(UIApplication app, T args);

        public string GetName()
        {
            return GetType().Name;
        }
    }

    /// <summary>Loads the family file at the given path into the active document.</summary>
    public class EventHandlerWithStringArg : RevitEventWrapper<string>
    {
        public override void Execute(UIApplication app, string path)
        {
            Document doc = app.ActiveUIDocument.Document;
            using (Transaction t = new Transaction(doc, "Load dalvovio family"))
            {
                t.Start();
                Family family;
                doc.LoadFamily(path, out family);
                t.Commit();
            }
        }
    }

    /// <summary>
    /// Loads the window's downloaded family, or takes the one of that name already in the project,
    /// and gives its first type to the window's element, or to every instance of that element's
    /// type when All is set.
    /// </summary>
    public class EventHandlerWithWpfArg : RevitEventWrapper<MainWindow>
    {
        public override void Execute(UIApplication app, MainWindow window)
        {
            Document doc = app.ActiveUIDocument.Document;
            using (Transaction t = new Transaction(doc, "Replace with dalvovio family"))
            {
                t.Start();
                Family family;
                if (!doc.LoadFamily(window.FamilyPath, out family))
                {
                    string name = Path.GetFileNameWithoutExtension(window.FamilyPath);
                    family = new FilteredElementCollector(doc).OfClass(typeof(Family))
                        .Cast<Family>().First(f => f.Name == name);
                }

                FamilySymbol symbol = doc.GetElement(family.GetFamilySymbolIds().First()) as FamilySymbol;
                if (!symbol.IsActive)
                    symbol.Activate();

                ElementId typeId = window.Ele.GetTypeId();
                if (window.All)
                {
                    foreach (Element e in new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance))
                        .Where(e => e.GetTypeId().Equals(typeId)).ToList())
                        e.ChangeTypeId(symbol.Id);
                }
                else
                {
                    window.Ele.ChangeTypeId(symbol.Id);
                }
                t.Commit();
            }
        }
    }
}
