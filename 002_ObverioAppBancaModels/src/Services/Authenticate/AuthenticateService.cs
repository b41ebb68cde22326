/*
 * Opens and uses a session against the authenticate API. AuthenticateAsync posts the credentials
 * with the device data, then copies every field of the session into the settings and marks the
 * user as signed in. The two other calls send that stored Token, so they need a prior successful
 * sign-in. OptTokenAsync turns any failure into null. ValidaCodigoCelular turns a null reply into
 * an error envelope, so neither method throws for an empty reply.
 */
using System.Net;
using Obverio.App.Banca.Models.Entities;
using Obverio.App.Banca.Models.Entities.Authenticate;
using Obverio.App.Banca.Models.Helpers;
using Obverio.App.Banca.Models.Services.RequestProvider;
using Obverio.App.Banca.Models.Services.Settings;

namespace Obverio.App.Banca.Models.Services.Authenticate;

/// <summary>
/// Sign-in keeps the session and the user's data in the settings; rejected credentials throw.
/// </summary>
public class AuthenticateService : IAuthenticateService
{
    private readonly IRequestProvider _requestProvider;
    private readonly ISettingsService _settingsService;
    /// <summary>
    /// CombineUri trims the slashes from each part, so one slash always separates the endpoint from
    /// this path.
    /// </summary>
    private const string ApiUrlBase = "api/v1/authenticate";

    public AuthenticateService(IRequestProvider requestProvider, ISettingsService settingsService)
    {
        _requestProvider = requestProvider;
        _settingsService = settingsService;
    }

    public async Task AuthenticateAsync(string username, string password, string idDispositivo, string modeloDispositivo)
    {
        var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, $"{ApiUrlBase}/login");
        // The anonymous object is the post body. Plataforma comes from the running device and
        // RegistrationId from the settings.
        var login = new
        {
            Usuario = username,
            Password = password,
            IdDispositivo = idDispositivo,
            ModeloDispositivo = modeloDispositivo,
            Plataforma = DeviceInfo.Platform.ToString(),
            RegistrationId = _settingsService.RegistrationId
        };

        var response = await _requestProvider.PostAsync<ResponseGeneric<LoginResponse>>(uri, login).ConfigureAwait(false);

        // A null reply, Error set, or a missing Result all throw Unauthorized with the server's
        // message, which is null when there was no reply. In those cases the settings are left
        // untouched.
        if (response == null || response.Error || response.Result == null)
            throw new HttpRequestExceptionEx(HttpStatusCode.Unauthorized, response?.Message);

        // isBlock and cambioDispositivo are only stored, not acted on here; a blocked account
        // still signs in, and the caller must check these flags afterwards.
        var sesion = response.Result;
        _settingsService.Token = sesion.Token;
        _settingsService.RefreshToken = sesion.RefreshToken;
        _settingsService.FechaExpiracionToken = sesion.FechaExpiracionToken;
        _settingsService.IdUser = sesion.IdUser;
        _settingsService.Telefono = sesion.Telefono;
        _settingsService.Correo = sesion.Correo;
        _settingsService.isBlock = sesion.isBlock;
        _settingsService.blockMessage = sesion.blockMessage;
        _settingsService.cambioDispositivo = sesion.cambioDispositivo;
        _settingsService.TelefonoWhatsapp = sesion.TelefonoWhatsapp;
        _settingsService.TelefonoSoporte = sesion.TelefonoSoporte;
        // MainActivity keeps a tapped push authorisation only while this flag is set.
        _settingsService.Logeado = true;
    }

    public async Task<OptTokenResponse> OptTokenAsync()
    {
        try
        {
            var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, $"{ApiUrlBase}/otptoken");
            // The stored Token is sent with the request, so calling this before sign-in sends
            // whatever token is already saved.
            return await _requestProvider.GetAsync<OptTokenResponse>(uri, _settingsService.Token).ConfigureAwait(false);
        }
        catch (Exception)
        {
            // Any failure, network errors included, becomes null, so callers must test for null
            // rather than catch.
            return null;
        }
    }

    public async Task<ResponseGeneric> ValidaCodigoCelular(string telefono, string codigo, string idDispositivo, string modeloDispositivo, long idCliente)
    {
        // The phone, code, device and client id all go in the query string of the post.
        var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint,
            $"{ApiUrlBase}/validacodigocelular?telefono={telefono}&codigo={codigo}&idDispositivo={idDispositivo}&modeloDispositivo={modeloDispositivo}&idCliente={idCliente}");

        var response = await _requestProvider.PostAsync<ResponseGeneric>(uri, _settingsService.Token).ConfigureAwait(false);

        // A null reply becomes Error=true with an empty message, so the caller treats it as a
        // failure.
        return response ?? new ResponseGeneric(true, "");
    }
}
