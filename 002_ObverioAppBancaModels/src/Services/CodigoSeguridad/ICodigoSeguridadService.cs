/*
 * Security NIP operations: check that one exists, verify it, restore it by email or SMS, and
 * confirm a restoration code for a user. Each returns an error flag plus a message.
 */
using Obverio.App.Banca.Models.Entities.CodigoSeguridad;

namespace Obverio.App.Banca.Models.Services.CodigoSeguridad;

public interface ICodigoSeguridadService
{
    Task<CodigoSeguridadResponse> PostExistNipAsync();

    Task<CodigoSeguridadResponse> PostVerifyNipAsync(string nip);

    Task<CodigoSeguridadResponse> PostRestorationEmailNipAsync(string nip);

    Task<CodigoSeguridadResponse> PostRestorationSmsNipAsync(string nip);

    Task<CodigoSeguridadResponse> PostRestorationCode(long idUser, string code);
}
