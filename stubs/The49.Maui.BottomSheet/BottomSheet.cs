// Stand-in for The49.Maui.BottomSheet (BottomSheet, Detent, ContentDetent, HeightDetent, UseBottomSheet
// and its XAML namespace). A sheet is shown like a popup: ShowAsync puts it over the current page of
// the window (as its parent) and into BottomSheet.OpenSheets, which the host reads (last = top);
// DismissAsync takes it out.
[assembly: XmlnsDefinition("https://schemas.the49.com/dotnet/2023/maui", "The49.Maui.BottomSheet")]

namespace The49.Maui.BottomSheet;

public class BottomSheet : ContentView
{
    static readonly List<BottomSheet> _openSheets = new();

    public static IReadOnlyList<BottomSheet> OpenSheets => _openSheets;

    public static readonly BindableProperty HasBackdropProperty =
        BindableProperty.Create(nameof(HasBackdrop), typeof(bool), typeof(BottomSheet), false);

    public static readonly BindableProperty IsCancelableProperty =
        BindableProperty.Create(nameof(IsCancelable), typeof(bool), typeof(BottomSheet), true);

    public static readonly BindableProperty DetentsProperty = BindableProperty.Create(nameof(Detents),
        typeof(IList<Detent>), typeof(BottomSheet), defaultValueCreator: _ => new List<Detent>());

    public bool HasBackdrop
    {
        get => (bool)GetValue(HasBackdropProperty);
        set => SetValue(HasBackdropProperty, value);
    }

    public bool IsCancelable
    {
        get => (bool)GetValue(IsCancelableProperty);
        set => SetValue(IsCancelableProperty, value);
    }

    public IList<Detent> Detents
    {
        get => (IList<Detent>)GetValue(DetentsProperty);
        set => SetValue(DetentsProperty, value);
    }

    public Task ShowAsync(bool animated = true)
    {
        Parent ??= Application.Current?.Windows.FirstOrDefault()?.Page;
        if (!_openSheets.Contains(this))
            _openSheets.Add(this);
        return Task.CompletedTask;
    }

    public Task DismissAsync(bool animated = true)
    {
        if (_openSheets.Remove(this))
            Parent = null;
        return Task.CompletedTask;
    }
}

public abstract class Detent : BindableObject
{
}

public class ContentDetent : Detent
{
}

public class HeightDetent : Detent
{
    public static readonly BindableProperty HeightProperty =
        BindableProperty.Create(nameof(Height), typeof(double), typeof(HeightDetent), 0d);

    public double Height
    {
        get => (double)GetValue(HeightProperty);
        set => SetValue(HeightProperty, value);
    }
}

public static class MauiProgramExtensions
{
    public static MauiAppBuilder UseBottomSheet(this MauiAppBuilder builder) => builder;
}
