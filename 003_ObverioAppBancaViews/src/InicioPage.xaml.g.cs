#pragma warning disable CS0105
using System;
using Obverio.App.Banca.Helpers;
using Obverio.App.Banca.Models;
using Obverio.App.Banca.Views.Controls;
using Obverio.App.Banca.Views.Views;
using Obverio.App.Banca.Views.Views.Controls;
using Obverio.App.Banca.Converters;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using SkiaSharp.Extended.UI.Controls;
#pragma warning restore 105

namespace Obverio.App.Banca.Views;

public partial class InicioPage : ContentPageBase {
  private sealed class cp {
    internal object[] parentValues;

    internal InicioPage root;

    public cp() {
    }

    internal Object LoadDataTemplate() {
      Microsoft.Maui.Controls.TapGestureRecognizer /* TapGestureRecognizer */ tapGestureRecognizer_1 = new Microsoft.Maui.Controls.TapGestureRecognizer();
      Microsoft.Maui.Controls.Shapes.RoundRectangle /* RoundRectangle */ shapes_roundRectangle_1 = new Microsoft.Maui.Controls.Shapes.RoundRectangle();
      Microsoft.Maui.Controls.Grid /* Grid */ grid_1 = new Microsoft.Maui.Controls.Grid();
      Microsoft.Maui.Controls.RowDefinition /* RowDefinition */ rowDefinition_1 = new Microsoft.Maui.Controls.RowDefinition();
      Microsoft.Maui.Controls.RowDefinition /* RowDefinition */ rowDefinition_2 = new Microsoft.Maui.Controls.RowDefinition();
      Microsoft.Maui.Controls.Image /* Image */ image_1 = new Microsoft.Maui.Controls.Image();
      Microsoft.Maui.Controls.Xaml.BindingExtension /* Binding */ bindingExtension_1 = new Microsoft.Maui.Controls.Xaml.BindingExtension();
      Microsoft.Maui.Controls.Xaml.DynamicResourceExtension /* DynamicResource */ dynamicResourceExtension_1 = new Microsoft.Maui.Controls.Xaml.DynamicResourceExtension();
      Microsoft.Maui.Controls.Grid /* Grid */ grid_2 = new Microsoft.Maui.Controls.Grid();
      Microsoft.Maui.Controls.ColumnDefinition /* ColumnDefinition */ columnDefinition_1 = new Microsoft.Maui.Controls.ColumnDefinition();
      Microsoft.Maui.Controls.ColumnDefinition /* ColumnDefinition */ columnDefinition_2 = new Microsoft.Maui.Controls.ColumnDefinition();
      Microsoft.Maui.Controls.Label /* Label */ label_1 = new Microsoft.Maui.Controls.Label();
      Microsoft.Maui.Controls.Xaml.BindingExtension /* Binding */ bindingExtension_2 = new Microsoft.Maui.Controls.Xaml.BindingExtension();
      Microsoft.Maui.Controls.Xaml.StaticResourceExtension /* StaticResource */ staticResourceExtension_1 = new Microsoft.Maui.Controls.Xaml.StaticResourceExtension();
      Microsoft.Maui.Controls.Label /* Label */ label_2 = new Microsoft.Maui.Controls.Label();
      Microsoft.Maui.Controls.Xaml.BindingExtension /* Binding */ bindingExtension_3 = new Microsoft.Maui.Controls.Xaml.BindingExtension();
      Microsoft.Maui.Controls.Xaml.StaticResourceExtension /* StaticResource */ staticResourceExtension_2 = new Microsoft.Maui.Controls.Xaml.StaticResourceExtension();
      Microsoft.Maui.Controls.Border /* Border */ border_1 = new Microsoft.Maui.Controls.Border();
      Microsoft.Maui.Controls.Internals.INameScope nameScope = new Microsoft.Maui.Controls.Internals.NameScope();
      Microsoft.Maui.Controls.Internals.NameScope.SetNameScope(border_1, nameScope);
      nameScope.RegisterName("FavouriteIcon", label_2);

      if(label_2.StyleId == null)
        label_2.StyleId = "FavouriteIcon";

      border_1.SetValue(Microsoft.Maui.Controls.View.MarginProperty, new Microsoft.Maui.Thickness(10.0, 0.0, 10.0, 0.0));
      border_1.SetValue(Microsoft.Maui.Controls.VisualElement.WidthRequestProperty, 217.0);
      border_1.SetValue(Microsoft.Maui.Controls.VisualElement.BackgroundColorProperty, Microsoft.Maui.Graphics.Colors.DarkGreen);
      border_1.SetValue(Microsoft.Maui.Controls.Border.StrokeThicknessProperty, 0.0);
      tapGestureRecognizer_1.Tapped += new System.EventHandler<Microsoft.Maui.Controls.TappedEventArgs>(root.TapGesture_Discounts);
      border_1.GestureRecognizers.Add(tapGestureRecognizer_1);
      shapes_roundRectangle_1.SetValue(Microsoft.Maui.Controls.Shapes.RoundRectangle.CornerRadiusProperty, new Microsoft.Maui.CornerRadius(15.0));
      border_1.SetValue(Microsoft.Maui.Controls.Border.StrokeShapeProperty, shapes_roundRectangle_1);
      grid_1.SetValue(Microsoft.Maui.Controls.View.HorizontalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Fill);
      grid_1.SetValue(Microsoft.Maui.Controls.View.VerticalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Fill);
      rowDefinition_1.SetValue(Microsoft.Maui.Controls.RowDefinition.HeightProperty, Microsoft.Maui.GridLength.Star);
      grid_1.RowDefinitions.Add(rowDefinition_1);
      rowDefinition_2.SetValue(Microsoft.Maui.Controls.RowDefinition.HeightProperty, Microsoft.Maui.GridLength.Auto);
      grid_1.RowDefinitions.Add(rowDefinition_2);
      image_1.SetValue(Microsoft.Maui.Controls.Grid.RowProperty, 0);
      bindingExtension_1.Path = "ImageCupon";
      Microsoft.Maui.Controls.BindingBase /* Binding */ imageCuponBinding = ((Microsoft.Maui.Controls.Xaml.IMarkupExtension<Microsoft.Maui.Controls.BindingBase>)bindingExtension_1).ProvideValue(null);
      image_1.SetBinding(Microsoft.Maui.Controls.Image.SourceProperty, imageCuponBinding);
      image_1.SetValue(Microsoft.Maui.Controls.Image.AspectProperty, Microsoft.Maui.Aspect.AspectFill);
      image_1.SetValue(Microsoft.Maui.Controls.View.MarginProperty, new Microsoft.Maui.Thickness(0.0));
      image_1.SetValue(Microsoft.Maui.Controls.View.HorizontalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Fill);
      grid_1.Children.Add(image_1);
      grid_2.SetValue(Microsoft.Maui.Controls.Grid.RowProperty, 1);
      dynamicResourceExtension_1.Key = "Gray50";
      Microsoft.Maui.Controls.Xaml.DynamicResourceExtension /* DynamicResource */ gray50 = dynamicResourceExtension_1;
      Microsoft.Maui.Controls.Xaml.Internals.XamlServiceProvider /* XamlServiceProvider */ xamlServiceProvider_1 = new Microsoft.Maui.Controls.Xaml.Internals.XamlServiceProvider();
      Microsoft.Maui.Controls.Xaml.Internals.XamlServiceProvider /* XamlServiceProvider */ xamlServiceProvider_2 = xamlServiceProvider_1;
      System.Type /* IProvideValueTarget */ iProvideValueTarget_1 = typeof(Microsoft.Maui.Controls.Xaml.IProvideValueTarget);
      int length_1;
      object[] objects_1 = new object[(length_1 = this.parentValues.Length) + 3];
      System.Array.Copy(this.parentValues, 0, objects_1, 3, length_1);
      objects_1[0] = grid_2;
      objects_1[1] = grid_1;
      objects_1[2] = border_1;
      Microsoft.Maui.Controls.Xaml.Internals.SimpleValueTargetProvider /* SimpleValueTargetProvider */ simpleValueTargetProvider_1 = new Microsoft.Maui.Controls.Xaml.Internals.SimpleValueTargetProvider(objects_1, Microsoft.Maui.Controls.VisualElement.BackgroundColorProperty, nameScope);
      object /* SimpleValueTargetProvider */ _svtp1 = simpleValueTargetProvider_1;
      xamlServiceProvider_2.Add(iProvideValueTarget_1, simpleValueTargetProvider_1);
      xamlServiceProvider_1.Add(typeof(Microsoft.Maui.Controls.Xaml.IReferenceProvider), _svtp1);
      Microsoft.Maui.Controls.Xaml.Internals.XamlServiceProvider /* XamlServiceProvider */ xamlServiceProvider_3 = xamlServiceProvider_1;
      System.Type /* IXamlTypeResolver */ iXamlTypeResolver_1 = typeof(Microsoft.Maui.Controls.Xaml.IXamlTypeResolver);
      Microsoft.Maui.Controls.Xaml.Internals.XmlNamespaceResolver /* XmlNamespaceResolver */ xmlNamespaceResolver_1 = new Microsoft.Maui.Controls.Xaml.Internals.XmlNamespaceResolver();
      xmlNamespaceResolver_1.Add("", "http://schemas.microsoft.com/dotnet/2021/maui");
      xmlNamespaceResolver_1.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
      xmlNamespaceResolver_1.Add("helpers", "clr-namespace:Obverio.App.Banca.Helpers");
      xmlNamespaceResolver_1.Add("controls", "clr-namespace:Obverio.App.Banca.Views.Controls");
      xmlNamespaceResolver_1.Add("views", "clr-namespace:Obverio.App.Banca.Views");
      xmlNamespaceResolver_1.Add("controls1", "clr-namespace:Obverio.App.Banca.Views.Views.Controls");
      xmlNamespaceResolver_1.Add("controls2", "clr-namespace:SkiaSharp.Extended.UI.Controls;assembly=SkiaSharp.Extended.UI");
      xmlNamespaceResolver_1.Add("converters", "clr-namespace:Obverio.App.Banca.Converters");
      xamlServiceProvider_3.Add(iXamlTypeResolver_1, new Microsoft.Maui.Controls.Xaml.Internals.XamlTypeResolver(xmlNamespaceResolver_1, typeof(InicioPage.cp).Assembly));
      xamlServiceProvider_1.Add(typeof(Microsoft.Maui.Controls.Xaml.IXmlLineInfoProvider), new Microsoft.Maui.Controls.Xaml.Internals.XmlLineInfoProvider(new Microsoft.Maui.Controls.Xaml.XmlLineInfo(380, 64)));
      Microsoft.Maui.Controls.Internals.DynamicResource /* DynamicResource */ _bp0 = ((Microsoft.Maui.Controls.Xaml.IMarkupExtension<Microsoft.Maui.Controls.Internals.DynamicResource>)gray50).ProvideValue(xamlServiceProvider_1);
      grid_2.SetDynamicResource(Microsoft.Maui.Controls.VisualElement.BackgroundColorProperty, _bp0.Key);
      grid_2.SetValue(Microsoft.Maui.Controls.VisualElement.HeightRequestProperty, 40.0);
      columnDefinition_1.SetValue(Microsoft.Maui.Controls.ColumnDefinition.WidthProperty, Microsoft.Maui.GridLength.Star);
      grid_2.ColumnDefinitions.Add(columnDefinition_1);
      columnDefinition_2.SetValue(Microsoft.Maui.Controls.ColumnDefinition.WidthProperty, Microsoft.Maui.GridLength.Auto);
      grid_2.ColumnDefinitions.Add(columnDefinition_2);
      label_1.SetValue(Microsoft.Maui.Controls.Grid.ColumnProperty, 0);
      bindingExtension_2.Path = "NombreComercio";
      Microsoft.Maui.Controls.BindingBase /* Binding */ nombreComercioBinding = ((Microsoft.Maui.Controls.Xaml.IMarkupExtension<Microsoft.Maui.Controls.BindingBase>)bindingExtension_2).ProvideValue(null);
      label_1.SetBinding(Microsoft.Maui.Controls.Label.TextProperty, nombreComercioBinding);
      staticResourceExtension_1.Key = "Title2";
      Microsoft.Maui.Controls.Xaml.StaticResourceExtension /* StaticResource */ title2 = staticResourceExtension_1;
      Microsoft.Maui.Controls.Xaml.Internals.XamlServiceProvider /* XamlServiceProvider */ xamlServiceProvider_4 = new Microsoft.Maui.Controls.Xaml.Internals.XamlServiceProvider();
      Microsoft.Maui.Controls.Xaml.Internals.XamlServiceProvider /* XamlServiceProvider */ xamlServiceProvider_5 = xamlServiceProvider_4;
      System.Type /* IProvideValueTarget */ iProvideValueTarget_2 = typeof(Microsoft.Maui.Controls.Xaml.IProvideValueTarget);
      int length_2;
      object[] objects_2 = new object[(length_2 = this.parentValues.Length) + 4];
      System.Array.Copy(this.parentValues, 0, objects_2, 4, length_2);
      objects_2[0] = label_1;
      objects_2[1] = grid_2;
      objects_2[2] = grid_1;
      objects_2[3] = border_1;
      Microsoft.Maui.Controls.Xaml.Internals.SimpleValueTargetProvider /* SimpleValueTargetProvider */ simpleValueTargetProvider_2 = new Microsoft.Maui.Controls.Xaml.Internals.SimpleValueTargetProvider(objects_2, Microsoft.Maui.Controls.VisualElement.StyleProperty, nameScope);
      object /* SimpleValueTargetProvider */ _svtp2 = simpleValueTargetProvider_2;
      xamlServiceProvider_5.Add(iProvideValueTarget_2, simpleValueTargetProvider_2);
      xamlServiceProvider_4.Add(typeof(Microsoft.Maui.Controls.Xaml.IReferenceProvider), _svtp2);
      Microsoft.Maui.Controls.Xaml.Internals.XamlServiceProvider /* XamlServiceProvider */ xamlServiceProvider_6 = xamlServiceProvider_4;
      System.Type /* IXamlTypeResolver */ iXamlTypeResolver_2 = typeof(Microsoft.Maui.Controls.Xaml.IXamlTypeResolver);
      Microsoft.Maui.Controls.Xaml.Internals.XmlNamespaceResolver /* XmlNamespaceResolver */ xmlNamespaceResolver_2 = new Microsoft.Maui.Controls.Xaml.Internals.XmlNamespaceResolver();
      xmlNamespaceResolver_2.Add("", "http://schemas.microsoft.com/dotnet/2021/maui");
      xmlNamespaceResolver_2.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
      xmlNamespaceResolver_2.Add("helpers", "clr-namespace:Obverio.App.Banca.Helpers");
      xmlNamespaceResolver_2.Add("controls", "clr-namespace:Obverio.App.Banca.Views.Controls");
      xmlNamespaceResolver_2.Add("views", "clr-namespace:Obverio.App.Banca.Views");
      xmlNamespaceResolver_2.Add("controls1", "clr-namespace:Obverio.App.Banca.Views.Views.Controls");
      xmlNamespaceResolver_2.Add("controls2", "clr-namespace:SkiaSharp.Extended.UI.Controls;assembly=SkiaSharp.Extended.UI");
      xmlNamespaceResolver_2.Add("converters", "clr-namespace:Obverio.App.Banca.Converters");
      xamlServiceProvider_6.Add(iXamlTypeResolver_2, new Microsoft.Maui.Controls.Xaml.Internals.XamlTypeResolver(xmlNamespaceResolver_2, typeof(InicioPage.cp).Assembly));
      xamlServiceProvider_4.Add(typeof(Microsoft.Maui.Controls.Xaml.IXmlLineInfoProvider), new Microsoft.Maui.Controls.Xaml.Internals.XmlLineInfoProvider(new Microsoft.Maui.Controls.Xaml.XmlLineInfo(386, 52)));
      object /* StaticResourceExtension */ _bp3 = title2.ProvideValue(xamlServiceProvider_4);
      label_1.Style = _bp3 as Microsoft.Maui.Controls.Style;
      label_1.SetValue(Microsoft.Maui.Controls.Label.FontSizeProperty, 13.0);
      label_1.SetValue(Microsoft.Maui.Controls.Label.FontAttributesProperty, Microsoft.Maui.Controls.FontAttributes.Bold);
      label_1.SetValue(Microsoft.Maui.Controls.View.VerticalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Fill);
      label_1.SetValue(Microsoft.Maui.Controls.View.HorizontalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Start);
      label_1.SetValue(Microsoft.Maui.Controls.Label.VerticalTextAlignmentProperty, Microsoft.Maui.TextAlignment.Center);
      label_1.SetValue(Microsoft.Maui.Controls.View.MarginProperty, new Microsoft.Maui.Thickness(10.0, 0.0, 0.0, 0.0));
      grid_2.Children.Add(label_1);
      label_2.SetValue(Microsoft.Maui.Controls.Grid.ColumnProperty, 1);
      label_2.SetValue(Microsoft.Maui.Controls.View.MarginProperty, new Microsoft.Maui.Thickness(0.0, 0.0, 10.0, 10.0));
      label_2.SetValue(Microsoft.Maui.Controls.Label.FontFamilyProperty, "CustomIcon");
      bindingExtension_3.Path = "TextoFavorito";
      Microsoft.Maui.Controls.BindingBase /* Binding */ textoFavoritoBinding = ((Microsoft.Maui.Controls.Xaml.IMarkupExtension<Microsoft.Maui.Controls.BindingBase>)bindingExtension_3).ProvideValue(null);
      label_2.SetBinding(Microsoft.Maui.Controls.Label.TextProperty, textoFavoritoBinding);
      staticResourceExtension_2.Key = "Error500";
      Microsoft.Maui.Controls.Xaml.StaticResourceExtension /* StaticResource */ error500 = staticResourceExtension_2;
      Microsoft.Maui.Controls.Xaml.Internals.XamlServiceProvider /* XamlServiceProvider */ xamlServiceProvider_7 = new Microsoft.Maui.Controls.Xaml.Internals.XamlServiceProvider();
      Microsoft.Maui.Controls.Xaml.Internals.XamlServiceProvider /* XamlServiceProvider */ xamlServiceProvider_8 = xamlServiceProvider_7;
      System.Type /* IProvideValueTarget */ iProvideValueTarget_3 = typeof(Microsoft.Maui.Controls.Xaml.IProvideValueTarget);
      int length_3;
      object[] objects_3 = new object[(length_3 = this.parentValues.Length) + 4];
      System.Array.Copy(this.parentValues, 0, objects_3, 4, length_3);
      objects_3[0] = label_2;
      objects_3[1] = grid_2;
      objects_3[2] = grid_1;
      objects_3[3] = border_1;
      Microsoft.Maui.Controls.Xaml.Internals.SimpleValueTargetProvider /* SimpleValueTargetProvider */ simpleValueTargetProvider_3 = new Microsoft.Maui.Controls.Xaml.Internals.SimpleValueTargetProvider(objects_3, Microsoft.Maui.Controls.Label.TextColorProperty, nameScope);
      object /* SimpleValueTargetProvider */ _svtp3 = simpleValueTargetProvider_3;
      xamlServiceProvider_8.Add(iProvideValueTarget_3, simpleValueTargetProvider_3);
      xamlServiceProvider_7.Add(typeof(Microsoft.Maui.Controls.Xaml.IReferenceProvider), _svtp3);
      Microsoft.Maui.Controls.Xaml.Internals.XamlServiceProvider /* XamlServiceProvider */ xamlServiceProvider_9 = xamlServiceProvider_7;
      System.Type /* IXamlTypeResolver */ iXamlTypeResolver_3 = typeof(Microsoft.Maui.Controls.Xaml.IXamlTypeResolver);
      Microsoft.Maui.Controls.Xaml.Internals.XmlNamespaceResolver /* XmlNamespaceResolver */ xmlNamespaceResolver_3 = new Microsoft.Maui.Controls.Xaml.Internals.XmlNamespaceResolver();
      xmlNamespaceResolver_3.Add("", "http://schemas.microsoft.com/dotnet/2021/maui");
      xmlNamespaceResolver_3.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
      xmlNamespaceResolver_3.Add("helpers", "clr-namespace:Obverio.App.Banca.Helpers");
      xmlNamespaceResolver_3.Add("controls", "clr-namespace:Obverio.App.Banca.Views.Controls");
      xmlNamespaceResolver_3.Add("views", "clr-namespace:Obverio.App.Banca.Views");
      xmlNamespaceResolver_3.Add("controls1", "clr-namespace:Obverio.App.Banca.Views.Views.Controls");
      xmlNamespaceResolver_3.Add("controls2", "clr-namespace:SkiaSharp.Extended.UI.Controls;assembly=SkiaSharp.Extended.UI");
      xmlNamespaceResolver_3.Add("converters", "clr-namespace:Obverio.App.Banca.Converters");
      xamlServiceProvider_9.Add(iXamlTypeResolver_3, new Microsoft.Maui.Controls.Xaml.Internals.XamlTypeResolver(xmlNamespaceResolver_3, typeof(InicioPage.cp).Assembly));
      xamlServiceProvider_7.Add(typeof(Microsoft.Maui.Controls.Xaml.IXmlLineInfoProvider), new Microsoft.Maui.Controls.Xaml.Internals.XmlLineInfoProvider(new Microsoft.Maui.Controls.Xaml.XmlLineInfo(397, 52)));
      object /* StaticResourceExtension */ _bp4 = error500.ProvideValue(xamlServiceProvider_7);
      label_2.TextColor = _bp4 as Microsoft.Maui.Graphics.Color;
      label_2.SetValue(Microsoft.Maui.Controls.Label.FontSizeProperty, 22.0);
      label_2.SetValue(Microsoft.Maui.Controls.View.HorizontalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.End);
      label_2.SetValue(Microsoft.Maui.Controls.View.VerticalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Fill);
      label_2.SetValue(Microsoft.Maui.Controls.Label.VerticalTextAlignmentProperty, Microsoft.Maui.TextAlignment.Center);
      grid_2.Children.Add(label_2);
      grid_1.Children.Add(grid_2);
      border_1.SetValue(Microsoft.Maui.Controls.Border.ContentProperty, grid_1);
      return border_1;
    }

  }

  private sealed partial class cq {
    internal object[] parentValues;

    internal InicioPage root;

    public cq() {
    }
  }
}
