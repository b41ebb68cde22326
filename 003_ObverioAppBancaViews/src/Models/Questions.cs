namespace Obverio.App.Banca.Views.Models;

/// <summary>
/// A loan agreement question with its "Si"/"No" answer.
/// </summary>
public class Questions
{
    public int Id { get; set; }
    public string Text { get; set; }
    public List<string> Answers { get; set; }
    public string SelectedAnswer { get; set; }
}
