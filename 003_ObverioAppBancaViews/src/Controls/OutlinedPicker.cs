/*
 * Wraps a BorderlessPicker in a grey rounded Border and forwards five bindable properties to it.
 * Four reach the inner picker through bindings created once in the constructor, with this control
 * as their source. ItemDisplayBinding instead builds a new Binding in its property-changed
 * callback. SelectedItem is two-way on both sides, so a choice made in the picker flows back to
 * whatever is bound to OutlinedPicker.SelectedItem.
 */
using System.Collections;
using Microsoft.Maui.Controls.Shapes;

namespace Obverio.App.Banca.Views.Controls;

/// <summary>
/// A borderless Picker inside an outlined border. ItemDisplayBinding is the path of the item
/// property shown, such as "Nombre".
/// </summary>
public class OutlinedPicker : ContentView
{
    public static readonly BindableProperty ItemSourceProperty = BindableProperty.Create(nameof(ItemSource), typeof(IList), typeof(OutlinedPicker));
    public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(OutlinedPicker), null, BindingMode.TwoWay);
    /// <summary>
    /// A null or empty path sets the inner picker's ItemDisplayBinding to null, so items show in
    /// their default string form. "Nombre" shows each item's Nombre property instead. The callback
    /// runs only on a change, after the constructor has set _picker.
    /// </summary>
    public static readonly BindableProperty ItemDisplayBindingProperty = BindableProperty.Create(nameof(ItemDisplayBinding), typeof(string), typeof(OutlinedPicker),
        propertyChanged: (bindable, oldValue, newValue) => ((OutlinedPicker)bindable)._picker.ItemDisplayBinding = string.IsNullOrEmpty((string)newValue) ? null : new Binding((string)newValue));
    public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(OutlinedPicker));
    /// <summary>
    /// Defaults to 14, and the constructor's binding passes this value to the picker until it is
    /// set.
    /// </summary>
    public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(OutlinedPicker), 14d);

    public IList ItemSource { get => (IList)GetValue(ItemSourceProperty); set => SetValue(ItemSourceProperty, value); }
    public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
    public string ItemDisplayBinding { get => (string)GetValue(ItemDisplayBindingProperty); set => SetValue(ItemDisplayBindingProperty, value); }
    public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
    public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }

    private readonly BorderlessPicker _picker;

    public OutlinedPicker()
    {
        _picker = new BorderlessPicker { Margin = new Thickness(10, 0) };
        // Each binding names this control as its source, so it ignores the BindingContext this
        // control inherits from its page.
        _picker.SetBinding(Picker.ItemsSourceProperty, new Binding(nameof(ItemSource), source: this));
        _picker.SetBinding(Picker.SelectedItemProperty, new Binding(nameof(SelectedItem), BindingMode.TwoWay, source: this));
        _picker.SetBinding(Picker.TitleProperty, new Binding(nameof(Title), source: this));
        _picker.SetBinding(Picker.FontSizeProperty, new Binding(nameof(FontSize), source: this));

        Content = new Border
        {
            Stroke = Colors.Gray,
            StrokeThickness = 1,
            StrokeShape = new RoundRectangle { CornerRadius = 8 },
            Content = _picker
        };
    }
}
