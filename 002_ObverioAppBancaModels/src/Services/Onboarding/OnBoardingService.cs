/*
 * Wraps the onboarding endpoints used during sign-up: registration, identity-document OCR, face
 * comparison, phone and email verification codes, and client-info reads. Each method builds a URI
 * under the default endpoint and calls the request provider without a token. A null reply is
 * replaced by a newly constructed default object, so callers receive a non-null result. No method
 * catches exceptions, so failures from the request provider propagate to the caller.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Obverio.App.Banca.Models.Entities;
using Obverio.App.Banca.Models.Entities.Onboarding;
using Obverio.App.Banca.Models.Entities.Perfil;
using Obverio.App.Banca.Models.Helpers;
using Obverio.App.Banca.Models.Services.RequestProvider;
using Obverio.App.Banca.Models.Services.Settings;

namespace Obverio.App.Banca.Models.Services.Onboarding;

public class OnBoardingService : IOnBoardingService
{
    private readonly IRequestProvider _requestProvider;
    private readonly ISettingsService _settingsService;
    /// <summary>
    /// Both base paths begin with a slash; UriHelper.CombineUri decides how that joins with
    /// DefaultEndpoint.
    /// </summary>
    private const string ApiUrlBase = "/api/v1/onboarding";


    /// <summary>
    /// Base for the profile API, used only by InfoCliente. InfoClienteList stays under the
    /// onboarding base.
    /// </summary>
    private const string ApiUrlBaseGetInfo = "/api/v1/perfil";

    public OnBoardingService(IRequestProvider requestProvider, ISettingsService settingsService)
    {
        _requestProvider = requestProvider;
        _settingsService = settingsService;
    }

    public async Task<ResponseGenericOb<RegisterResponse>> NuevoRegistro(RegisterRequest request)
    {
        var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, $"{ApiUrlBase}/NuevoRegistro");

        // No token is passed here, unlike the services that call the other APIs with
        // _settingsService.Token.
        ResponseGenericOb<RegisterResponse> response = await _requestProvider.PostAsync<ResponseGenericOb<RegisterResponse>>(uri, request);

        if (response == null)
        {
            // The fallback uses the four-argument constructor: true as the first argument, an
            // empty message, and default values for the last two.
            return new ResponseGenericOb<RegisterResponse>(true, "", default, default);
        }

        return response;
    }

    /// <summary>
    /// Sends the front-side OCR request body. The back, migratory-form and passport methods below
    /// follow the same post-then-default pattern with their own response types.
    /// </summary>
    public async Task<OcrIneFrontResponse> OcrIneFront(OcrIneFrontRequest request)
    {
        var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, $"{ApiUrlBase}/OcrCredencialElectorFront");

        OcrIneFrontResponse? response = await _requestProvider.PostAsync<OcrIneFrontResponse>(uri, request);

        if (response == null)
        {
            return new OcrIneFrontResponse();
        }

        return response;
    }

    public async Task<OcrIneBackResponse> OcrIneBack(OcrIneBackRequest request)
    {
        var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, $"{ApiUrlBase}/OcrCredencialElectorBack");

        OcrIneBackResponse response = await _requestProvider.PostAsync<OcrIneBackResponse>(uri, request);

        if (response == null)
        {
            return new OcrIneBackResponse();
        }

        return response;
    }

    public async Task<OcrFormaMigratoriaResponse> OcrFormaMigratoria(OcrFormaMigratoriaRequest request)
    {
        var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, $"{ApiUrlBase}/OcrFormaMigratoria");

        OcrFormaMigratoriaResponse response = await _requestProvider.PostAsync<OcrFormaMigratoriaResponse>(uri, request);

        if (response == null)
        {
            return new OcrFormaMigratoriaResponse();
        }

        return response;
    }

    public async Task<ComparacionFacialResponse> ComparacionFacial(ComparacionFacialRequest request)
    {
        var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, $"{ApiUrlBase}/ComparacionFacial");

        ComparacionFacialResponse? response = await _requestProvider.PostAsync<ComparacionFacialResponse>(uri, request);

        if (response == null)
        {
            return new ComparacionFacialResponse();
        }

        return response;
    }

    /// <summary>
    /// Phone and client id travel only in the query string; no request object is passed to
    /// PostAsync.
    /// </summary>
    public async Task<ResponseGeneric> EnviaCodigoCelular(string telefono, long idCliente)
    {
        var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint,
            $"{ApiUrlBase}/EnviaCodigoCelular?telefono={telefono}&id_usuario={idCliente}");

        var response = await _requestProvider.PostAsync<ResponseGeneric>(uri);

        if (response == null)
        {
            return new ResponseGeneric();
        }

        return response;
    }


    /// <summary>
    /// The email is concatenated after the interpolated path, giving .../codigo/envia_email?email=
    /// followed by the address.
    /// </summary>
    public async Task<ResponseGeneric> EnviarCodigoEmail(string email)
    {
        var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint,
            $"{ApiUrlBase}/codigo/envia_email?email=" + email );

        var response = await _requestProvider.PostAsync<ResponseGeneric>(uri);

        if (response == null)
        {
            return new ResponseGeneric();
        }

        return response;
    }

    /// <summary>
    /// A null reply yields a default-constructed ResponseGeneric, so callers must inspect its
    /// fields rather than test for null.
    /// </summary>
    public async Task<ResponseGeneric> ValidaCodigoCelular(string telefono, string codigo)
    {
        var uri =
            UriHelper.CombineUri(_settingsService.DefaultEndpoint,
                $"{ApiUrlBase}/ValidaCodigoCelular?telefono={telefono}&codigo_celular={codigo}");

        var response = await _requestProvider.PostAsync<ResponseGeneric>(uri);

        if (response == null)
        {
            return new ResponseGeneric();
        }

        return response;
    }

    public async Task<OcrPasaporteResponse> OcrPasaporte(OcrPasaporteRequest request)
    {
        var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, $"{ApiUrlBase}/onboarding/ocrpasaporte");

        OcrPasaporteResponse? response = await _requestProvider.PostAsync<OcrPasaporteResponse>(uri, request);

        if (response == null)
        {
            return new OcrPasaporteResponse();
        }

        return response;
    }

    /// <summary>
    /// Reads personal data from the profile API by GET, keyed by id_cliente. A null reply becomes
    /// an empty DatosPersonalesResponse.
    /// </summary>
    public async Task<DatosPersonalesResponse> InfoCliente(long idCliente)
    {
        var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, $"{ApiUrlBaseGetInfo}/datospersonales?id_cliente={idCliente}" );

        DatosPersonalesResponse? response = await _requestProvider.GetAsync<DatosPersonalesResponse>(uri);

        if (response == null)
        {
            return new DatosPersonalesResponse();
        }

        return response;
    }

    /// <summary>
    /// Uses the same client id, but queries it as idCliente under the onboarding base and
    /// deserializes a list, which is empty on a null reply.
    /// </summary>
    public async Task<List<ResponseInfoClient>> InfoClienteList(long idCliente)
    {
        var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, $"{ApiUrlBase}/infocliente?idCliente={idCliente}" );

        List<ResponseInfoClient>? response = await _requestProvider.GetAsync<List<ResponseInfoClient>>(uri);

        if (response == null)
        {
            return new List<ResponseInfoClient>();
        }

        return response;
    }
}
