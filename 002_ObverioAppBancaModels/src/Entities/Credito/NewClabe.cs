/*
 * Body that SendClabe sends to register an account under an alias.
 */
namespace Obverio.App.Banca.Models.Entities.Credito;

public class NewClabe
{
    public long IdCliente { get; set; }

    public string Clabe { get; set; }

    public string Alias { get; set; }
}
