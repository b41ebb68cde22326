/*
 * One row of the economic-activity catalog, with an id, a key and the activity text.
 */
namespace Obverio.App.Banca.Models.Entities.Catalogs;

public class ActividadEconomicaResponse
{
    public int Id { get; set; }
    public string Clave { get; set; }
    public string Actividad { get; set; }
}
