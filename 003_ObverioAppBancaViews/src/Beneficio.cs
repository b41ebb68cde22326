/*
 * Plain data holder: an integer Id and two string properties, no logic.
 */
using Obverio.App.Banca.Models;

namespace Obverio.App.Banca.Views;

public class Beneficio
{
    public int Id { get; set; }
    /// <summary>
    /// Both strings stay null until a caller assigns them.
    /// </summary>
    public string Nombre { get; set; }
    public string Imagen { get; set; }
}
