using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Gravity.DataBinding
{
    /// <summary>
    /// A plain object whose property changes reach the views bound to it.
    /// </summary>
    public class BindableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Stores the value and raises the change, named after the calling property unless a name
        /// is given. Returns false, raising nothing, when the value is equal to the stored one.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            return PropertyNotifier.Set(this, ref field, value, propertyName, PropertyChanged);
        }

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyNotifier.Raise(this, propertyName, PropertyChanged);
        }

        /// <summary>
        /// An empty property name tells the views to read every property again.
        /// </summary>
        protected void NotifyAllPropertiesChanged()
        {
            NotifyPropertyChanged(string.Empty);
        }
    }

    /// <summary>
    /// A script whose property changes reach the views bound to it; the same members as
    /// BindableObject.
    /// </summary>
    public class BindableMonoBehaviour : MonoBehaviour, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            return PropertyNotifier.Set(this, ref field, value, propertyName, PropertyChanged);
        }

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyNotifier.Raise(this, propertyName, PropertyChanged);
        }

        protected void NotifyAllPropertiesChanged()
        {
            NotifyPropertyChanged(string.Empty);
        }
    }

    static class PropertyNotifier
    {
        public static bool Set<T>(object sender, ref T field, T value, string propertyName, PropertyChangedEventHandler handler)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            Raise(sender, propertyName, handler);
            return true;
        }

        public static void Raise(object sender, string propertyName, PropertyChangedEventHandler handler)
        {
            if (handler != null)
            {
                handler(sender, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
