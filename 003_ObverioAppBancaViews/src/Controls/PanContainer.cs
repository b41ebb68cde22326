/*
 * Defines a ContentView subclass whose constructor adds nothing beyond the base view's setup.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;

namespace Obverio.App.Banca.Views.Controls
{
    public class PanContainer : ContentView
    {
        public PanContainer()
        {
            
        }
    }
}
