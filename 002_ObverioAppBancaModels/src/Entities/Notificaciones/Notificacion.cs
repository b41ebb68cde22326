/*
 * Holds a notification record with client, template and audit ids and dates, as plain data with no
 * logic.
 */
namespace Obverio.App.Banca.Models.Entities.Notificaciones;

public class Notificacion
{
    public int Id { get; set; }
    public int ClienteId { get; set; }
    public int NotificacionId { get; set; }
    public int Estatus { get; set; }
    public int UsuarioAlta { get; set; }
    public DateTime FechaAlta { get; set; }
    public int UsuarioActualizacion { get; set; }
    public DateTime FechaActualizacion { get; set; }
    public string Titulo { get; set; }
    /// <summary>
    /// Subtitulo is typed object, so its runtime type depends on the deserializer; check it before
    /// treating it as text.
    /// </summary>
    public object Subtitulo { get; set; }
    public string Mensaje { get; set; }
    public int PlantillaId { get; set; }
    public int TipoCampana { get; set; }
}
