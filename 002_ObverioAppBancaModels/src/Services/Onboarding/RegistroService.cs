/*
 * Posts each registration step for a new client (client data, address, document, membership) to
 * the registration API and returns the typed response. No token is attached and no exception is
 * caught. A null reply is replaced by a default object, so each method returns non-null unless the
 * request provider throws.
 */
using System.Threading.Tasks;
using Obverio.App.Banca.Models.Entities;
using Obverio.App.Banca.Models.Entities.Onboarding;
using Obverio.App.Banca.Models.Helpers;
using Obverio.App.Banca.Models.Services.RequestProvider;
using Obverio.App.Banca.Models.Services.Settings;

namespace Obverio.App.Banca.Models.Services.Onboarding;

public class RegistroService : IRegistroService
{
    readonly IRequestProvider _requestProvider;
    readonly ISettingsService _settingsService;

    /// <summary>
    /// Each call combines this base with a method-specific segment such as /NuevoCliente or
    /// /Direccion.
    /// </summary>
    private const string ApiUrlBase = "/api/v1/Registro";

    public RegistroService(IRequestProvider requestProvider, ISettingsService settingsService)
    {
        _requestProvider = requestProvider;
        _settingsService = settingsService;
    }

    public async Task<ResponseGeneric<RegistroClienteResponse>> RegistroCliente(RegistroClienteRequest request)
    {
        var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, $"{ApiUrlBase}/NuevoCliente");

        // The reply is wrapped in ResponseGeneric<RegistroClienteResponse>, and the fallback below
        // uses its parameterless constructor.
        ResponseGeneric<RegistroClienteResponse> response = await _requestProvider.PostAsync<ResponseGeneric<RegistroClienteResponse>>(uri, request);

        if (response == null)
        {
            return new ResponseGeneric<RegistroClienteResponse>();
        }

        return response;
    }

    /// <summary>
    /// The address and document calls return their own response types directly, not wrapped in
    /// ResponseGeneric.
    /// </summary>
    public async Task<RegistroDireccionResponse> RegistroDireccion(RegistroDireccionRequest request)
    {
        var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, $"{ApiUrlBase}/Direccion");

        RegistroDireccionResponse response = await _requestProvider.PostAsync<RegistroDireccionResponse>(uri, request);

        if (response == null)
        {
            return new RegistroDireccionResponse();
        }

        return response;
    }

    public async Task<RegistroDocumentoResponse> RegistroDocumento(RegistroDocumentoRequest request)
    {
        var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, $"{ApiUrlBase}/Documento");

        RegistroDocumentoResponse response = await _requestProvider.PostAsync<RegistroDocumentoResponse>(uri, request);

        if (response == null)
        {
            return new RegistroDocumentoResponse();
        }

        return response;
    }

    public async Task<ResponseGeneric> RegistroMembresia(RegistroMembresiaRequest request)
    {
        var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, $"{ApiUrlBase}/Membresia");

        ResponseGeneric response = await _requestProvider.PostAsync<ResponseGeneric>(uri, request);

        if (response == null)
        {
            // Unlike the other fallbacks here, this one is built with arguments: true and an empty
            // message, via the non-generic ResponseGeneric's two-argument constructor.
            return new ResponseGeneric(true,  "");
        }

        return response;
    }
}
