/*
 * Gives Android labels handled by this renderer inter-word justification, setting it on the native
 * text view after the base renderer has done its own element setup.
 */
using Android.Content;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Controls.Platform;
using Label = Microsoft.Maui.Controls.Label;

namespace Obverio.App.Banca.Platforms.Android.Renderers
{
    public class JustifyLabelRenderer : LabelRenderer
    {
        public JustifyLabelRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            // Control is null when no native view exists, so justification is applied only once
            // one does.
            if (Control != null)
            {
                Control.JustificationMode = global::Android.Text.JustificationMode.InterWord;
            }
        }
    }
}
