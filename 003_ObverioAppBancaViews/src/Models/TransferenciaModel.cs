/*
 * Declares no members, so instances carry no data.
 */
namespace Obverio.App.Banca.Views.Models;

public class TransferenciaModel
{
}
