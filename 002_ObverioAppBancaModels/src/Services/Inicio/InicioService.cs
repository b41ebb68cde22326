/*
 * Loads the home data for the current user by GET. The query carries the user id from settings, a
 * device id, the device model, the caller's coordinates and a numeric platform code. Device
 * details are read fresh on each call, and a null reply is replaced by an empty InicioResponse so
 * that null never reaches callers.
 */
using System;
using System.Threading.Tasks;
using Obverio.App.Banca.Models.Entities.Inicio;
using Obverio.App.Banca.Models.Helpers;
using Obverio.App.Banca.Models.Services.RequestProvider;
using Obverio.App.Banca.Models.Services.Settings;

namespace Obverio.App.Banca.Models.Services.Inicio;

public class InicioService : IInicioService
{
    private readonly IRequestProvider _requestProvider;
    private readonly ISettingsService _settingsService;
    
    private const string ApiUrlBase = "api/v1/Inicio";

    public InicioService(IRequestProvider requestProvider, ISettingsService settingsService)
    {
        _requestProvider = requestProvider;
        _settingsService = settingsService;
    }

    public async Task<InicioResponse> GetInicioAsync(decimal latitud, decimal longitud)
    {
        var device = new GetDeviceInfo();
        string uuid = device.GetDeviceId();
        var modelo = Microsoft.Maui.Devices.DeviceInfo.Model;
        var plataforma = Microsoft.Maui.Devices.DeviceInfo.Platform;
        
        // Platform code sent to the server: 2 for iOS and 1 for Android. It stays 0 for any other
        // platform, because neither branch below runs then.
        int tipoDispositivo = 0;
        
        if (plataforma == Microsoft.Maui.Devices.DevicePlatform.iOS) 
        {
            Console.WriteLine("Estás en un dispositivo iOS");
            tipoDispositivo = 2;
        }
        else if (plataforma == Microsoft.Maui.Devices.DevicePlatform.Android) 
        {
            Console.WriteLine("Estás en un dispositivo Android");
            tipoDispositivo = 1;
        }
        
        // Example tail for an Android device at 19.4, -99.1:
        // ...&latitud=19.4&longitud=-99.1&tipoDispositivo=1.
        var uri = UriHelper.CombineUri (_settingsService.DefaultEndpoint, 
        $"{ApiUrlBase}/inicio?idCliente={_settingsService.IdUser}&idDispositivo={uuid}&modeloDispositivo={modelo}&latitud={latitud}&longitud={longitud}&tipoDispositivo={tipoDispositivo}");


        InicioResponse inicio = await _requestProvider.GetAsync<InicioResponse>(uri, _settingsService.Token).ConfigureAwait(false);

        
        if (inicio != null)
        {
            return inicio;
        }

        return new InicioResponse();
    }


}
