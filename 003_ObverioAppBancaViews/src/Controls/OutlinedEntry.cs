/*
 * Composes a BorderlessEntry with an icon label and two tappable glyph labels in a four-column
 * grid inside a rounded Border. Each bindable property reaches a child through a binding with
 * source: this, except the two border colours, which go through UpdateBorder. Focus changes on the
 * inner entry also call UpdateBorder, so the stroke tracks both the focus state and the current
 * colours. Text and focus events of the inner entry are re-raised from this control, and the focus
 * methods delegate to the inner entry.
 */
using Obverio.App.Banca.Helpers;

namespace Obverio.App.Banca.Views.Controls;

/// <summary>
/// A borderless Entry inside an outlined border, with an optional leading icon, a clear button and
/// a show-password button. The border takes FocusedBorderColor while the entry has focus.
/// </summary>
public class OutlinedEntry : ContentView
{
    /// <summary>
    /// Two-way, so typing updates a bound source, and the clear glyph's empty string reaches it
    /// too.
    /// </summary>
    public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(OutlinedEntry), null, BindingMode.TwoWay);
    public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(OutlinedEntry));
    public static readonly BindableProperty KeyboardProperty = BindableProperty.Create(nameof(Keyboard), typeof(Keyboard), typeof(OutlinedEntry), Keyboard.Default);
    public static readonly BindableProperty IsPasswordProperty = BindableProperty.Create(nameof(IsPassword), typeof(bool), typeof(OutlinedEntry), false);
    /// <summary>
    /// The int.MaxValue default leaves the length effectively unlimited until a caller sets a
    /// limit.
    /// </summary>
    public static readonly BindableProperty MaxLengthProperty = BindableProperty.Create(nameof(MaxLength), typeof(int), typeof(OutlinedEntry), int.MaxValue);
    public static readonly BindableProperty HasClearButtonProperty = BindableProperty.Create(nameof(HasClearButton), typeof(bool), typeof(OutlinedEntry), false);
    public static readonly BindableProperty ShowPasswordButtonVisibleProperty = BindableProperty.Create(nameof(ShowPasswordButtonVisible), typeof(bool), typeof(OutlinedEntry), false);
    /// <summary>
    /// Maps to the inner entry's HorizontalTextAlignment, start-aligned by default.
    /// </summary>
    public static readonly BindableProperty TextHorizaontalTextAligmentProperty = BindableProperty.Create(nameof(TextHorizaontalTextAligment), typeof(TextAlignment), typeof(OutlinedEntry), TextAlignment.Start);
    public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(OutlinedEntry), 14d);
    public static readonly BindableProperty TextFontFamilyProperty = BindableProperty.Create(nameof(TextFontFamily), typeof(string), typeof(OutlinedEntry));
    /// <summary>
    /// The default margin of 10 on the left and right keeps text off the border.
    /// </summary>
    public static readonly BindableProperty TextMarginProperty = BindableProperty.Create(nameof(TextMargin), typeof(Thickness), typeof(OutlinedEntry), new Thickness(10, 0));
    /// <summary>
    /// Changing either border colour recolours the stroke at once through OnBorderChanged, instead
    /// of waiting for the next focus change.
    /// </summary>
    public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(OutlinedEntry), Colors.Gray, propertyChanged: OnBorderChanged);
    public static readonly BindableProperty FocusedBorderColorProperty = BindableProperty.Create(nameof(FocusedBorderColor), typeof(Color), typeof(OutlinedEntry), Colors.Black, propertyChanged: OnBorderChanged);
    public static readonly BindableProperty ReadOnlyProperty = BindableProperty.Create(nameof(ReadOnly), typeof(bool), typeof(OutlinedEntry), false);
    public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(string), typeof(OutlinedEntry));
    public static readonly BindableProperty IconFontFamilyProperty = BindableProperty.Create(nameof(IconFontFamily), typeof(string), typeof(OutlinedEntry));
    public static readonly BindableProperty IconSizeProperty = BindableProperty.Create(nameof(IconSize), typeof(double), typeof(OutlinedEntry), 20d);
    public static readonly BindableProperty IconColorProperty = BindableProperty.Create(nameof(IconColor), typeof(Color), typeof(OutlinedEntry), Colors.Gray);
    public static readonly BindableProperty IsIconVisibleProperty = BindableProperty.Create(nameof(IsIconVisible), typeof(bool), typeof(OutlinedEntry), false);
    public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(OutlinedEntry));

    public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
    public string Placeholder { get => (string)GetValue(PlaceholderProperty); set => SetValue(PlaceholderProperty, value); }
    public Keyboard Keyboard { get => (Keyboard)GetValue(KeyboardProperty); set => SetValue(KeyboardProperty, value); }
    public bool IsPassword { get => (bool)GetValue(IsPasswordProperty); set => SetValue(IsPasswordProperty, value); }
    public int MaxLength { get => (int)GetValue(MaxLengthProperty); set => SetValue(MaxLengthProperty, value); }
    public bool HasClearButton { get => (bool)GetValue(HasClearButtonProperty); set => SetValue(HasClearButtonProperty, value); }
    public bool ShowPasswordButtonVisible { get => (bool)GetValue(ShowPasswordButtonVisibleProperty); set => SetValue(ShowPasswordButtonVisibleProperty, value); }
    public TextAlignment TextHorizaontalTextAligment { get => (TextAlignment)GetValue(TextHorizaontalTextAligmentProperty); set => SetValue(TextHorizaontalTextAligmentProperty, value); }
    public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
    public string TextFontFamily { get => (string)GetValue(TextFontFamilyProperty); set => SetValue(TextFontFamilyProperty, value); }
    public Thickness TextMargin { get => (Thickness)GetValue(TextMarginProperty); set => SetValue(TextMarginProperty, value); }
    public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
    public Color FocusedBorderColor { get => (Color)GetValue(FocusedBorderColorProperty); set => SetValue(FocusedBorderColorProperty, value); }
    public bool ReadOnly { get => (bool)GetValue(ReadOnlyProperty); set => SetValue(ReadOnlyProperty, value); }
    public string Icon { get => (string)GetValue(IconProperty); set => SetValue(IconProperty, value); }
    public string IconFontFamily { get => (string)GetValue(IconFontFamilyProperty); set => SetValue(IconFontFamilyProperty, value); }
    public double IconSize { get => (double)GetValue(IconSizeProperty); set => SetValue(IconSizeProperty, value); }
    public Color IconColor { get => (Color)GetValue(IconColorProperty); set => SetValue(IconColorProperty, value); }
    public bool IsIconVisible { get => (bool)GetValue(IsIconVisibleProperty); set => SetValue(IsIconVisibleProperty, value); }
    public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }

    /// <summary>
    /// Raised with this control as sender when the text changes.
    /// </summary>
    public event EventHandler<TextChangedEventArgs> TextChanged;

    /// <summary>
    /// Raised with this control as sender when the inner entry gets focus.
    /// </summary>
    public new event EventHandler<FocusEventArgs> Focused;

    /// <summary>
    /// Reads and writes the inner entry's cursor directly; it is not a bindable property, so it
    /// cannot be bound.
    /// </summary>
    public int CursorPosition { get => _entry.CursorPosition; set => _entry.CursorPosition = value; }

    private readonly BorderlessEntry _entry;
    private readonly Border _border;

    /// <summary>
    /// Lets subclasses reach the inner entry as a plain Entry.
    /// </summary>
    protected Entry TextEntry => _entry;

    public OutlinedEntry()
    {
        _entry = new BorderlessEntry { VerticalOptions = LayoutOptions.Center };
        // Two-way here and on TextProperty, so typed text and programmatic sets stay in step in
        // both directions.
        _entry.SetBinding(Entry.TextProperty, new Binding(nameof(Text), BindingMode.TwoWay, source: this));
        _entry.SetBinding(Entry.PlaceholderProperty, new Binding(nameof(Placeholder), source: this));
        _entry.SetBinding(InputView.KeyboardProperty, new Binding(nameof(Keyboard), source: this));
        _entry.SetBinding(Entry.IsPasswordProperty, new Binding(nameof(IsPassword), source: this));
        _entry.SetBinding(InputView.MaxLengthProperty, new Binding(nameof(MaxLength), source: this));
        _entry.SetBinding(Entry.HorizontalTextAlignmentProperty, new Binding(nameof(TextHorizaontalTextAligment), source: this));
        _entry.SetBinding(Entry.FontSizeProperty, new Binding(nameof(FontSize), source: this));
        _entry.SetBinding(Entry.FontFamilyProperty, new Binding(nameof(TextFontFamily), source: this));
        _entry.SetBinding(View.MarginProperty, new Binding(nameof(TextMargin), source: this));
        _entry.SetBinding(InputView.IsReadOnlyProperty, new Binding(nameof(ReadOnly), source: this));
        _entry.SetBinding(InputView.TextColorProperty, new Binding(nameof(TextColor), source: this));
        // The original event args pass through, so handlers still get OldTextValue and
        // NewTextValue.
        _entry.TextChanged += (sender, e) => TextChanged?.Invoke(this, e);
        // The border is recoloured before Focused handlers run, so they already see the focused
        // stroke.
        _entry.Focused += (sender, e) =>
        {
            UpdateBorder();
            Focused?.Invoke(this, e);
        };
        // Losing focus returns the stroke to BorderColor; no event is re-raised for it.
        _entry.Unfocused += (sender, e) => UpdateBorder();

        var icon = new Label { VerticalOptions = LayoutOptions.Center, Margin = new Thickness(10, 0, 0, 0) };
        icon.SetBinding(Label.TextProperty, new Binding(nameof(Icon), source: this));
        icon.SetBinding(Label.FontFamilyProperty, new Binding(nameof(IconFontFamily), source: this));
        icon.SetBinding(Label.FontSizeProperty, new Binding(nameof(IconSize), source: this));
        icon.SetBinding(Label.TextColorProperty, new Binding(nameof(IconColor), source: this));
        icon.SetBinding(IsVisibleProperty, new Binding(nameof(IsIconVisible), source: this));

        // Clearing assigns Text, so the empty string flows through the binding into the entry and
        // to any bound source.
        var clear = CreateButton(CustomIconsFont.icon_close_outline, () => Text = string.Empty);
        clear.SetBinding(IsVisibleProperty, new Binding(nameof(HasClearButton), source: this));

        // Toggling IsPassword flips masking through the entry's IsPassword binding; the new value
        // is also what IsPassword reads afterwards.
        var showPassword = CreateButton(CustomIconsFont.icon_eye_outline, () => IsPassword = !IsPassword);
        showPassword.SetBinding(IsVisibleProperty, new Binding(nameof(ShowPasswordButtonVisible), source: this));

        // The columns hold the icon, entry, clear glyph and show-password glyph in that order, and
        // the Star column gives the entry whatever width the other three leave.
        var grid = new Grid
        {
            ColumnDefinitions = { new ColumnDefinition(GridLength.Auto), new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto), new ColumnDefinition(GridLength.Auto) }
        };
        grid.Add(icon, 0);
        grid.Add(_entry, 1);
        grid.Add(clear, 2);
        grid.Add(showPassword, 3);

        _border = new Border
        {
            StrokeThickness = 1,
            StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle { CornerRadius = 8 },
            Content = grid
        };
        // Sets the first stroke: the entry is not focused yet, so it is BorderColor, gray by
        // default.
        UpdateBorder();
        Content = _border;
    }

    /// <summary>
    /// SetFocus and Focus both request focus on the inner entry; SetFocus discards the success
    /// result that Focus returns.
    /// </summary>
    public void SetFocus() => _entry.Focus();

    public void RemoveFocus() => _entry.Unfocus();

    /// <summary>
    /// Hides the keyboard by unfocusing the inner entry, the same call RemoveFocus makes.
    /// </summary>
    public void HideKeyboard() => _entry.Unfocus();

    /// <summary>
    /// Hides VisualElement.Focus with new, so only calls made through an OutlinedEntry reference
    /// reach the inner entry; a call through a VisualElement reference runs the base method.
    /// </summary>
    public new bool Focus() => _entry.Focus();

    /// <summary>
    /// Builds a tappable glyph in the CustomIcon font as a Label rather than a Button. The tap runs
    /// the given action through a Command, and the right margin of 10 separates adjacent glyphs.
    /// </summary>
    private static Label CreateButton(string glyph, Action tapped)
    {
        var label = new Label
        {
            Text = glyph,
            FontFamily = "CustomIcon",
            FontSize = 20,
            VerticalOptions = LayoutOptions.Center,
            Margin = new Thickness(0, 0, 10, 0)
        };
        label.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(tapped) });
        return label;
    }

    /// <summary>
    /// Static callback shared by both border colour properties; it only recolours the instance
    /// whose colour changed.
    /// </summary>
    private static void OnBorderChanged(BindableObject bindable, object oldValue, object newValue)
    {
        ((OutlinedEntry)bindable).UpdateBorder();
    }

    /// <summary>
    /// Picks the stroke from the inner entry's current focus state, so it can be called at any time
    /// to resync.
    /// </summary>
    private void UpdateBorder()
    {
        // Skips recolouring while _border is still unassigned; the constructor calls this again
        // once the border exists.
        if (_border != null)
        {
            _border.Stroke = _entry.IsFocused ? FocusedBorderColor : BorderColor;
        }
    }
}
