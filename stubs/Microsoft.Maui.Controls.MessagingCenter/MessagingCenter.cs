// Stand-in for MAUI's MessagingCenter (Microsoft.Maui.Controls.MessagingCenter), which MAUI 10 no longer
// makes public: the Subscribe/Send overloads the app calls. A message goes to every subscription made
// with the same message name and the same sender and argument types.
namespace Microsoft.Maui.Controls;

public static class MessagingCenter
{
    static readonly List<(string Message, Type Sender, Type Args, Delegate Callback)> _subscriptions = new();

    public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback) where TSender : class =>
        _subscriptions.Add((message, typeof(TSender), null, callback));

    public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback) where TSender : class =>
        _subscriptions.Add((message, typeof(TSender), typeof(TArgs), callback));

    public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class
    {
        foreach (var s in _subscriptions.Where(s => s.Message == message && s.Sender == typeof(TSender) && s.Args == typeof(TArgs)).ToList())
            ((Action<TSender, TArgs>)s.Callback)(sender, args);
    }
}
