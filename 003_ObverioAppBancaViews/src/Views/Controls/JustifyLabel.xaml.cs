/*
 * Label subclass with no members of its own, behaving as Label.
 */
namespace Obverio.App.Banca.Views.Views.Controls;

public class JustifyLabel: Label
{
    
}
