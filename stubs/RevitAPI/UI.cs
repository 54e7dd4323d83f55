// Stand-in for Revit's API (the RevitAPIUI.dll part): Revit is a CAD host program and is not
// rebuilt. Only the members that this add-in and its host example call, each with Revit's own
// name, namespace and signature, doing plain work so that the add-in runs without Revit.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI.Events
{
    public class ApplicationClosingEventArgs : EventArgs { }
    public class IdlingEventArgs : EventArgs { }

    public class ViewActivatingEventArgs : EventArgs
    {
        public View CurrentActiveView { get; }
        public View NewActiveView { get; }
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectType { Nothing, Element }

    public class Selection
    {
        readonly Document document;
        ICollection<ElementId> ids = new List<ElementId>();
        internal Selection(Document document) { this.document = document; }

        public void SetElementIds(ICollection<ElementId> elementIds) { ids = elementIds; }

        /// <summary>The first selected element; with none, the user is taken to have pressed Esc.</summary>
        public Reference PickObject(ObjectType objectType, string statusPrompt)
        {
            if (ids.Count == 0)
                throw new Autodesk.Revit.Exceptions.OperationCanceledException();
            return new Reference(document.GetElement(ids.First()));
        }
    }
}

namespace Autodesk.Revit.UI
{
    public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);
        string GetName();
    }

    public class ExternalCommandData
    {
        public ExternalCommandData(UIApplication application) { Application = application; }
        public UIApplication Application { get; set; }
    }

    public enum ExternalEventRequest { Accepted, Pending, Denied, TimedOut }

    public class ExternalEvent
    {
        readonly IExternalEventHandler handler;
        ExternalEvent(IExternalEventHandler handler) { this.handler = handler; }
        public static ExternalEvent Create(IExternalEventHandler handler) { return new ExternalEvent(handler); }

        // Revit runs the handler later, when it is idle; the stand-in runs it at once.
        public ExternalEventRequest Raise()
        {
            handler.Execute(UIApplication.current);
            return ExternalEventRequest.Accepted;
        }
    }

    public class UIApplication
    {
        // The application that external events run on: the one the host made last.
        internal static UIApplication current;
        public UIApplication(Autodesk.Revit.ApplicationServices.Application application)
        {
            Application = application;
            current = this;
        }

        public Autodesk.Revit.ApplicationServices.Application Application { get; }
        public UIDocument ActiveUIDocument { get; private set; }
        public IntPtr MainWindowHandle { get { return IntPtr.Zero; } }

        /// <summary>Opens an empty project titled after the file, and makes it the active one.</summary>
        public UIDocument OpenAndActivateDocument(string fileName)
        {
            Document document = new Document(Application, System.IO.Path.GetFileNameWithoutExtension(fileName));
            return ActiveUIDocument = new UIDocument(document);
        }
    }

    public class UIDocument
    {
        public UIDocument(Document document)
        {
            Document = document;
            Selection = new Selection.Selection(document);
        }

        public Document Document { get; }
        public Selection.Selection Selection { get; }
    }

    public enum TaskDialogResult { None = 0, Close = 8 }

    public class TaskDialog
    {
        public static TaskDialogResult Show(string title, string mainInstruction)
        {
            Console.WriteLine(title + ": " + mainInstruction);
            return TaskDialogResult.Close;
        }
    }

    public class UIControlledApplication
    {
        readonly Dictionary<string, List<RibbonPanel>> tabs = new Dictionary<string, List<RibbonPanel>>();

        public void CreateRibbonTab(string tabName)
        {
            if (tabs.ContainsKey(tabName))
                throw new ArgumentException("The tab " + tabName + " already exists.");
            tabs.Add(tabName, new List<RibbonPanel>());
        }

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            if (tabs[tabName].Any(p => p.Name == panelName))
                throw new ArgumentException("The panel " + panelName + " already exists in " + tabName + ".");
            RibbonPanel panel = new RibbonPanel(panelName);
            tabs[tabName].Add(panel);
            return panel;
        }

        public List<RibbonPanel> GetRibbonPanels(string tabName) { return new List<RibbonPanel>(tabs[tabName]); }

