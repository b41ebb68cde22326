/*
 * Reusable content view that exposes a title and an icon image as bindable string properties, so
 * pages can set or bind them.
 */
using Obverio.App.Banca.Helpers;
using Obverio.App.Banca.Models;

namespace Obverio.App.Banca.Views.Controls;

public partial class OptionItem : ContentView
{
    public static BindableProperty TitleProperty
        = BindableProperty.Create(propertyName: nameof(Title), typeof(string), typeof(TitleBar), default(string), BindingMode.OneWay);

    /// <summary>
    /// Both properties default to null and bind one-way, from source to this control.
    /// </summary>
    public static BindableProperty IconImageProperty
        = BindableProperty.Create(propertyName: nameof(IconImage), typeof(string), typeof(OptionItem), default(string), BindingMode.OneWay);

    public string Title
    {
        get { return (string)GetValue(TitleProperty); }
        set
        {
            SetValue(TitleProperty, value);
            // Bindings call SetValue directly, so this extra notification, named Title by
            // caller-member default, fires only through this setter.
            OnPropertyChanged();
        }
    }

    public string IconImage
    {
        get { return (string)GetValue(IconImageProperty); }
        set
        {
            SetValue(IconImageProperty, value);
            OnPropertyChanged();
        }
    }

    public OptionItem()
    {
        InitializeComponent();
    }
}
