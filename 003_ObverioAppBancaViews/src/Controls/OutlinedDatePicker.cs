/*
 * Date flows both ways between this control and the inner picker, so a date the user picks reaches
 * any binding on Date.
 */
using Microsoft.Maui.Controls.Shapes;

namespace Obverio.App.Banca.Views.Controls;

/// <summary>
/// A borderless DatePicker inside an outlined border.
/// </summary>
public class OutlinedDatePicker : ContentView
{
    /// <summary>
    /// Defaults to DateTime.Today as read when the static property is registered, and binds two-way
    /// by default.
    /// </summary>
    public static readonly BindableProperty DateProperty = BindableProperty.Create(nameof(Date), typeof(DateTime), typeof(OutlinedDatePicker), DateTime.Today, BindingMode.TwoWay);

    public DateTime Date { get => (DateTime)GetValue(DateProperty); set => SetValue(DateProperty, value); }

    public OutlinedDatePicker()
    {
        var picker = new BorderlessDatePicker { Margin = new Thickness(10, 0) };
        picker.SetBinding(DatePicker.DateProperty, new Binding(nameof(Date), BindingMode.TwoWay, source: this));

        Content = new Border
        {
            Stroke = Colors.Gray,
            StrokeThickness = 1,
            StrokeShape = new RoundRectangle { CornerRadius = 8 },
            Content = picker
        };
    }
}
