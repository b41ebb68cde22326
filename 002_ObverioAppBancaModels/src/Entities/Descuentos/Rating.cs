namespace Obverio.App.Banca.Models.Entities;

/// <summary>
/// The user's rating of a discount.
/// </summary>
public class Rating
{
    public long Id { get; set; }
    public string Calificacion { get; set; }
}

public class ResCalificacion
{
}