#pragma warning disable CS0067 // the stand-in's host raises none of them
        public event EventHandler<ApplicationClosingEventArgs> ApplicationClosing;
        public event EventHandler<ViewActivatingEventArgs> ViewActivating;
        public event EventHandler<IdlingEventArgs> Idling;
#pragma warning restore CS0067
    }

    public enum ContextualHelpType { None, Url, ContextId, ChmFile }

    public class ContextualHelp
    {
        public ContextualHelp(ContextualHelpType helpType, string helpPath) { HelpType = helpType; HelpPath = helpPath; }
        public ContextualHelpType HelpType { get; }
        public string HelpPath { get; }
    }

    public abstract class RibbonItemData
    {
        internal ContextualHelp help;
        protected RibbonItemData(string name) { Name = name; }
        public string Name { get; }
        public string ToolTip { get; set; }
        public ImageSource ToolTipImage { get; set; }
        public void SetContextualHelp(ContextualHelp contextualHelp) { help = contextualHelp; }
    }

    public abstract class ButtonData : RibbonItemData
    {
        protected ButtonData(string name, string text) : base(name) { Text = text; }
        public string Text { get; set; }
        public ImageSource Image { get; set; }
        public ImageSource LargeImage { get; set; }
    }

    public class PushButtonData : ButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name, text)
        {
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string AssemblyName { get; set; }
        public string ClassName { get; set; }
    }

    public class PulldownButtonData : ButtonData
    {
        public PulldownButtonData(string name, string text) : base(name, text) { }
    }

    public abstract class RibbonItem
    {
        internal ContextualHelp help;
        public string Name { get; }
        public string ItemText { get; set; }
        public string ToolTip { get; set; }
        public ImageSource ToolTipImage { get; set; }
        public void SetContextualHelp(ContextualHelp contextualHelp) { help = contextualHelp; }

        internal RibbonItem(ButtonData data)
        {
            Name = data.Name;
            ItemText = data.Text;
            ToolTip = data.ToolTip;
            ToolTipImage = data.ToolTipImage;
            help = data.help;
        }
    }

    public abstract class RibbonButton : RibbonItem
    {
        internal RibbonButton(ButtonData data) : base(data)
        {
            Image = data.Image;
            LargeImage = data.LargeImage;
        }

        public ImageSource Image { get; set; }
        public ImageSource LargeImage { get; set; }
    }

    public class PushButton : RibbonButton
    {
        internal PushButton(PushButtonData data) : base(data)
        {
            AssemblyName = data.AssemblyName;
            ClassName = data.ClassName;
        }

        public string AssemblyName { get; set; }
        public string ClassName { get; set; }
    }

    public class PulldownButton : RibbonButton
    {
        readonly List<PushButton> items = new List<PushButton>();
        internal PulldownButton(PulldownButtonData data) : base(data) { }

        public PushButton AddPushButton(PushButtonData buttonData)
        {
            PushButton button = new PushButton(buttonData);
            items.Add(button);
            return button;
        }

        public IList<PushButton> GetItems() { return items; }
    }

    public class RibbonPanel
    {
        readonly List<RibbonItem> items = new List<RibbonItem>();
        internal RibbonPanel(string name) { Name = name; }
        public string Name { get; }

        /// <summary>The push button or pull-down button built from the data.</summary>
        public RibbonItem AddItem(RibbonItemData itemData)
        {
            PushButtonData push = itemData as PushButtonData;
            RibbonItem item = push != null ? new PushButton(push) : (RibbonItem)new PulldownButton((PulldownButtonData)itemData);
            items.Add(item);
            return item;
        }

        public IList<RibbonItem> AddStackedItems(RibbonItemData item1, RibbonItemData item2, RibbonItemData item3)
        {
            return new[] { item1, item2, item3 }.Select(AddItem).ToList();
        }

        public IList<RibbonItem> GetItems() { return items; }
    }
}
