/*
 * Draws its Content through a control template: a card holding a bold title and a
 * ContentPresenter. The card's title text and height are bound back to this view through
 * TemplatedParent. IsOpen sets IsVisible directly and is two-way, so Close hands false back to the
 * bound source.
 */
using Microsoft.Maui.Controls.Shapes;

namespace Obverio.App.Banca.Views.Views.Controls;

/// <summary>
/// A dialog drawn over the page: its BackgroundColor covers the page and its Content sits in a
/// white card, under TitleText. It shows while IsOpen is true.
/// </summary>
public class FloatingView : ContentView
{
    public static readonly BindableProperty IsOpenProperty = BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(FloatingView), false, BindingMode.TwoWay,
        propertyChanged: (bindable, oldValue, newValue) => ((FloatingView)bindable).IsVisible = (bool)newValue);
    public static readonly BindableProperty TitleTextProperty = BindableProperty.Create(nameof(TitleText), typeof(string), typeof(FloatingView));
    /// <summary>
    /// The default of -1 leaves the card's HeightRequest unset, so the card sizes to its title and
    /// content.
    /// </summary>
    public static readonly BindableProperty FloatingHeightProperty = BindableProperty.Create(nameof(FloatingHeight), typeof(double), typeof(FloatingView), -1d);

    public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }
    public string TitleText { get => (string)GetValue(TitleTextProperty); set => SetValue(TitleTextProperty, value); }
    public double FloatingHeight { get => (double)GetValue(FloatingHeightProperty); set => SetValue(FloatingHeightProperty, value); }

    public FloatingView()
    {
        // Starts hidden, because the IsOpen callback runs only when the value changes from its
        // default of false.
        IsVisible = false;
        ControlTemplate = new ControlTemplate(() =>
        {
            var title = new Label { FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.Center };
            title.SetBinding(Label.TextProperty, new Binding(nameof(TitleText), source: RelativeBindingSource.TemplatedParent));

            var card = new Border
            {
                BackgroundColor = Colors.White,
                StrokeThickness = 0,
                StrokeShape = new RoundRectangle { CornerRadius = 15 },
                Padding = 15,
                Margin = 20,
                VerticalOptions = LayoutOptions.Center,
                Content = new VerticalStackLayout { title, new ContentPresenter() }
            };
            // A positive FloatingHeight fixes the card's height; Margin 20 keeps the card off the
            // screen edges.
            card.SetBinding(HeightRequestProperty, new Binding(nameof(FloatingHeight), source: RelativeBindingSource.TemplatedParent));
            return card;
        });
    }

    public void Close()
    {
        IsOpen = false;
    }
}
