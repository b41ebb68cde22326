/*
 * Posts one location report and returns an error flag with a message.
 */
using Obverio.App.Banca.Models.Entities.Geolocalizacion;

namespace Obverio.App.Banca.Models.Services.Geolocalizacion;

public interface IGeolocalizacionService
{
    Task<GeolocalizacionResponse> PostGeolocalizacionServicio(GeolocalizacionRequest regeolocalizacionRequestquest);
}
