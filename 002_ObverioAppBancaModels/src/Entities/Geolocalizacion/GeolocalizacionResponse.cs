/*
 * Reply to a location report: an error flag and a message.
 */
namespace Obverio.App.Banca.Models.Entities.Geolocalizacion;

public class GeolocalizacionResponse
{
    public bool Error { get; set; }
    public string Message { get; set; }
}
