// Stand-in for the Windows Runtime XAML parser (Application.LoadComponent) and one-way {Binding}.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Windows.UI.Xaml.Markup
{
    internal static class XamlReader
    {
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static readonly string[] ContentProperties = { "PrimaryCommands", "Children", "Content", "Child", "Inlines" };
        private static readonly ILookup<string, Type> XamlTypes = typeof(UIElement).Assembly.GetTypes()
            .Where(t => t.IsPublic && t.Namespace.StartsWith("Windows.UI.Xaml")).ToLookup(t => t.Name);

        internal static void Load(object component, Uri resourceLocator)
        {
            var markup = XElement.Load(Path.Combine(AppContext.BaseDirectory, resourceLocator.AbsolutePath.TrimStart('/')));
            var scope = new Dictionary<string, object>();
            if (component is FrameworkElement)
            {
                ((FrameworkElement)component).NameScope = scope;
            }
            Fill(component, markup, component, scope);
        }

        internal static object Create(XElement markup, object root, Dictionary<string, object> scope)
        {
            var ns = markup.Name.NamespaceName;
            var type = ns.StartsWith("using:")
                ? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(ns.Substring(6) + "." + markup.Name.LocalName)).First(t => t != null)
                : XamlTypes[markup.Name.LocalName].First();
            var instance = Activator.CreateInstance(type);
            if (instance is DataTemplate)
            {
                ((DataTemplate)instance).Markup = markup.Elements().First();
                return instance;
            }
            Fill(instance, markup, root, scope);
            return instance;
        }

        private static void Fill(object target, XElement markup, object root, Dictionary<string, object> scope)
        {
            var type = target.GetType();
            foreach (var attribute in markup.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                var name = attribute.Name.LocalName;
                var value = attribute.Value;
                // Attribute names with a dot, such as attached Grid.Row or Canvas.Left, match no
                // property, so a plain value for them is dropped, unlike WinRT's parser, which
                // sets them.
                var eventInfo = type.GetEvent(name);
                var property = type.GetProperty(name);
                if (attribute.Name.Namespace == X)
                {
                    if (name == "Name")
                    {
                        scope[value] = target;
                        if (target is FrameworkElement)
                        {
                            ((FrameworkElement)target).Name = value;
                        }
                    }
                }
                else if (eventInfo != null)
                {
                    eventInfo.AddEventHandler(target, Delegate.CreateDelegate(eventInfo.EventHandlerType, root, value));
                }
                else if (value.StartsWith("{Binding"))
                {
                    Data.Binding.Create((FrameworkElement)target, name, value, scope);
                }
                else if (property != null && property.CanWrite)
                {
                    // Text is converted only to enums and IConvertible types, so values that WinRT
                    // turns into brushes, thicknesses or colours throw here. Markup extensions
                    // other than Binding, such as StaticResource, are taken as literal text.
                    property.SetValue(target, property.PropertyType.IsEnum
                        ? Enum.Parse(property.PropertyType, value)
                        : Convert.ChangeType(value, property.PropertyType, CultureInfo.InvariantCulture));
                }
            }
            foreach (var child in markup.Elements())
            {
                var dot = child.Name.LocalName.IndexOf('.');
                if (dot < 0)
                {
                    AddContent(target, Create(child, root, scope));
                    continue;
                }
                var property = type.GetProperty(child.Name.LocalName.Substring(dot + 1));
                var current = property.GetValue(target);
                foreach (var item in child.Elements())
                {
                    // Resources are keyed by x:Name or else by a new Guid, never by x:Key, unlike
                    // WinRT, where x:Key is the key.
                    if (current is ResourceDictionary)
                    {
                        ((ResourceDictionary)current)[(string)item.Attribute(X + "Name") ?? Guid.NewGuid().ToString()] = Create(item, root, scope);
                    }
                    else if (current is IList)
                    {
                        ((IList)current).Add(Create(item, root, scope));
                    }
                    else
                    {
                        property.SetValue(target, Create(item, root, scope));
                    }
                }
            }
        }

        private static void AddContent(object target, object child)
        {
            var property = ContentProperties.Select(n => target.GetType().GetProperty(n)).First(p => p != null);
            var current = property.GetValue(target);
            if (current is IList)
            {
                ((IList)current).Add(child);
            }
            else
            {
                property.SetValue(target, child);
            }
        }
    }
}

namespace Windows.UI.Xaml.Data
{
    /// <summary>
    /// One way, from the DataContext, RelativeSource Self or ElementName; Path is empty or one property.
    /// </summary>
    public sealed class Binding
    {
        private FrameworkElement target;
        private string property;
        private string path = "";
        private string elementName;
        private bool self;
        private Dictionary<string, object> scope;
        private object source;

        internal static void Create(FrameworkElement target, string property, string markup, Dictionary<string, object> scope)
        {
            var binding = new Binding { target = target, property = property, scope = scope };
            foreach (var part in markup.Substring(8, markup.Length - 9).Split(','))
            {
                var pair = part.Split(new[] { '=' }, 2).Select(p => p.Trim()).ToArray();
                // Parts other than Path, ElementName and RelativeSource, such as Mode, Converter
                // or FallbackValue, are dropped, while WinRT applies them.
                if (pair.Length == 1 || pair[0] == "Path")
                {
                    binding.path = pair.Last();
                }
                else if (pair[0] == "ElementName")
                {
                    binding.elementName = pair[1];
                }
                else if (pair[0] == "RelativeSource")
                {
                    binding.self = pair[1].Contains("Self");
                }
            }
            target.Bindings.Add(binding);
            binding.Update();
        }

        internal void Update()
        {
            var newSource = this.self ? this.target : this.elementName != null ? this.scope.GetValueOrDefault(this.elementName) : this.target.DataContext;
            var info = this.path == "" || newSource == null ? null : newSource.GetType().GetProperty(this.path);
            this.Listen(newSource);
            if (this.path == "")
            {
                this.SetTarget(newSource);
            }
            else if (info != null)
            {
                this.SetTarget(info.GetValue(newSource));
            }
        }

        private void Listen(object newSource)
        {
            if (newSource == this.source)
            {
                return;
            }
            if (this.source is INotifyPropertyChanged)
            {
                ((INotifyPropertyChanged)this.source).PropertyChanged -= this.OnPropertyChanged;
            }
            if (this.source is DependencyObject)
            {
                ((DependencyObject)this.source).ValueChanged -= this.OnValueChanged;
            }
            this.source = newSource;
            if (newSource is INotifyPropertyChanged)
            {
                ((INotifyPropertyChanged)newSource).PropertyChanged += this.OnPropertyChanged;
            }
            if (newSource is DependencyObject)
            {
                ((DependencyObject)newSource).ValueChanged += this.OnValueChanged;
            }
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == this.path)
            {
                this.Update();
            }
        }

        private void OnValueChanged(DependencyProperty dp)
        {
            if (dp.Name == this.path)
            {
                this.Update();
            }
        }

        private void SetTarget(object value)
        {
            var field = this.target.GetType().GetField(this.property + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            if (field != null)
            {
                this.target.SetValue((DependencyProperty)field.GetValue(null), value);
            }
            else
            {
                this.target.GetType().GetProperty(this.property).SetValue(this.target, value);
            }
        }
    }
}
