/*
 * Login contract. AuthenticateAsync takes credentials and device data, OptTokenAsync returns a
 * token with a user id, and ValidaCodigoCelular checks a phone code for a device and client.
 */
using Obverio.App.Banca.Models.Entities;
using Obverio.App.Banca.Models.Entities.Authenticate;

namespace Obverio.App.Banca.Models.Services.Authenticate;

public interface IAuthenticateService
{
    Task AuthenticateAsync(string username, string password, string idDispositivo, string modeloDispositivo);
    Task<OptTokenResponse> OptTokenAsync();
    Task<ResponseGeneric> ValidaCodigoCelular(string telefono, string codigo, string idDispositivo, string modeloDispositivo, long idCliente);
}
