/*
 * A bottom sheet that opens and closes by drag or tap. When the binding context changes, the pan
 * container's content is moved up by an initial height chosen per platform. While a pan runs, its
 * vertical distance is stored in currentPosition. When the pan completes, that distance is
 * compared with 55% of SheetHeight to pick OpenSheet or CloseSheet. These two methods animate the
 * backdrop and the sheet together, and only then switch whether the sheet and backdrop receive
 * touches. Each handler swallows every exception.
 */
using Microsoft.Maui.Layouts;

namespace Obverio.App.Banca.Views.Controls;

public partial class BottomSheetControl : ContentView
{
    #region Var Declaration
    /// <summary>
    /// Milliseconds for both the fade and the slide, so the two animations finish together.
    /// </summary>
    uint duration = 250;
    /// <summary>
    /// Y offset of the open sheet: 20 on Android, 60 on other platforms.
    /// </summary>
    double openPosition => DeviceInfo.Platform == DevicePlatform.Android ? 20 : 60;
    /// <summary>
    /// The last TotalY from a running pan, kept because the open or close decision is made later in
    /// the Completed branch.
    /// </summary>
    private double currentPosition;
    #endregion

    #region Init
    public BottomSheetControl()
	{
		InitializeComponent();
    }

    protected override void OnBindingContextChanged()
    {
        try
        {
            base.OnBindingContextChanged();
            // A negative translation lifts the content by the platform's initial height. An
            // exception, such as Content still being null, is swallowed.
            PanContainerRef.Content.TranslationY = -(DeviceInfo.Platform == DevicePlatform.Android ? SheetInitialHeightAndroid : SheetInitialHeightIOS);
        }
        catch (Exception)
        {
        }
    }
    #endregion

    #region Bindable Properties
    public static BindableProperty SheetHeightProperty = BindableProperty.Create("SheetHeight", typeof(double), typeof(BottomSheetControl), 0.0, BindingMode.OneWay);
    public double SheetHeight
    {
        get { return (double)GetValue(SheetHeightProperty); }
        set
        {
            SetValue(SheetHeightProperty, value);
            OnPropertyChanged(nameof(SheetHeight));
        }
    }

    public static BindableProperty SheetContentProperty = BindableProperty.Create("SheetContent", typeof(View), typeof(BottomSheetControl), null, BindingMode.OneWay);
    public View SheetContent
    {
        get { return (View)GetValue(SheetContentProperty); }
        set
        {
            SetValue(SheetContentProperty, value);
            OnPropertyChanged(nameof(SheetContent));
        }
    }

    public static BindableProperty SheetInitialHeightIOSProperty = BindableProperty.Create("SheetInitialHeightIOS", typeof(double), typeof(BottomSheetControl), 0.0, BindingMode.OneWay);
    public double SheetInitialHeightIOS
    {
        get { return (double)GetValue(SheetInitialHeightIOSProperty); }
        set
        {
            SetValue(SheetInitialHeightIOSProperty, value);
            OnPropertyChanged(nameof(SheetInitialHeightIOS));
        }
    }

    public static BindableProperty SheetInitialHeightAndroidProperty = BindableProperty.Create("SheetInitialHeightAndroid", typeof(double), typeof(BottomSheetControl), 0.0, BindingMode.OneWay);
    public double SheetInitialHeightAndroid
    {
        get { return (double)GetValue(SheetInitialHeightAndroidProperty); }
        set
        {
            SetValue(SheetInitialHeightAndroidProperty, value);
            OnPropertyChanged(nameof(SheetInitialHeightAndroid));
        }
    }
    #endregion

    #region Gestures

    /// <summary>
    /// An async void event handler, so its exceptions are caught here and never reach the caller.
    /// </summary>
    public async void PanGestureRecognizer_PanUpdated(object sender, PanUpdatedEventArgs e)
    {
        try
        {
            if (e.StatusType == GestureStatus.Running)
            {
                currentPosition = e.TotalY;
                // A downward drag pins the content at Y 60 and does not follow the finger. An
                // upward drag leaves the content where it is.
                if (e.TotalY > 0)
                {
                    PanContainerRef.Content.TranslationY = 60;
                    return;
                }
            }
            else if (e.StatusType == GestureStatus.Completed)
            {
                // With SheetHeight 600 the threshold is 330. A last TotalY of -80 or 200 opens the
                // sheet, and 400 closes it. An upward drag is negative, so it always opens.
                double desiredPosition = SheetHeight * 0.55;
                if (currentPosition < desiredPosition) await OpenSheet();
                else await CloseSheet();
            }
        }
        catch (Exception)
        {
        }
    }

    public async Task OpenSheet()
    {
        try
        {
            // The input flags below change only after both animations finish.
            await Task.WhenAll(Backdrop.FadeTo(0.4, duration),
            Sheet.TranslateTo(0, openPosition, duration, Easing.SinIn));
            // Once open, the control and the backdrop take touches.
            BottomSheetRef.CascadeInputTransparent = false;
            BottomSheetRef.InputTransparent = false;
            Backdrop.InputTransparent = false;
        }
        catch (Exception)
        {
        }
    }

    public async Task CloseSheet()
    {
        try
        {
            // This moves PanContainerRef.Content, while OpenSheet moves Sheet. With SheetHeight
            // 600 and an Android initial height of 150, the content ends at Y 450.
            await Task.WhenAll(Backdrop.FadeTo(0, duration), PanContainerRef.Content.TranslateTo(0, SheetHeight - (DeviceInfo.Platform == DevicePlatform.Android ? SheetInitialHeightAndroid : SheetInitialHeightIOS),
            duration, Easing.SinIn));
            // The control passes touches through. Because CascadeInputTransparent is false, its
            // children still receive input.
            BottomSheetRef.InputTransparent = true;
            BottomSheetRef.CascadeInputTransparent = false;
            Backdrop.InputTransparent = true;
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// A tap closes the sheet through the same animation as a drag.
    /// </summary>
    private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
    {
        try
        {
            await CloseSheet();
        }
        catch (Exception)
        {
        }
    }
    #endregion
}
