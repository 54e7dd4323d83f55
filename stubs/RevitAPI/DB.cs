// Stand-in for Revit's API (the RevitAPI.dll part): Revit is a CAD host program and is not
// rebuilt. Only the members that this add-in and its host example call, each with Revit's own
// name, namespace and signature, doing plain work so that the add-in runs without Revit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        public string VersionNumber { get { return "2024"; } }
        public Autodesk.Revit.DB.DocumentSet Documents { get; } = new Autodesk.Revit.DB.DocumentSet();
    }
}

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Manual = 1, ReadOnly = 2 }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode) { Mode = mode; }
        public TransactionMode Mode { get; }
    }
}

namespace Autodesk.Revit.Exceptions
{
    public class OperationCanceledException : Exception { }
    public class ForbiddenForDynamicUpdateException : Exception { }
}

namespace Autodesk.Revit.DB.Architecture
{
    public class Room { }
}

namespace Autodesk.Revit.DB.Events
{
    public class DocumentClosingEventArgs : EventArgs
    {
        public Document Document { get; }
    }
}

namespace Autodesk.Revit.DB
{
    public class ElementId
    {
        readonly long value;
        public ElementId(long id) { value = id; }
        public static ElementId InvalidElementId { get; } = new ElementId(-1);
        public override bool Equals(object obj) { return obj is ElementId other && other.value == value; }
        public override int GetHashCode() { return value.GetHashCode(); }
    }

    public class Element
    {
        internal ElementId typeId = ElementId.InvalidElementId;
        public Document Document { get; internal set; }
        public ElementId Id { get; internal set; }
        public string Name { get; internal set; }
        public ParameterSet Parameters { get; } = new ParameterSet();
        public ElementId GetTypeId() { return typeId; }

        public ElementId ChangeTypeId(ElementId typeId)
        {
            Document.CheckModifiable();
            this.typeId = typeId;
            return Id;
        }
    }

    public class View : Element { }

    public class Family : Element
    {
        internal readonly HashSet<ElementId> symbolIds = new HashSet<ElementId>();
        public ISet<ElementId> GetFamilySymbolIds() { return new HashSet<ElementId>(symbolIds); }
    }

    public class FamilySymbol : Element
    {
        public Family Family { get; internal set; }
        public bool IsActive { get; private set; }
        public void Activate() { Document.CheckModifiable(); IsActive = true; }
    }

    public class FamilyInstance : Element
    {
        public FamilySymbol Symbol { get { return Document.GetElement(GetTypeId()) as FamilySymbol; } }
    }

    public abstract class Definition
    {
        public string Name { get; internal set; }
    }

    public class Parameter
    {
        public Definition Definition { get; internal set; }
        internal string Value { get; set; }
        public string AsString() { return Value; }
    }

    public class ParameterSet : IEnumerable
    {
        internal readonly List<Parameter> parameters = new List<Parameter>();
        public IEnumerator GetEnumerator() { return parameters.GetEnumerator(); }
    }

    public class ElementSet { }

    public class Reference
    {
        public Reference(Element element) { ElementId = element.Id; }
        public ElementId ElementId { get; }
    }

    public class DocumentSet
    {
        internal readonly List<Document> documents = new List<Document>();
        public int Size { get { return documents.Count; } }
    }

    public class Document
    {
        internal readonly Dictionary<ElementId, Element> elements = new Dictionary<ElementId, Element>();
        internal bool modifiable;

        internal Document(Autodesk.Revit.ApplicationServices.Application application, string title)
        {
            Application = application;
            Title = title;
            application.Documents.documents.Add(this);
        }

        public Autodesk.Revit.ApplicationServices.Application Application { get; }
        public string Title { get; }
#pragma warning disable CS0067 // the stand-in never closes a document
        public event EventHandler<DocumentClosingEventArgs> DocumentClosing;
#pragma warning restore CS0067

        public Element GetElement(ElementId id)
        {
            Element element;
            return elements.TryGetValue(id, out element) ? element : null;
        }

        /// <summary>Adds a family named after the file, with one type; false when one of that name is there.</summary>
        public bool LoadFamily(string filename, out Family family)
        {
            CheckModifiable();
            string name = Path.GetFileNameWithoutExtension(filename);
            family = null;
            if (new FilteredElementCollector(this).OfClass(typeof(Family)).Any(f => f.Name == name))
                return false;
            family = Add(new Family { Name = name });
            family.symbolIds.Add(Add(new FamilySymbol { Name = name, Family = family }).Id);
            return true;
        }

        T Add<T>(T element) where T : Element
        {
            element.Document = this;
            element.Id = new ElementId(elements.Count + 1);
            elements.Add(element.Id, element);
            return element;
        }

        // As in Revit, a document changes only inside a started transaction.
        internal void CheckModifiable()
        {
            if (!modifiable)
                throw new InvalidOperationException("Modifying the document outside a transaction.");
        }
    }

    public enum TransactionStatus { Uninitialized, Started, RolledBack, Committed }

    public class Transaction : IDisposable
    {
        readonly Document document;
        public Transaction(Document document, string name) { this.document = document; }
        public TransactionStatus Start() { document.modifiable = true; return TransactionStatus.Started; }
        public TransactionStatus Commit() { document.modifiable = false; return TransactionStatus.Committed; }
        public void Dispose() { document.modifiable = false; }
    }

    public class FilteredElementCollector : IEnumerable<Element>
    {
        IEnumerable<Element> elements;
        public FilteredElementCollector(Document document) { elements = document.elements.Values; }

        public FilteredElementCollector OfClass(Type type)
        {
            elements = elements.Where(e => e.GetType() == type);
            return this;
        }

        public IEnumerator<Element> GetEnumerator() { return elements.ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
