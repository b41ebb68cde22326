/*
 * One yes/no answer to the question identified by IdPregunta.
 */
namespace Obverio.App.Banca.Models.Entities.Credito;

public class Respuestas
{
    public int IdPregunta { get; set; }

    public bool Respuesta { get; set; }
}
