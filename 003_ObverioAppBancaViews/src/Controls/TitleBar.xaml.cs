/*
 * A reusable title bar control whose bindable properties hold the title text, visibility flags,
 * icon appearance and two commands, so pages can set them from XAML or through bindings. Back
 * navigation picks a single route in a fixed order: a bound BackCommand comes first, then a modal
 * pop, then a Shell relative back, and finally a plain navigation stack pop. The tap handler adds
 * a route to the main page before that last fallback. An icon tap only runs its bound command.
 * Exceptions from navigation or commands are caught and written to debug output, so they never
 * escape the control.
 */
using System.Windows.Input;

namespace Obverio.App.Banca.Views.Controls;


public partial class TitleBar : ContentView
{
    public TitleBar()
    {
        // InitializeComponent builds the children defined in the XAML, so it must run before any
        // named element or bound value is used.
        InitializeComponent();
    }

    /// <summary>
    /// Title defaults to null and uses TwoWay binding by default, so a value set on the control
    /// flows back to a bound source. The setter raises PropertyChanged for Title a second time
    /// after SetValue.
    /// </summary>
    public static BindableProperty TitleProperty = BindableProperty.Create("Title", typeof(string), typeof(TitleBar), null,
                                                                                                   BindingMode.TwoWay);

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set
        {
            SetValue(TitleProperty, value);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// IsVisibleSettings is a TwoWay flag that defaults to false, and its setter raises a change
    /// notification in the same way as Title.
    /// </summary>
    public static BindableProperty IsVisibleSettingsProperty = BindableProperty.Create("IsVisibleSettings", typeof(bool), typeof(TitleBar), false,
                                                                                                                            BindingMode.TwoWay);

    public bool IsVisibleSettings
    {
        get => (bool)GetValue(IsVisibleSettingsProperty);
        set
        {
            SetValue(IsVisibleSettingsProperty, value);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// IsShell selects Shell relative navigation, but only when BackCommand is null and IsModal is
    /// false.
    /// </summary>
    public static BindableProperty IsShellProperty = BindableProperty.Create("IsShell", typeof(bool), typeof(TitleBar), false,
                                                                                                             BindingMode.OneWay);

    public bool IsShell
    {
        get => (bool)GetValue(IsShellProperty);
        set => SetValue(IsShellProperty, value);
    }

    /// <summary>
    /// Only the back tap handler reads IsBackToMainPage; ReturnPage ignores it.
    /// </summary>
    public static BindableProperty IsBackToMainPageProperty = BindableProperty.Create("IsBackToMainPage", typeof(bool), typeof(TitleBar), false,
                                                                                                                          BindingMode.OneWay);

    public bool IsBackToMainPage
    {
        get => (bool)GetValue(IsBackToMainPageProperty);
        set => SetValue(IsBackToMainPageProperty, value);
    }

    public static BindableProperty HasIconProperty = BindableProperty.Create("HasIcon", typeof(bool), typeof(TitleBar), false,
                                                                                                        BindingMode.OneWay);

    public bool HasIcon
    {
        get => (bool)GetValue(HasIconProperty);
        set => SetValue(HasIconProperty, value);
    }

    public static BindableProperty IconFontFamilyProperty = BindableProperty.Create("IconFontFamily", typeof(string), typeof(TitleBar), "",
                                                                                                                         BindingMode.OneWay);

    public string IconFontFamily
    {
        get => (string)GetValue(IconFontFamilyProperty);
        set => SetValue(IconFontFamilyProperty, value);
    }

    public static BindableProperty IconProperty = BindableProperty.Create("Icon", typeof(string), typeof(TitleBar), "",
                                                                                                       BindingMode.OneWay);

    public string Icon
    {
        get => (string)GetValue(IconProperty);
        set => SetValue(IconProperty, value);
    }

    /// <summary>
    /// The default is the double literal 14.0 because BindableProperty.Create rejects a default
    /// value whose type differs from the return type, and an int 14 would throw when the type
    /// initializes.
    /// </summary>
    public static BindableProperty IconSizeProperty = BindableProperty.Create("IconSize", typeof(double), typeof(TitleBar), 14.0,
                                                                                                           BindingMode.OneWay);

    public double IconSize
    {
        get => (double)GetValue(IconSizeProperty);
        set => SetValue(IconSizeProperty, value);
    }

    /// <summary>
    /// The default icon color is opaque black, given as 0–255 RGB components.
    /// </summary>
    public static BindableProperty IconColorProperty = BindableProperty.Create("IconColor", typeof(Color), typeof(TitleBar), Color.FromRgb(0, 0, 0),
                                                                                                            BindingMode.OneWay);

    public Color IconColor
    {
        get => (Color)GetValue(IconColorProperty);
        set => SetValue(IconColorProperty, value);
    }


    /// <summary>
    /// IsModal outranks IsShell: when both are true, the back action pops a modal page instead of
    /// navigating in Shell.
    /// </summary>
    public static BindableProperty IsModalProperty = BindableProperty.Create("IsModal", typeof(bool), typeof(TitleBar), false,
                                                                                                       BindingMode.OneWay);

    public bool IsModal
    {
        get => (bool)GetValue(IsModalProperty);
        set => SetValue(IsModalProperty, value);
    }

    public static BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(TitleBar), Color.FromRgb(31, 42, 75),
                                                                                                          BindingMode.OneWay);

    public Color TextColor
    {
        get => (Color)GetValue(TextColorProperty);
        set => SetValue(TextColorProperty, value);
    }

    #region Back Configuration

    /// <summary>
    /// A non-null BackCommand replaces all built-in navigation. Execute is called directly without
    /// consulting CanExecute, so the command must handle being run in any state.
    /// </summary>
    public static readonly BindableProperty BackCommandProperty = BindableProperty.Create("BackCommand", typeof(ICommand), typeof(TitleBar), null,
                                                                                                                      BindingMode.OneWay);

    public ICommand BackCommand
    {
        get => (ICommand)GetValue(BackCommandProperty);
        set => SetValue(BackCommandProperty, value);
    }

    /// <summary>
    /// This object is passed as-is to BackCommand.Execute and is null unless bound.
    /// </summary>
    public static readonly BindableProperty BackCommandParameterProperty = BindableProperty.Create("BackCommandParameter", typeof(object), typeof(TitleBar), null,
                                                                                                                               BindingMode.OneWay);

    public object BackCommandParameter
    {
        get => GetValue(BackCommandParameterProperty);
        set => SetValue(BackCommandParameterProperty, value);
    }

    #endregion

    #region Icon Configuration

    /// <summary>
    /// While this command is null, tapping the icon does nothing.
    /// </summary>
    public static readonly BindableProperty IconTappedCommandProperty = BindableProperty.Create("IconTappedCommand", typeof(ICommand), typeof(TitleBar), null,
                                                                                                                              BindingMode.OneWay);

    public ICommand IconTappedCommand
    {
        get => (ICommand)GetValue(IconTappedCommandProperty);
        set => SetValue(IconTappedCommandProperty, value);
    }

    public static readonly BindableProperty IconTappedCommandParameterProperty = BindableProperty.Create("IconTappedCommandParameter", typeof(object), typeof(TitleBar), null,
                                                                                                                                    BindingMode.OneWay);

    public object IconTappedCommandParameter
    {
        get => GetValue(IconTappedCommandParameterProperty);
        set => SetValue(IconTappedCommandParameterProperty, value);
    }

    #endregion


    /// <summary>
    /// ReturnPage lets code trigger the same back action as a tap, with the same priority order but
    /// without the IsBackToMainPage branch. Exceptions are swallowed, so the returned task always
    /// completes normally. A BackCommand runs synchronously before the task finishes.
    /// </summary>
    public async Task ReturnPage()
    {
        try
        {
            if (BackCommand != null)
            {
                BackCommand.Execute(BackCommandParameter);
            }
            else if (IsModal)
            {
                await Application.Current.MainPage.Navigation.PopModalAsync();
            }
            else if (IsShell)
            {
                // The ".." route goes back one level in the Shell navigation stack, and the second
                // argument animates the transition.
                await Shell.Current.GoToAsync("..", true);
            }
            else
            {
                await Application.Current.MainPage.Navigation.PopAsync();
            }
        }
        catch (Exception ex)
        {
            // Only the message is logged. Debug.WriteLine runs only in builds where DEBUG is
            // defined, so in other builds a failed navigation leaves no trace.
            System.Diagnostics.Debug.WriteLine("Excepción Controlada TitleBar.xaml.cs: " + ex.Message);
        }
    }


    /// <summary>
    /// The handler must be async void to match the event signature. Without the try/catch, an
    /// exception thrown after an await would not reach any caller.
    /// </summary>
    private async void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        try
        {
            if (BackCommand != null)
            {
                BackCommand.Execute(BackCommandParameter);
            }
            else if (IsModal)
            {
                await Application.Current.MainPage.Navigation.PopModalAsync();
            }
            else if (IsShell)
            {
                await Shell.Current.GoToAsync("..", true);
            }
            else if (IsBackToMainPage)
            {
                // This absolute route jumps to Main/Inicio and passes newLogin=false as a query
                // parameter. It is reached only when BackCommand is null and IsModal and IsShell
                // are both false.
                await Shell.Current.GoToAsync("//Main/Inicio?newLogin=false");
            }
            else
            {
                // When no flag and no command is set, the control pops the top page of the main
                // page's navigation stack.
                await Application.Current.MainPage.Navigation.PopAsync();
            }
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine("Excepción Controlada TitleBar.xaml.cs: " + ex.Message);
        }
    }


    /// <summary>
    /// An icon tap never navigates; its only effect is running IconTappedCommand with its
    /// parameter, and any exception from it is logged and swallowed.
    /// </summary>
    async void IconGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        try
        {
            if (IconTappedCommand != null)
            {
                IconTappedCommand.Execute(IconTappedCommandParameter);
            }
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine("Excepción Controlada TitleBar.xaml.cs: " + ex.Message);
        }
    }
}
