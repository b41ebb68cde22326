using System.Collections.Generic;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Handlers;

namespace Obverio.App.Banca.Views.Views.Controls
{
    public class AuthenticatedWebView : WebView
    {

        public static readonly BindableProperty TokenProperty;

        static AuthenticatedWebView()
        {
            TokenProperty =
            BindableProperty.Create(
                propertyName: $"{nameof(AuthenticatedWebView.Token)}",
                returnType: typeof(string),
                declaringType: typeof(AuthenticatedWebView),
                defaultValue: string.Empty
            );

#if ANDROID
            // The factory is static and global, so every WebView handler created after this type
            // initializes gets this Android view, not only AuthenticatedWebView.
            WebViewHandler.PlatformViewFactory = handler =>
            {
                var webView = new Android.Webkit.WebView(handler.Context);
                webView.Settings.JavaScriptEnabled = true;

                return webView;
            };

            // The appended mapping runs after the default Source mapping for every WebView.
            // Changing Token alone does not reload the page; only a Source change sends the header
            // again.
            WebViewHandler.Mapper.AppendToMapping(nameof(WebView.Source), (handler, view) =>
            {
                if (view is AuthenticatedWebView authWebView)
                {
                    // Non-URL sources keep the default load, without the header.
                    if (!(handler.VirtualView.Source is UrlWebViewSource urlSource))
                    {
                        return;
                    }

                    var targetUrl = urlSource.Url;
                    // With the default empty Token the header reads "Bearer ".
                    var headers = new Dictionary<string, string> { { $"Authorization", $"Bearer {authWebView.Token}" }, };

                    handler.PlatformView.LoadUrl(targetUrl, headers);
                }
            });
#endif
        }

        public string? Token { get => GetValue(TokenProperty) as string; set => SetValue(TokenProperty, value); }

    }
}
