/*
 * Holds three image-related strings together, with no logic or checks on their values.
 */
namespace Obverio.App.Banca.Models.Entities.Membresias
{
    public class Image
    { 
        public string Imagen { get; set; }
        public string Icono { get; set; }
        public string Imagen_fondo { get; set; }
    }
}
