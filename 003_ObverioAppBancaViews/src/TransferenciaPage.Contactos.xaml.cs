/*
 * Supplies contact items and a template that renders each one as a fixed-width ContactView whose
 * color, name, initial and new-entry flag are bound by property name to the item.
 */
using Obverio.App.Banca.Models;
using Obverio.App.Banca.Views.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Graphics.Platform;
using Microsoft.Extensions.DependencyInjection;

namespace Obverio.App.Banca.Views;

public partial class TransferenciaPage : ContentPage
{
    class Contacto
    {
        public string? Nombre { get; set; }
        public string? Letra
        {
            get
            {
                if (!string.IsNullOrEmpty(Nombre))
                {
                    // Takes the first character as the initial, e.g. "Ana" gives "A".
                    return Nombre[..1];
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// A contact without a name has no initial, so it is treated as the new-contact entry.
        /// </summary>
        public bool IsNueva => string.IsNullOrEmpty(Letra);

        public Color? BgColor { get; set; }
    }

    DataTemplate CrearContactoTemplate()
    {
        // The factory runs for each rendered item, giving every contact its own view.
        return new DataTemplate(() =>
        {
            var contactView = new ContactView();
            contactView.SetBinding(ContactView.BgColorProperty, "BgColor");
            contactView.SetBinding(ContactView.NombreProperty, "Nombre");
            contactView.SetBinding(ContactView.IsNuevaProperty, "IsNueva");
            contactView.SetBinding(ContactView.LetraProperty, "Letra");
            contactView.SetBinding(ContactView.Border3Property, "StrokeThickness");
            contactView.WidthRequest = 60;
            return contactView;
        });
    }
}
