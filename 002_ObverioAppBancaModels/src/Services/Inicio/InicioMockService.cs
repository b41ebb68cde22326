/*
 * Implements IInicioService without any network call: it ignores both coordinates, waits 5 ms and
 * returns a new, empty InicioResponse.
 */
using System.Threading.Tasks;
using Obverio.App.Banca.Models.Entities.Inicio;
using Obverio.App.Banca.Models.Services.RequestProvider;
using Obverio.App.Banca.Models.Services.Settings;

namespace Obverio.App.Banca.Models.Services.Inicio;

public class InicioMockService : IInicioService
{
    public async Task<InicioResponse> GetInicioAsync(decimal latitud, decimal longitud)
    {
        await Task.Delay(5);

        return new InicioResponse();
    }
}
