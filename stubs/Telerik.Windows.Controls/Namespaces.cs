// Stand-in for Telerik UI for WPF: the XAML namespace and the namespaces the program only imports.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls.GridView")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.DragDrop")]

// The program names the namespaces below in using directives but takes no type from them; one
// internal type each keeps them known to the compiler.
namespace Telerik.Windows.Controls.Primitives
{
    internal static class NamespaceDoc
    {
    }
}

namespace Telerik.Windows.Controls.Navigation
{
    internal static class NamespaceDoc
    {
    }
}

namespace Telerik.Windows.Controls.Data.Validation
{
    internal static class NamespaceDoc
    {
    }
}

namespace Telerik.Windows.DragDrop.Behaviors
{
    internal static class NamespaceDoc
    {
    }
}
