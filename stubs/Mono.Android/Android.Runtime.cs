// Stands in for Mono.Android's Android.Runtime: JniHandleOwnership (MauiApplication's constructor)
// and ResourceIdManager (called by the Resource designer pieces).
namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
    }

    public static class ResourceIdManager
    {
        // On a device this refreshes the designer's ids from the packaged resources; here the ids are
        // the compiled constants, so there is nothing to refresh.
        public static void UpdateIdValues()
        {
        }
    }
}
