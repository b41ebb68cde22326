/*
 * Holds a latitude and longitude pair as decimal values.
 */
namespace Obverio.App.Banca.Views.Models;

public class CoordinatesModel
{
    public decimal Latitude { get; set; }
    public decimal Longitude { get; set; }
}
