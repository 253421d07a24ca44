using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Gravity.DataBinding
{
    /// <summary>
    /// What a button is bound to: a view runs Execute only while CanExecute is true.
    /// </summary>
    public interface ICommand
    {
        bool CanExecute();
        void Execute();
    }

    public class RelayCommand : ICommand
    {
        private readonly Action execute;
        private readonly Func<bool> canExecute;

        public RelayCommand(Action execute) : this(execute, null)
        {
        }

        public RelayCommand(Action execute, Func<bool> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public bool CanExecute()
        {
            return canExecute == null || canExecute();
        }

        public void Execute()
        {
            execute();
        }
    }

    /// <summary>
    /// The items of a list as a list view shows them: only those the filter keeps, in the sort's
    /// order. The view model sets Filter and Sort; Refresh applies them.
    /// </summary>
    public interface ICollectionView : IEnumerable
    {
        Predicate<object> Filter { get; set; }
        Comparison<object> Sort { get; set; }
        int Count { get; }
        void Refresh();
    }

    /// <summary>
    /// The collection view a list view creates over its bound list. It refreshes itself when the
    /// list changes; the sort keeps the list's order among equal items.
    /// </summary>
    public class CollectionView : ICollectionView
    {
        private readonly IEnumerable source;
        private List<object> shown = new List<object>();

        public CollectionView(IEnumerable source)
        {
            this.source = source;
            var observable = source as INotifyCollectionChanged;
            if (observable != null)
            {
                observable.CollectionChanged += (sender, e) => Refresh();
            }
            Refresh();
        }

        public Predicate<object> Filter { get; set; }
        public Comparison<object> Sort { get; set; }

        public int Count
        {
            get { return shown.Count; }
        }

        public void Refresh()
        {
            var items = source.Cast<object>().Where(item => Filter == null || Filter(item));
            if (Sort != null)
            {
                items = items.OrderBy(item => item, Comparer<object>.Create(Sort));
            }
            shown = items.ToList();
        }

        public IEnumerator GetEnumerator()
        {
            return shown.GetEnumerator();
        }
    }
}
