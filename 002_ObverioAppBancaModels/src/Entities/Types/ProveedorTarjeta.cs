/*
 * Card network. Desconocida is -1, so the enum default 0 means Visa, not Desconocida.
 */
namespace Obverio.App.Banca.Models.Entities.Types;

public enum ProveedorTarjeta
{
    Desconocida = -1,
    Visa = 0,
    MasterCard = 1
}
