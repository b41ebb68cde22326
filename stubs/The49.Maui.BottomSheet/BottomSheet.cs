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

    public bool HasBackdrop { get; set; }

    public bool IsCancelable { get; set; } = true;

    public IList<Detent> Detents { get; set; } = new List<Detent>();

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

public abstract class Detent
{
}

public class ContentDetent : Detent
{
}

public class HeightDetent : Detent
{
    public double Height { get; set; }
}

public static class MauiProgramExtensions
{
    public static MauiAppBuilder UseBottomSheet(this MauiAppBuilder builder) => builder;
}
