/*
 * Loads the home-screen payload for the given coordinates.
 */
using Obverio.App.Banca.Models.Entities.Inicio;

namespace Obverio.App.Banca.Models.Services.Inicio;

public interface IInicioService
{
    Task<InicioResponse> GetInicioAsync(decimal latitud, decimal longitud);
}
