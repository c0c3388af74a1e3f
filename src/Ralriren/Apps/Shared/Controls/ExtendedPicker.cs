using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Input;
using Microsoft.Maui.Controls;

namespace Ralriren.Apps.Shared.Controls
{
    /// <inheritdoc cref="Picker" />
    public class ExtendedPicker : Picker
    {        
        /// <summary>Is automatically handling updates</summary>
        private bool mPreventNestedChanges = false;

        /// <summary>Bindable property for <see cref="ItemsSource" />.</summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(IList), typeof(ExtendedPicker), null, BindingMode.OneWay, null, OnItemsSourcePropertyChanged);
        /// <summary>Gets or sets the items source</summary>
        public IList ItemsSource { get => (IList)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        /// <summary>Bindable property for <see cref="SelectedItem" />.</summary>
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create("SelectedItem", typeof(object), typeof(ExtendedPicker), null, BindingMode.TwoWay, null, OnSelectedItemPropertyChanged);
        /// <summary>Gets or sets the selected item</summary>
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        /// <summary>Bindable property for <see cref="SelectedItemChange" />.</summary>
        public static readonly BindableProperty SelectedItemChangeProperty = BindableProperty.Create("SelectedItemChange", typeof(ICommand), typeof(ExtendedPicker), null, BindingMode.OneWay);
        /// <summary>Gets or sets the command to trigger on selection change</summary>
        public ICommand SelectedItemChange { get => (ICommand)GetValue(SelectedItemChangeProperty); set => SetValue(SelectedItemChangeProperty, value); }

        /// <summary>Default constructor</summary>
        public ExtendedPicker() : base() => this.SelectedIndexChanged += (sender, e) => UpdateSelectedItem();

        /// <summary>Item update</summary>
        private void UpdateItems(IEnumerable remove, IEnumerable add)
        {
            // The flag is shared by all three update methods, so a change made inside one of them
            // cannot re-enter another. Otherwise setting SelectedIndex would raise
            // SelectedIndexChanged and loop back into these methods.
            if (mPreventNestedChanges) return;
            mPreventNestedChanges = true;

            // Remove items
            if (remove != null) foreach (var item in remove)
                    if (item != null && item.ToString() != null)
                        Items.Remove(item.ToString()!);

            // Add items
            if (add != null) foreach (var item in add)
                    if (item != null && item.ToString() != null && item is object)
                        Items.Add(item.ToString()!);

            // The flag has to be cleared before this call, or UpdateSelectedIndex would return at
            // once and the selection would not be matched against the rebuilt list.
            mPreventNestedChanges = false;
            UpdateSelectedIndex(SelectedItem);
        }
        /// <summary>Selected item update</summary>
        private void UpdateSelectedItem()
        {
            // SelectedIndexChanged raised while Items is being rebuilt ends here. That keeps
            // SelectedItem from being cleared during a refresh.
            if (mPreventNestedChanges) return;
            mPreventNestedChanges = true;

            // Check if no item is selected
            if (SelectedIndex < 0 || SelectedIndex >= Items.Count || ItemsSource == null)
            {
                // Setting -1 raises SelectedIndexChanged again, which the flag stops. The check
                // skips a needless set when the index is already -1.
                if (SelectedIndex != -1) SelectedIndex = -1;

                // Update selected item
                SelectedItem = null;
            }
            else
            {
                // Update selected item
                SelectedItem = ItemsSource[SelectedIndex];

                // Trigger change
                if (SelectedItemChange != null) SelectedItemChange.Execute(SelectedItem);
            }

            mPreventNestedChanges = false;
        }
        /// <summary>Update selected index</summary>
        private void UpdateSelectedIndex(object? newValue)
        {
            if (mPreventNestedChanges) return;
            mPreventNestedChanges = true;
            // IndexOf returns -1 when the item is not in ItemsSource, so an unknown or null
            // SelectedItem clears the selection. Because the flag is set, a selection set from
            // code never runs SelectedItemChange. Only index changes from outside these methods
            // run it.
            if (ItemsSource == null) SelectedIndex = -1; else SelectedIndex = ItemsSource.IndexOf(newValue);
            mPreventNestedChanges = false;
        }

        /// <summary>Raised when the object of <see cref="ItemsSource" /> have been changed; the items are
        /// rebuilt from the source, so a reset, an insert, a move or a removal keeps its order</summary>
        private void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => UpdateItems(Items.ToList(), ItemsSource);
        /// <summary>Raised when the <see cref="ItemsSource" /> property have been changed</summary>
        private void OnItemsSourcePropertyChanged(object? oldValue, object? newValue)
        {
            // Update collection changed handler
            if (oldValue is INotifyCollectionChanged oldSource)
                oldSource.CollectionChanged -= OnItemsSourceCollectionChanged;

            // Update collection changed handler
            if (newValue is INotifyCollectionChanged newSource)
                newSource.CollectionChanged += OnItemsSourceCollectionChanged;

            // Update items
            UpdateItems(oldValue as IEnumerable, newValue as IEnumerable);
        }
        /// <summary>Raised when the <see cref="SelectedItem" /> property have been changed</summary>
        private void OnSelectedItemPropertyChanged(object? oldValue, object? newValue) => UpdateSelectedIndex(newValue);

        /// <summary>Method to indicate that <see cref="ItemsSource" /> have been changed</summary>
        private static void OnItemsSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Check if element is correct
            var picker = bindable as ExtendedPicker;
            // Bindable property callbacks are static, so the instance is recovered from the
            // bindable before the work is handed on.
            if (picker is not null) picker.OnItemsSourcePropertyChanged(oldValue, newValue);
        }
        /// <summary>Method to indicate that <see cref="SelectedItem" /> have been changed</summary>
        private static void OnSelectedItemPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Check if element is correct
            var picker = bindable as ExtendedPicker;
            if (picker is not null) picker.OnSelectedItemPropertyChanged(oldValue, newValue);
        }

        /// <summary>Bindable property for <see cref="FontSize" />.</summary>
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create("FontSize", typeof(int), typeof(ExtendedPicker), 10);
        /// <summary>Gets or sets the font size</summary>
        public int FontSize { get => (int)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
    }
}
