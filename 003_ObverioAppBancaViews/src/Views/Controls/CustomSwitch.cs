/*
 * Defines a switch control that adds nothing to the MAUI Switch it inherits.
 */
namespace Obverio.App.Banca.Views.Views.Controls
{
    public class CustomSwitch : Microsoft.Maui.Controls.Switch
    {
        /// <summary>
        /// The empty body leaves all setup to the base Switch constructor.
        /// </summary>
        public CustomSwitch()
        {
        }
    }
}
