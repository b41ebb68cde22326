// Stand-in for the Mopups package (Mopups.Interfaces.IPopupNavigation, Mopups.Services.MopupService):
// a real popup stack. A pushed popup is shown over the current page of the window (it takes that page
// as parent, as Mopups does on Android) and gets OnAppearing before PushAsync returns; a removed one
// gets OnDisappearing. The host reads PopupStack (last = top) to show the popup over the page.
using Mopups.Pages;

namespace Mopups.Interfaces
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }
        Task PushAsync(PopupPage page, bool? animate = null);
        Task PopAsync(bool? animate = null);
        Task RemovePageAsync(PopupPage page, bool? animate = null);
    }
}

namespace Mopups.Services
{
    using Mopups.Interfaces;

    public static class MopupService
    {
        public static IPopupNavigation Instance { get; } = new PopupNavigation();
    }

    internal sealed class PopupNavigation : IPopupNavigation
    {
        readonly List<PopupPage> _stack = new();

        public IReadOnlyList<PopupPage> PopupStack => _stack;

        public async Task PushAsync(PopupPage page, bool? animate = null)
        {
            page.Parent ??= Application.Current?.Windows.FirstOrDefault()?.Page;
            _stack.Add(page);
            page.SendAppearing();
        }

        public async Task PopAsync(bool? animate = null)
        {
            if (_stack.Count == 0)
                throw new InvalidOperationException("PopupStack is empty");
            await RemovePageAsync(_stack[^1], animate);
        }

        public async Task RemovePageAsync(PopupPage page, bool? animate = null)
        {
            if (!_stack.Remove(page))
                throw new InvalidOperationException("The page has not been pushed yet or has been removed already");
            page.SendDisappearing();
            page.Parent = null;
        }
    }
}
