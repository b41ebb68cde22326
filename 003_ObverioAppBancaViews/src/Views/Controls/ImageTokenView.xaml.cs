/*
 * Grid control that shows an image downloaded through the request provider with the stored token,
 * reloading it whenever Source changes. The constructor resolves both services before
 * InitializeComponent, then subscribes to PropertyChanged so later Source and
 * CustomBackgroundColor values reach MainImage. IsBusy is hidden after loading starts, when Source
 * is empty, or on failure.
 */
using Obverio.App.Banca.Models.Services.RequestProvider;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Views.Helpers;
using static Microsoft.Maui.ApplicationModel.Permissions;

namespace Obverio.App.Banca.Views.Views.Controls;


public partial class ImageTokenView : Grid
{
    public static BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(string), typeof(ImageTokenView), null);
    public static BindableProperty AspectProperty = BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(ImageTokenView), Aspect.Center);
    public static BindableProperty CustomBackgroundColorProperty = BindableProperty.Create(nameof(CustomBackgroundColor), typeof(Color), typeof(ImageTokenView), null);
    public static BindableProperty DefaultImageProperty = BindableProperty.Create(nameof(DefaultImage), typeof(string), typeof(ImageTokenView), "");

    private readonly ISettingsService _settingsService;
    private readonly IRequestProvider _requestProvider;
    public ImageTokenView()
    {
        _settingsService = ServiceProvider.GetService<ISettingsService>();
        _requestProvider = ServiceProvider.GetService<IRequestProvider>();
        InitializeComponent();
        PropertyChanged += OnPropertyChanged;
        // Source is normally still at its null default here, so the indicator usually starts
        // hidden.
        IsBusy.IsVisible = !string.IsNullOrEmpty(Source);
    }

    private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(Source))
            SetImageSource();

        // A null color is skipped, so clearing the property leaves the last color on MainImage.
        if (e.PropertyName == nameof(CustomBackgroundColor) && CustomBackgroundColor != null)
        {
            MainImage.BackgroundColor = CustomBackgroundColor;
        }
    }

    void SetImageSource()
    {
        try
        {
            if (!string.IsNullOrEmpty(Source))
            {
                // The factory blocks on the async download and reads the token when it runs, not
                // when Source was set; the indicator is hidden immediately, before the image has
                // loaded.
                MainImage.Source = ImageSource.FromStream(() => _requestProvider.GetImageAsStreamAsync(Source, _settingsService.Token).ConfigureAwait(true).GetAwaiter().GetResult());
                IsBusy.IsVisible = false;
            }
            else
            {
                IsBusy.IsVisible = false;
            }

        }
        catch (Exception)
        {
            // An exception here only hides the indicator; MainImage keeps its previous source.
            IsBusy.IsVisible = false;
        }

    }




    #region Properties

    public string Source
    {
        get => (string)GetValue(SourceProperty);
        set => SetValue(SourceProperty, value);
    }

    public Aspect Aspect
    {
        get => (Aspect)GetValue(AspectProperty);
        set => SetValue(AspectProperty, value);
    }

    public Color CustomBackgroundColor
    {
        get => (Color)GetValue(CustomBackgroundColorProperty);
        set => SetValue(CustomBackgroundColorProperty, value);
    }

    public string DefaultImage
    {
        get => (string)GetValue(DefaultImageProperty); 
        set => SetValue(DefaultImageProperty, value);
    }


    #endregion

}
