// Stands in for the Silverlight runtime's XAML reader: Application.LoadComponent builds a
// component's tree from the XAML embedded in its assembly.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace Silverlight.Hosting
{
    internal static class XamlLoader
    {
        private const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";

        // Silverlight reads its own namespace and the WPF presentation one alike.
        private static readonly string[] PresentationNamespaces =
        {
            "http://schemas.microsoft.com/client/2007",
            "http://schemas.microsoft.com/winfx/2006/xaml/presentation"
        };

        private static readonly string[] ClrNamespaces =
        {
            "System.Windows", "System.Windows.Controls", "System.Windows.Shapes", "System.Windows.Media"
        };

        // resourceLocator has the form /Assembly;component/Path.xaml.
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            string locator = resourceLocator.OriginalString.TrimStart('/');
            int split = locator.IndexOf(";component/", StringComparison.Ordinal);
            if (split < 0)
            {
                throw new ArgumentException("Not a component URI: " + resourceLocator.OriginalString);
            }
            Assembly assembly = component.GetType().Assembly;
            string assemblyName = locator.Substring(0, split);
            if (!string.Equals(assembly.GetName().Name, assemblyName, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("The component is not in assembly " + assemblyName);
            }
            string path = locator.Substring(split + ";component/".Length);
            var document = new XmlDocument();
            // Silverlight reads component XAML from the assembly's .g.resources set. This stub
            // instead asks for a manifest resource named by the bare path.
            using (Stream stream = assembly.GetManifestResourceStream(path))
            {
                if (stream == null)
                {
                    throw new FileNotFoundException("No XAML resource " + path + " in " + assemblyName);
                }
                document.Load(stream);
            }

            var names = new Dictionary<string, object>();
            if (component is FrameworkElement root)
            {
                root.nameScope = names;
            }
            Apply(component, document.DocumentElement, names);
        }

        private static void Apply(object target, XmlElement element, Dictionary<string, object> names)
        {
            foreach (XmlAttribute attribute in element.Attributes)
            {
                if (attribute.Prefix == "xmlns" || attribute.Name == "xmlns")
                {
                    continue;
                }
                if (attribute.NamespaceURI == XamlNamespace)
                {
                    if (attribute.LocalName == "Name")
                    {
                        // A name given twice replaces the earlier element here, whereas
                        // Silverlight rejects a name used twice in one scope.
                        names[attribute.Value] = target;
                        if (target is FrameworkElement framework)
                        {
                            framework.Name = attribute.Value;
                        }
                    }
                    continue;
                }
                int dot = attribute.LocalName.IndexOf('.');
                if (dot < 0)
                {
                    SetProperty(target, attribute.LocalName, attribute.Value);
                }
                else
                {
                    // An attached property such as Canvas.Left goes through its owner's Set method.
                    Type owner = ResolveType(attribute.LocalName.Substring(0, dot), element.NamespaceURI);
                    MethodInfo setter = owner.GetMethod("Set" + attribute.LocalName.Substring(dot + 1), BindingFlags.Public | BindingFlags.Static);
                    if (setter == null)
                    {
                        throw new XmlException("Unknown attached property " + attribute.LocalName);
                    }
                    setter.Invoke(null, new[] { target, Convert(attribute.Value, setter.GetParameters()[1].ParameterType) });
                }
            }

            foreach (XmlNode node in element.ChildNodes)
            {
                // Text between tags is skipped, so <TextBlock>Hi</TextBlock> leaves Text empty,
                // where Silverlight sets it.
                if (!(node is XmlElement child))
                {
                    continue;
                }
                int dot = child.LocalName.IndexOf('.');
                if (dot >= 0)
                {
                    // A property element such as Canvas.Clip: its one child becomes the value.
                    string property = child.LocalName.Substring(dot + 1);
                    PropertyInfo info = target.GetType().GetProperty(property);
                    if (info == null)
                    {
                        throw new XmlException("Unknown property " + child.LocalName);
                    }
                    foreach (XmlNode valueNode in child.ChildNodes)
                    {
                        if (valueNode is XmlElement valueElement)
                        {
                            info.SetValue(target, Create(valueElement, names));
                        }
                    }
                }
                else
                {
                    AddContent(target, Create(child, names));
                }
            }
        }

        private static object Create(XmlElement element, Dictionary<string, object> names)
        {
            object created = Activator.CreateInstance(ResolveType(element.LocalName, element.NamespaceURI));
            Apply(created, element, names);
            return created;
        }

        private static void AddContent(object target, object content)
        {
            if (target is Panel panel)
            {
                panel.Children.Add((UIElement)content);
            }
            else if (target is UserControl userControl)
            {
                userControl.Content = (UIElement)content;
            }
            else
            {
                throw new XmlException(target.GetType() + " takes no content");
            }
        }

        private static Type ResolveType(string name, string xmlNamespace)
        {
            if (Array.IndexOf(PresentationNamespaces, xmlNamespace) >= 0)
            {
                foreach (string clrNamespace in ClrNamespaces)
                {
                    // Only these four namespaces of the runtime assembly are searched. Mappings to
                    // other namespaces or assemblies, which Silverlight supports, end in the
                    // exception below.
                    Type type = typeof(UIElement).Assembly.GetType(clrNamespace + "." + name);
                    if (type != null)
                    {
                        return type;
                    }
                }
            }
            throw new XmlException("Unknown element " + name + " in " + xmlNamespace);
        }

        private static void SetProperty(object target, string name, string value)
        {
            PropertyInfo info = target.GetType().GetProperty(name);
            if (info == null)
            {
                throw new XmlException("Unknown property " + name + " on " + target.GetType());
            }
            info.SetValue(target, Convert(value, info.PropertyType));
        }

        private static object Convert(string value, Type type)
        {
            if (type.IsEnum)
            {
                return Enum.Parse(type, value);
            }
            // There are no type converters or markup extensions. A value such as Background="Red"
            // or {StaticResource Key} fails in ChangeType here, where Silverlight makes a brush or
            // looks up the resource.
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
