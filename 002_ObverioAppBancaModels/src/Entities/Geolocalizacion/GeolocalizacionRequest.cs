/*
 * Location report posted by PostGeolocalizacionServicio. Coordinates are strings, and the report
 * ties the position to a device, an account, an operation and a scenario.
 */
namespace Obverio.App.Banca.Models.Entities.Geolocalizacion;

public class GeolocalizacionRequest
{
    public string Latitud { get; set; }
    public string Longitud { get; set; }
    public string Ubicacion { get; set; }
    public string Operacion { get; set; }
    public string Id_dispositivo { get; set; }
    public string Numero_cuenta { get; set; }
    public string Id_operacion { get; set; }
    public string Escenario { get; set; }
}
