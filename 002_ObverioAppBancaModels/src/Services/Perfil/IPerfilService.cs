/*
 * Contract for loading a user's personal data by numeric id.
 */
using Obverio.App.Banca.Models.Entities.Perfil;

namespace Obverio.App.Banca.Models.Services.Perfil;

public interface IPerfilService
{
    Task<DatosPersonalesResponse> DatosPersonales(long idUser);
}
