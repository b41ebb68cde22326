/*
 * Contract for starting password recovery by SMS to a phone number or by e-mail.
 */
using Obverio.App.Banca.Models.Entities;

namespace Obverio.App.Banca.Models.Services.RecuperarPassword;

public interface IRecuperaPasswordService
{
    Task<ResponseGeneric> RecuperaPasswordSms(string telefono);
    Task<ResponseGeneric> RecuperaPasswordCorreo(string email);
}
