namespace Obverio.App.Banca.Views.Controls;

/// <summary>
/// An OutlinedEntry that formats what is typed as a month and year, "MM/AAAA".
/// </summary>
public class OutlinedEntryMask : OutlinedEntry
{
    public OutlinedEntryMask()
    {
        TextEntry.Behaviors.Add(new DateMaskBehavior { Mask = "XX/XXXX" });
    }
}
