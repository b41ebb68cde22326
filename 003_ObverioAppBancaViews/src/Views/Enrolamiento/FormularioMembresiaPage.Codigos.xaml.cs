/*
 * Builds the item template for a list of codes: each item is a 50-unit-high row with a bound icon
 * and code text, centred. Four named visual states change the row's scale or opacity. Their names
 * match the states CarouselView applies to the current item, its neighbours and the other items.
 */
using Obverio.App.Banca.Models;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Obverio.App.Banca.Views.Views.Enrolamiento;
[global::Microsoft.Maui.Controls.Xaml.XamlFilePathAttribute("Views\\Enrolamiento\\FormularioMembresiaPage.xaml")]
public partial class FormularioMembresiaPage : ContentPageBase
{
    private DataTemplate CreateCodigoItemTemplate()
    {
        // The factory runs once for each realized item, so every row gets its own grid, state
        // group and bindings.
        return new DataTemplate(() =>
        {
            var grid = new Grid
            {
                HeightRequest = 50d
            };

            var commonStates = new VisualStateGroup { Name = "CommonStates" };

            var currentItem = new VisualState { Name = "CurrentItem" };
            // The current item grows by 1.2, so the 20-unit icon shows at 24.
            currentItem.Setters.Add(new Setter { Property = VisualElement.ScaleProperty, Value = 1.2 });
            commonStates.States.Add(currentItem);

            var previousItem = new VisualState { Name = "PreviousItem" };
            previousItem.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 0.5 });
            commonStates.States.Add(previousItem);

            var nextItem = new VisualState { Name = "NextItem" };
            nextItem.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 0.5 });
            commonStates.States.Add(nextItem);

            var defaultItem = new VisualState { Name = "DefaultItem" };
            // Rows past the immediate neighbours fade to 0.25, while neighbours stay at 0.5.
            defaultItem.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 0.25 });
            commonStates.States.Add(defaultItem);

            // The states are attached to the grid, so the icon and label scale and fade together.
            VisualStateManager.GetVisualStateGroups(grid).Add(commonStates);

            var stack = new HorizontalStackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Spacing = 20d
            };

            var icon = new Image
            {
                HeightRequest = 20d
            };
            // Bindings resolve against each item's BindingContext, so items need Icon and Codigo
            // properties.
            icon.SetBinding(Image.SourceProperty, new Binding("Icon"));
            stack.Children.Add(icon);

            var codigo = new Label
            {
                HorizontalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Fill,
                VerticalTextAlignment = TextAlignment.Center
            };
            codigo.SetBinding(Label.TextProperty, new Binding("Codigo"));
            stack.Children.Add(codigo);

            grid.Children.Add(stack);
            return grid;
        });
    }
}
