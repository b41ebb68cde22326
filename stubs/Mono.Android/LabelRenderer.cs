// Stands in for Microsoft.Maui.Controls.Compatibility's Android LabelRenderer (base of JustifyLabelRenderer):
// OnElementChanged creates the native TextView as Control.
using Android.Content;
using Android.Widget;
using Microsoft.Maui.Controls.Platform;
using Label = Microsoft.Maui.Controls.Label;

namespace Microsoft.Maui.Controls.Compatibility.Platform.Android
{
    public class LabelRenderer
    {
        private readonly Context context;

        public LabelRenderer(Context context)
        {
            this.context = context;
        }

        public TextView Control { get; private set; }

        protected virtual void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            if (Control == null && e.NewElement != null)
            {
                Control = new TextView(context);
            }
        }
    }
}
