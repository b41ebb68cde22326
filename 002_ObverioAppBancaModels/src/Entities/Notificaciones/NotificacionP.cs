/*
 * Holds display data for a notification plus the page to open and its parameters, both kept as
 * unparsed strings.
 */
namespace Obverio.App.Banca.Models.Entities.Notificaciones;

public class NotificacionP
{
    public string Titulo { get; set; }
    public string Descripcion { get; set; }
    public DateTime Fecha { get; set; }
    public string PageToOpen { get; set; }
    public string Parameters { get; set; }
}
