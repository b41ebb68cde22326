/*
 * A two-option segmented switch built on a Grid. Bindable properties hold its colors, font, the
 * two option texts and the selected text. The two tap handlers move the Toggle element to MainGrid
 * column 0 or 1, restyle both labels and store the chosen text in OptionSelected. The control also
 * listens to its own PropertyChanged, so it can reset or restyle the selection when Option1 or
 * either text color changes.
 */
using System.ComponentModel;

namespace Obverio.App.Banca.Views.Controls;

public partial class SegmentedSwitch : Grid
{
    public static BindableProperty BorderColorProperty =
     BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(SegmentedSwitch), Color.FromRgb(0, 0, 0),
    BindingMode.OneWay, default);
    public static BindableProperty BackgroundColorProperty =
     BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(SegmentedSwitch), Color.FromRgb(247, 249, 252),
    BindingMode.OneWay, default);
    public static BindableProperty CornerRadiusProperty =
     BindableProperty.Create(nameof(CornerRadius), typeof(CornerRadius), typeof(SegmentedSwitch), new CornerRadius(0, 0, 0, 0),
    BindingMode.OneWay, default);
    public static BindableProperty ToggleColorProperty =
     BindableProperty.Create(nameof(ToggleColor), typeof(Color), typeof(SegmentedSwitch), Color.FromRgb(255,255,255),
    BindingMode.OneWay, default);
    public static BindableProperty FontSizeProperty =
     BindableProperty.Create(nameof(FontSize), typeof(double), typeof(SegmentedSwitch), 14.0,
    BindingMode.OneWay, default);
    /// <summary>
    /// The public wrapper is FontFamily, so XAML looks up this field by the name FontFamilyProperty.
    /// </summary>
    public static BindableProperty FontFamilyProperty =
     BindableProperty.Create(nameof(FontFamily), typeof(string), typeof(SegmentedSwitch), "",
    BindingMode.OneWay, default);
    public static BindableProperty TextColorProperty =
     BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SegmentedSwitch), Color.FromRgb(31, 42, 75),
    BindingMode.OneWay, default);
    public static BindableProperty SelectedTextColorProperty =
     BindableProperty.Create(nameof(SelectedTextColor), typeof(Color), typeof(SegmentedSwitch), Color.FromRgb(31, 42, 75),
    BindingMode.OneWay, default);
    public static BindableProperty Option1Property =
     BindableProperty.Create(nameof(Option1), typeof(string), typeof(SegmentedSwitch), "",
    BindingMode.OneWay, default);
    public static BindableProperty Option2Property =
     BindableProperty.Create(nameof(Option2), typeof(string), typeof(SegmentedSwitch), "",
    BindingMode.OneWay, default);
    /// <summary>
    /// OptionSelected holds the chosen option's text, not an index. If all three strings keep their
    /// empty defaults, a text color change matches both options, and the Option2 styling is applied
    /// last.
    /// </summary>
    public static BindableProperty OptionSelectedProperty =
     BindableProperty.Create(nameof(OptionSelected), typeof(string), typeof(SegmentedSwitch), "",
    BindingMode.OneWay, default);

    /// <summary>
    /// Raised only from a tap handler whose parameter does not read "1". The arguments carry the
    /// 1-based position and the option text.
    /// </summary>
    public event EventHandler<SegmentedChangedEventArgs> OptionChanged;
    public SegmentedSwitch()
    {
        InitializeComponent();
        // Subscribing to its own PropertyChanged lets the control react to bindable property
        // changes, since none of the Create calls register a change callback.
        this.PropertyChanged += OnPropertyChanged;

    }
    private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Any assignment to Option1 resets the selection to Option1's text, even if Option2 was
        // chosen. Only OptionSelected changes here: the labels and the toggle column keep their
        // current state.
        if(e.PropertyName == "Option1")
        {
            OptionSelected = Option1;
        }
        // Both checks run, so if Option1 and Option2 hold the same text, the Option2 styling wins.
        if(e.PropertyName == "TextColor" || e.PropertyName == "SelectedTextColor")
        {
            if(OptionSelected == Option1)
                Option1_OnTapped(null,new TappedEventArgs(1));
            if(OptionSelected == Option2)
                Option2_OnTapped(null,new TappedEventArgs(1));
        }
    }
    public Color BorderColor
    {
        get => (Color)GetValue(BorderColorProperty);
        set => SetValue(BorderColorProperty, value);
    }
    public Color BackgroundColor
    {
        get => (Color)GetValue(BackgroundColorProperty);
        set => SetValue(BackgroundColorProperty, value);
    }
    public new CornerRadius CornerRadius
    {
        get => (CornerRadius)GetValue(CornerRadiusProperty);
        set => SetValue(CornerRadiusProperty, value);
    }
    public Color ToggleColor
    {
        get => (Color)GetValue(ToggleColorProperty);
        set => SetValue(ToggleColorProperty, value);
    }
    public double FontSize
    {
        get => (double)GetValue(FontSizeProperty);
        set => SetValue(FontSizeProperty, value);
    }
    public string FontFamily
    {
        get => (string)GetValue(FontFamilyProperty);
        set => SetValue(FontFamilyProperty, value);
    }
    public Color TextColor
    {
        get => (Color)GetValue(TextColorProperty);
        set => SetValue(TextColorProperty, value);
    }
    public Color SelectedTextColor
    {
        get => (Color)GetValue(SelectedTextColorProperty);
        set => SetValue(SelectedTextColorProperty, value);
    }
    public string Option1
    {
        get => (string)GetValue(Option1Property);
        set => SetValue(Option1Property, value);
    }
    public string Option2
    {
        get => (string)GetValue(Option2Property);
        set => SetValue(Option2Property, value);
    }
    public string OptionSelected
    {
        get => (string)GetValue(OptionSelectedProperty);
        set => SetValue(OptionSelectedProperty, value);
    }
    private void Option2_OnTapped(object? sender, TappedEventArgs e)
    {
        // Moving Toggle to column 1 puts it behind the second label. Setting OptionSelected below
        // triggers OnPropertyChanged, but that handler ignores this property name, so it does not
        // loop back here.
        MainGrid.SetColumn(Toggle, 1);
        LabelOption1.TextColor = TextColor;
        LabelOption1.FontAttributes = FontAttributes.None;
        LabelOption2.TextColor = SelectedTextColor;
        LabelOption2.FontAttributes = FontAttributes.Bold;
        OptionSelected = Option2;
        // A null parameter becomes an empty string, which differs from "1", so the event fires.
        // Only a parameter whose text is exactly "1" suppresses it.
        if ((e.Parameter?.ToString() ?? string.Empty) != "1")
            OptionChanged?.Invoke(this, new SegmentedChangedEventArgs(2, Option2));
    }
    private void Option1_OnTapped(object? sender, TappedEventArgs e)
    {
        // This mirrors Option2_OnTapped for column 0: the second label returns to TextColor and
        // normal weight before the first is highlighted.
        MainGrid.SetColumn(Toggle, 0);
        LabelOption2.TextColor = TextColor;
        LabelOption2.FontAttributes = FontAttributes.None;
        LabelOption1.TextColor = SelectedTextColor;
        LabelOption1.FontAttributes = FontAttributes.Bold;
        OptionSelected = Option1;
        if ((e.Parameter?.ToString() ?? string.Empty) != "1")
            OptionChanged?.Invoke(this, new SegmentedChangedEventArgs(1,Option1));
    }
}
