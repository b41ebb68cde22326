/*
 * Builds the drawer in code. The constructor stacks a backdrop and a bottom-anchored bordered card
 * in one grid cell, and the bindable properties reach those private views through their change
 * callbacks. The height is set only in UpdateHeight, which chooses between the two heights by the
 * private _maximized flag. Opening or closing resets that flag, and tapping the handle flips it.
 * IsOpen is two-way, so a tap on the backdrop writes false back to the bound source.
 */
using Microsoft.Maui.Controls.Shapes;

namespace Obverio.App.Banca.Views.Views.Controls;

/// <summary>
/// A drawer that rises from the bottom of the page over a dimmed backdrop while IsOpen is true.
/// It opens MinimezedHeight tall; where CanMaximize is set, tapping its handle toggles
/// MaximizedHeight. Tapping the backdrop closes it.
/// </summary>
public class DrawerView : ContentView
{
    public static readonly BindableProperty IsOpenProperty = BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(DrawerView), false, BindingMode.TwoWay,
        propertyChanged: (bindable, oldValue, newValue) => ((DrawerView)bindable).OnIsOpenChanged());
    public static readonly BindableProperty TitleTextProperty = BindableProperty.Create(nameof(TitleText), typeof(string), typeof(DrawerView));
    public static readonly BindableProperty MinimezedHeightProperty = BindableProperty.Create(nameof(MinimezedHeight), typeof(double), typeof(DrawerView), 300d,
        propertyChanged: (bindable, oldValue, newValue) => ((DrawerView)bindable).UpdateHeight());
    public static readonly BindableProperty MaximizedHeightProperty = BindableProperty.Create(nameof(MaximizedHeight), typeof(double), typeof(DrawerView), 600d,
        propertyChanged: (bindable, oldValue, newValue) => ((DrawerView)bindable).UpdateHeight());
    public static readonly BindableProperty CanMaximizeProperty = BindableProperty.Create(nameof(CanMaximize), typeof(bool), typeof(DrawerView), false);
    /// <summary>
    /// Change callbacks do not run for the default value, so _shape starts with the same radius of
    /// 20 to match it.
    /// </summary>
    public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(CornerRadius), typeof(DrawerView), new CornerRadius(20),
        propertyChanged: (bindable, oldValue, newValue) => ((DrawerView)bindable)._shape.CornerRadius = (CornerRadius)newValue);
    /// <summary>
    /// The view goes inside _content, in the grid's third row, not into the control's own Content.
    /// </summary>
    public static readonly BindableProperty DrawerContentProperty = BindableProperty.Create(nameof(DrawerContent), typeof(View), typeof(DrawerView),
        propertyChanged: (bindable, oldValue, newValue) => ((DrawerView)bindable)._content.Content = (View)newValue);

    public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }
    public string TitleText { get => (string)GetValue(TitleTextProperty); set => SetValue(TitleTextProperty, value); }
    public double MinimezedHeight { get => (double)GetValue(MinimezedHeightProperty); set => SetValue(MinimezedHeightProperty, value); }
    public double MaximizedHeight { get => (double)GetValue(MaximizedHeightProperty); set => SetValue(MaximizedHeightProperty, value); }
    public bool CanMaximize { get => (bool)GetValue(CanMaximizeProperty); set => SetValue(CanMaximizeProperty, value); }
    public CornerRadius CornerRadius { get => (CornerRadius)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
    public View DrawerContent { get => (View)GetValue(DrawerContentProperty); set => SetValue(DrawerContentProperty, value); }

    private readonly ContentView _content = new();
    private readonly RoundRectangle _shape = new() { CornerRadius = new CornerRadius(20) };
    private readonly Border _drawer;
    private bool _maximized;

    public DrawerView()
    {
        // Hidden until IsOpen turns true, because the IsOpen callback runs only on a change.
        IsVisible = false;

        var backdrop = new BoxView { Color = Colors.Black, Opacity = 0.4 };
        backdrop.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => IsOpen = false) });

        var handle = new BoxView { Color = Colors.LightGray, HeightRequest = 5, WidthRequest = 40, CornerRadius = 3, Margin = new Thickness(0, 10) };
        handle.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(ToggleMaximized) });

        var title = new Label { FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.Center };
        title.SetBinding(Label.TextProperty, new Binding(nameof(TitleText), source: this));

        // The handle and title rows size to their content, and the third row takes the rest of the
        // drawer's height.
        var layout = new Grid { RowDefinitions = { new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Star) } };
        layout.Add(handle, 0, 0);
        layout.Add(title, 0, 1);
        layout.Add(_content, 0, 2);

        _drawer = new Border
        {
            BackgroundColor = Colors.White,
            StrokeThickness = 0,
            StrokeShape = _shape,
            VerticalOptions = LayoutOptions.End,
            Padding = new Thickness(15, 0, 15, 15),
            Content = layout
        };
        // Called once _drawer exists, so the first height is MinimezedHeight, 300 by default.
        UpdateHeight();

        // Both views share the grid's only cell. The drawer is added last, so it draws over the
        // backdrop, and VerticalOptions End keeps it at the bottom.
        Content = new Grid { backdrop, _drawer };
    }

    private void OnIsOpenChanged()
    {
        // Every open or close goes back to the smaller height, so with the defaults a drawer
        // closed at 600 reopens at 300.
        _maximized = false;
        UpdateHeight();
        IsVisible = IsOpen;
    }

    private void ToggleMaximized()
    {
        // Without CanMaximize, tapping the handle changes nothing.
        if (CanMaximize)
        {
            _maximized = !_maximized;
            UpdateHeight();
        }
    }

    private void UpdateHeight()
    {
        // Calls made before the constructor builds _drawer do nothing; the constructor's own call
        // then sets the height.
        if (_drawer != null)
        {
            _drawer.HeightRequest = _maximized ? MaximizedHeight : MinimezedHeight;
        }
    }
}
