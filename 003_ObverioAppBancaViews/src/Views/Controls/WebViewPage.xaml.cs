/*
 * Shows a web page on a page reached through Shell navigation with a "url" query value, and shows
 * a loading indicator during each navigation.
 */
using System.Runtime.CompilerServices;

namespace Obverio.App.Banca.Views.Views.Controls;

[QueryProperty(nameof(Url), "url")]
public partial class WebViewPage : ContentPage
{
    private string url;

    public string Url
    {
        get => url;
        set
        {
            url = value;
            // The string converts implicitly to a URL web view source, so assigning it starts
            // loading.
            WebView.Source = value;
            OnPropertyChanged(nameof(Url));
        }
    }

    public WebViewPage()
    {
        InitializeComponent();
        WebView.Navigating += WebViewOnNavigating;
        WebView.Navigated += WebViewOnNavigated;
    }


    private void WebViewOnNavigated(object? sender, WebNavigatedEventArgs e)
    {
        IsBusy.IsVisible =  false;
    }

    private void WebViewOnNavigating(object? sender, WebNavigatingEventArgs e)
    {
        IsBusy.IsVisible = true;
    }
}
