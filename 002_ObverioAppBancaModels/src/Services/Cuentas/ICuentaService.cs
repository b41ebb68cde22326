using Obverio.App.Banca.Models.Entities;

namespace Obverio.App.Banca.Models.Services.Cuentas;

public interface ICuentaService
{
    Task<List<EstadoCuentaMes>> EstadoCuentaMesAsync(long idCuentaAhorro);
    Task<DetalleCuenta> GetDetalleCuenta(int idCuenta);
}
