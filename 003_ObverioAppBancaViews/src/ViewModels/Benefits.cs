/*
 * Plain settable data for one intro benefit entry: name, image name and description.
 */
namespace Obverio.App.Banca.Views.ViewModels
{
    public class Benefits
    {
        public string Name { get; set; }
        public string Image { get; set; }
        public string Description { get; set; }
    }
}
