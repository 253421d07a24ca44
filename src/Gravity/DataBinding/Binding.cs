using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using UnityEngine;

namespace Gravity.DataBinding
{
    /// <summary>
    /// Keeps a target property equal to the value at a path of a source.
    /// </summary>
    public interface IBinding
    {
        void Bind(object source);
        void Unbind();
    }

    /// <summary>
    /// Holds the source that the bindings on its object and below it read from.
    /// </summary>
    public interface IDataContext
    {
        void AddBinding(IBinding binding);
        void RemoveBinding(IBinding binding);
    }

    /// <summary>
    /// Sets the target property to the value at the path (property names joined by dots) when it
    /// is bound, and again each time the source announces a change of the path's first property
    /// or of all its properties.
    /// </summary>
    public class Binding : IBinding
    {
        private readonly string path;
        private readonly object target;
        private readonly string targetProperty;
        private INotifyPropertyChanged source;

        public Binding(string path, object target, string targetProperty)
        {
            this.path = path;
            this.target = target;
            this.targetProperty = targetProperty;
        }

        public void Bind(object newSource)
        {
            Unbind();
            source = newSource as INotifyPropertyChanged;
            if (source != null)
            {
                source.PropertyChanged += OnSourcePropertyChanged;
            }
            Push(newSource);
        }

        public void Unbind()
        {
            if (source != null)
            {
                source.PropertyChanged -= OnSourcePropertyChanged;
            }
            source = null;
        }

        private void OnSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == path.Split('.')[0])
            {
                Push(sender);
            }
        }

        private void Push(object from)
        {
            BindingUtility.SetValue(target, targetProperty, BindingUtility.GetValue(from, path));
        }
    }

    /// <summary>
    /// Names the binding source of its object and the objects below it; the source is looked up in
    /// BindingManager by sourceName, again whenever a source of that name is added or removed.
    /// </summary>
    public class DataContext : MonoBehaviour, IDataContext
    {
        public string sourceName;

        private readonly List<IBinding> bindings = new List<IBinding>();
        private object source;

        void Awake()
        {
            source = BindingManager.Instance.GetSource(sourceName);
            BindingManager.Instance.SourceChanged += OnSourceChanged;
        }

        void OnDestroy()
        {
            BindingManager.Instance.SourceChanged -= OnSourceChanged;
            foreach (var binding in bindings)
            {
                binding.Unbind();
            }
        }

        private void OnSourceChanged(string name)
        {
            if (name != sourceName)
            {
                return;
            }
            source = BindingManager.Instance.GetSource(sourceName);
            foreach (var binding in bindings)
            {
                Connect(binding);
            }
        }

        public void AddBinding(IBinding binding)
        {
            bindings.Add(binding);
            Connect(binding);
        }

        public void RemoveBinding(IBinding binding)
        {
            bindings.Remove(binding);
            binding.Unbind();
        }

        private void Connect(IBinding binding)
        {
            if (source != null)
            {
                binding.Bind(source);
            }
            else
            {
                binding.Unbind();
            }
        }
    }

    public static class BindingUtility
    {
        /// <summary>
        /// Hands the binding to the nearest data context on the transform or above it.
        /// </summary>
        public static void AddBinding(IBinding binding, Transform transform, out IDataContext dataContext)
        {
            dataContext = transform.GetComponentInParent<IDataContext>();
            if (dataContext == null)
            {
                Debug.LogError("No data context above " + transform.name);
                return;
            }
            dataContext.AddBinding(binding);
        }

        public static void RemoveBinding(IBinding binding, IDataContext dataContext)
        {
            if (binding != null && dataContext != null)
            {
                dataContext.RemoveBinding(binding);
            }
        }

        /// <summary>
        /// The value at a path of property names joined by dots, where a number picks an item of a
        /// list (a list view's row); null where a step is null.
        /// </summary>
        public static object GetValue(object source, string path)
        {
            foreach (var name in path.Split('.'))
            {
                if (source == null)
                {
                    return null;
                }
                int index;
                source = source is IList && int.TryParse(name, out index) ? ((IList)source)[index] : Property(source, name).GetValue(source);
            }
            return source;
        }

        /// <summary>
        /// Sets the property at the path, converting the value to the property's type (text to
        /// numbers, enums and booleans; anything to text).
        /// </summary>
        public static void SetValue(object target, string path, object value)
        {
            var dot = path.LastIndexOf('.');
            if (dot >= 0)
            {
                target = GetValue(target, path.Substring(0, dot));
            }
            var property = Property(target, path.Substring(dot + 1));
            property.SetValue(target, Convert(value, property.PropertyType));
        }

        private static PropertyInfo Property(object owner, string name)
        {
            var property = owner.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            if (property == null)
            {
                throw new ArgumentException(owner.GetType().Name + " has no property " + name);
            }
            return property;
        }

        private static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }
            if (type == typeof(string))
            {
                return System.Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, value.ToString());
            }
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
