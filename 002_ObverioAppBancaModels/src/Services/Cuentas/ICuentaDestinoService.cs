using Obverio.App.Banca.Models.Entities;

namespace Obverio.App.Banca.Models.Services.Cuentas;

public interface ICuentaDestinoService
{
    Task<List<DestinatarioResponse>> GetAsync();
    Task<DestinatarioResponse> PostAsync(string banco, string clabe, string alias);
    Task<ResponseGeneric<DestinatarioResponse>> PostAsyncGuardarDestinatario(string banco, string clabe, string alias);
    Task<ResponseGeneric> DeleteAsync(long id);
}
