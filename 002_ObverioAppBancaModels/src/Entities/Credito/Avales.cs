/*
 * Guarantor data for ValidarAvales: the user, the company agreement and the guarantor text.
 */
namespace Obverio.App.Banca.Models.Entities.Credito;

public class Avales
{
    public long Id_usuario { get; set; }

    public int Id_convenio_empresa { get; set; }

    public string Aval { get; set; }
}
