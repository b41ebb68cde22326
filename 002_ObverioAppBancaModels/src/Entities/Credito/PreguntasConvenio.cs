/*
 * Agreement question returned by GetPreguntasConvenio, with an int Activo status and dates kept as
 * strings.
 */
namespace Obverio.App.Banca.Models.Entities.Credito;

public class PreguntasConvenio
{
    public int Id { get; set; }
    public string Pregunta { get; set; }
    public string FechaAlta { get; set; }
    public string FechaActualizacion { get; set; }
    public int Activo { get; set; }
};
