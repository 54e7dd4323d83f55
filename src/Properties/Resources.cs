namespace REVIT_WPF.Properties
{
    /// <summary>
    /// Names Resources.resx for App's ResourceManager, which finds the strings by this class's
    /// full name in this assembly.
    /// </summary>
    class Resources
    {
    }
}
