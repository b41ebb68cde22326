// Stands in for Mono.Android's Android.Widget.TextView and Android.Text.JustificationMode (the native
// label JustifyLabelRenderer justifies).
using Android.Content;

namespace Android.Text
{
    public enum JustificationMode
    {
        InterWord = 1,
    }
}

namespace Android.Widget
{
    public class TextView
    {
        public TextView(Context context)
        {
        }

        public Android.Text.JustificationMode JustificationMode { get; set; }
    }
}
