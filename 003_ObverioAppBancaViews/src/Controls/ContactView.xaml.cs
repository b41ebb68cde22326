/*
 * A contact tile control that exposes a name, a letter, a new-contact flag, a background colour
 * and Border3 as bindable properties. The constructor subscribes the control to its own
 * PropertyChanged event, so every change of Nombre recomputes IsNueva.
 */
using System.ComponentModel;
using Obverio.App.Banca.Helpers;

namespace Obverio.App.Banca.Views.Controls;

public partial class ContactView : ContentView
{
    /// <summary>
    /// Two-way mode lets a value set on the control flow back to the bound source.
    /// </summary>
    public static BindableProperty NombreProperty = BindableProperty.Create(nameof(Nombre), typeof(string), typeof(ContactView), null, BindingMode.TwoWay);

    public string Nombre
    {
        get => (string)GetValue(NombreProperty);
        set
        {
            SetValue(NombreProperty, value);

            OnPropertyChanged(nameof(Nombre));
        }
    }

    public static BindableProperty LetraProperty = BindableProperty.Create(nameof(Letra), typeof(string), typeof(ContactView), null, BindingMode.TwoWay);

    public string Letra
    {
        get => (string)GetValue(LetraProperty);
        set
        {
            SetValue(LetraProperty, value);

            OnPropertyChanged(nameof(Letra));
        }
    }

    /// <summary>
    /// Starts false while Nombre starts null, so it stays false until Nombre actually changes.
    /// Setting Nombre to null again is no change, but setting it to "" makes it true.
    /// </summary>
    public static BindableProperty IsNuevaProperty = BindableProperty.Create(nameof(IsNueva), typeof(bool), typeof(ContactView), false, BindingMode.TwoWay);

    public bool IsNueva
    {
        get => (bool)GetValue(IsNuevaProperty);
        set
        {
            SetValue(IsNuevaProperty, value);

            OnPropertyChanged(nameof(IsNueva));
        }
    }

    /// <summary>
    /// Defaults to white, RGB 255, 255, 255. Unlike the other setters, this one raises no extra
    /// notification after SetValue.
    /// </summary>
    public static BindableProperty BgColorProperty = BindableProperty.Create(nameof(BgColor), typeof(Color), typeof(ContactView), Color.FromRgb(255, 255, 255), BindingMode.OneWay);

    public Color BgColor
    {
        get => (Color)GetValue(BgColorProperty);
        set => SetValue(BgColorProperty, value);
    }

    public static BindableProperty Border3Property = BindableProperty.Create(nameof(Border3), typeof(int), typeof(ContactView), 0, BindingMode.OneWay);

    public int Border3
    {
        get => (int)GetValue(Border3Property);
        set
        {
            SetValue(Border3Property, value);

            OnPropertyChanged(nameof(Border3));
        }
    }

    public ContactView()
    {
        InitializeComponent();

        // The handler is attached after InitializeComponent, so values set while the XAML loads
        // don't run the IsNueva rule.
        PropertyChanged += OnPropertyChanged;
    }

    void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Empty and null names both count as a new contact and switch the tile to the dashed
        // "add" layout. The rule runs here, so a binding, which writes the value directly, gets
        // it as well as this property's setter.
        if (e.PropertyName == nameof(Nombre))
            IsNueva = String.IsNullOrEmpty(Nombre);
    }

    void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {

    }
}
