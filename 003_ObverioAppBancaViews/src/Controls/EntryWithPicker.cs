/*
 * Builds a two-part control: a row with the selected-item view beside a telephone OutlinedEntry,
 * and below it a hidden picker panel holding a title, a vertical carousel over ItemSource, and
 * cancel and ok buttons. Every inner control binds back to this control's bindable properties with
 * source: this, so values set from XAML or a view model flow straight through. Tapping the
 * selected view shows the panel, positioned at the current SelectedItem. Pressing ok copies the
 * carousel's current item into SelectedItem, which updates the selected view's BindingContext.
 */
using System.Collections;

namespace Obverio.App.Banca.Views.Controls;

/// <summary>
/// A phone entry led by the chosen country code. Tapping the code opens a picker of ItemSource
/// (drawn with ItemTemplate, titled TitleText); OkText takes the item in view as SelectedItem,
/// CancelText closes it unchanged. SelectedItemTemplate is the view that shows SelectedItem.
/// </summary>
public class EntryWithPicker : ContentView
{
    public static readonly BindableProperty ItemSourceProperty = BindableProperty.Create(nameof(ItemSource), typeof(IEnumerable), typeof(EntryWithPicker));
    /// <summary>
    /// Two-way, so the item picked with ok is written back to a bound view-model property.
    /// </summary>
    public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(EntryWithPicker), null, BindingMode.TwoWay);
    public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(EntryWithPicker), null, BindingMode.TwoWay);
    public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(EntryWithPicker));
    public static readonly BindableProperty TitleTextProperty = BindableProperty.Create(nameof(TitleText), typeof(string), typeof(EntryWithPicker));
    public static readonly BindableProperty CancelTextProperty = BindableProperty.Create(nameof(CancelText), typeof(string), typeof(EntryWithPicker));
    public static readonly BindableProperty OkTextProperty = BindableProperty.Create(nameof(OkText), typeof(string), typeof(EntryWithPicker));
    /// <summary>
    /// The default height of 300 reaches the carousel through a binding.
    /// </summary>
    public static readonly BindableProperty PickerHeightRequestProperty = BindableProperty.Create(nameof(PickerHeightRequest), typeof(double), typeof(EntryWithPicker), 300d);
    public static readonly BindableProperty HasClearButtonProperty = BindableProperty.Create(nameof(HasClearButton), typeof(bool), typeof(EntryWithPicker), false);
    public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(EntryWithPicker));
    /// <summary>
    /// Setting the template swaps the view shown in _selected. Field initializers run before the
    /// constructor, so _selected already exists whenever this callback runs.
    /// </summary>
    public static readonly BindableProperty SelectedItemTemplateProperty = BindableProperty.Create(nameof(SelectedItemTemplate), typeof(View), typeof(EntryWithPicker),
        propertyChanged: (bindable, oldValue, newValue) => ((EntryWithPicker)bindable)._selected.Content = (View)newValue);

    public IEnumerable ItemSource { get => (IEnumerable)GetValue(ItemSourceProperty); set => SetValue(ItemSourceProperty, value); }
    public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
    public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
    public string Placeholder { get => (string)GetValue(PlaceholderProperty); set => SetValue(PlaceholderProperty, value); }
    public string TitleText { get => (string)GetValue(TitleTextProperty); set => SetValue(TitleTextProperty, value); }
    public string CancelText { get => (string)GetValue(CancelTextProperty); set => SetValue(CancelTextProperty, value); }
    public string OkText { get => (string)GetValue(OkTextProperty); set => SetValue(OkTextProperty, value); }
    public double PickerHeightRequest { get => (double)GetValue(PickerHeightRequestProperty); set => SetValue(PickerHeightRequestProperty, value); }
    public bool HasClearButton { get => (bool)GetValue(HasClearButtonProperty); set => SetValue(HasClearButtonProperty, value); }
    public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
    public View SelectedItemTemplate { get => (View)GetValue(SelectedItemTemplateProperty); set => SetValue(SelectedItemTemplateProperty, value); }

    /// <summary>
    /// The fixed width of 90 keeps the row's Auto column from resizing as different items are
    /// shown.
    /// </summary>
    private readonly ContentView _selected = new() { WidthRequest = 90, VerticalOptions = LayoutOptions.Center };

    public EntryWithPicker()
    {
        // The selected view's bindings resolve against SelectedItem, so a template label bound to
        // a property of the item shows that property of the chosen item; with no selection its
        // BindingContext is null.
        _selected.SetBinding(BindingContextProperty, new Binding(nameof(SelectedItem), source: this));

        var entry = new OutlinedEntry { Keyboard = Keyboard.Telephone };
        entry.SetBinding(OutlinedEntry.TextProperty, new Binding(nameof(Text), BindingMode.TwoWay, source: this));
        entry.SetBinding(OutlinedEntry.PlaceholderProperty, new Binding(nameof(Placeholder), source: this));
        entry.SetBinding(OutlinedEntry.HasClearButtonProperty, new Binding(nameof(HasClearButton), source: this));

        // Loop is off, so scrolling stops at the first and last item instead of wrapping.
        var carousel = new CarouselView { Loop = false, ItemsLayout = (LinearItemsLayout)LinearItemsLayout.CarouselVertical };
        carousel.SetBinding(ItemsView.ItemsSourceProperty, new Binding(nameof(ItemSource), source: this));
        carousel.SetBinding(ItemsView.ItemTemplateProperty, new Binding(nameof(ItemTemplate), source: this));
        carousel.SetBinding(HeightRequestProperty, new Binding(nameof(PickerHeightRequest), source: this));

        var title = new Label { FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.Center };
        title.SetBinding(Label.TextProperty, new Binding(nameof(TitleText), source: this));

        // Starts hidden; only the tap on the selected view makes it visible, and cancel or ok hide
        // it again.
        var picker = new VerticalStackLayout { IsVisible = false, Spacing = 10, Margin = new Thickness(0, 10, 0, 0) };

        var cancel = new Button();
        cancel.SetBinding(Button.TextProperty, new Binding(nameof(CancelText), source: this));
        // Cancel only hides the panel; SelectedItem and the carousel position stay as they are.
        cancel.Clicked += (sender, e) => picker.IsVisible = false;

        var ok = new Button();
        ok.SetBinding(Button.TextProperty, new Binding(nameof(OkText), source: this));
        ok.Clicked += (sender, e) =>
        {
            // CurrentItem is the item in view when ok is pressed. Assigning it updates the
            // selected view through its BindingContext binding.
            SelectedItem = carousel.CurrentItem;
            picker.IsVisible = false;
        };

        picker.Add(title);
        picker.Add(carousel);
        picker.Add(new HorizontalStackLayout { HorizontalOptions = LayoutOptions.Center, Spacing = 20, Children = { cancel, ok } });

        _selected.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() =>
            {
                // When nothing is selected, the carousel keeps its last position instead of being
                // reset.
                if (SelectedItem != null)
                {
                    carousel.CurrentItem = SelectedItem;
                }
                picker.IsVisible = true;
            })
        });

        // The Auto column takes the 90-wide selected view, and the Star column gives the entry the
        // rest of the width.
        var row = new Grid { ColumnDefinitions = { new ColumnDefinition(GridLength.Auto), new ColumnDefinition(GridLength.Star) }, ColumnSpacing = 5 };
        row.Add(_selected, 0);
        row.Add(entry, 1);

        // The panel sits under the row in the same stack, so showing it pushes the layout down
        // rather than covering it.
        Content = new VerticalStackLayout { row, picker };
    }
}
