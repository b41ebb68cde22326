/*
 * Subclasses Picker with an empty constructor and no added members.
 */
namespace Obverio.App.Banca.Views.Controls
{
    public class BorderlessPicker : Picker
    {
        public BorderlessPicker()
        {
        }
    }
}
