/*
 * A horizontal stack layout control exposing two bindable properties: a string Content with no
 * default and a bool IsChecked that defaults to false. Their setters store values through the
 * bindable property system.
 */
namespace Obverio.App.Banca.Views.Controls;

using Obverio.App.Banca.Models;
using System.ComponentModel;

public partial class CheckButton : HorizontalStackLayout
{
    public string Content
    {
        get => (string)GetValue(ContentProperty);
        set
        {
            // Bindings and styles write through SetValue directly, so only code that assigns this
            // property runs the extra notification below.
            SetValue(ContentProperty, value);
            OnPropertyChanged(nameof(Content));
        }
    }

    public static BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(string), typeof(CheckButton), null);

    public bool IsChecked
    {
        get => (bool)GetValue(IsCheckedProperty);
        set
        {
            SetValue(IsCheckedProperty, value);
            OnPropertyChanged(nameof(IsChecked));
        }
    }

    public static BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(CheckButton), false);

    public CheckButton()
	{
		InitializeComponent();

        PropertyChanged += CheckButton_PropertyChanged;
	}

    private void CheckButton_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
	}
}
