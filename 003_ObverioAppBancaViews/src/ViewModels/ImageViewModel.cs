/*
 * Holds an image path for a view, taken from the navigation query when the page opens; the
 * constructor only hands its services to the base class.
 */
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Views.Services.Dialog;
using Obverio.App.Banca.Views.Services.Navigation;
using Obverio.App.Banca.Views.ViewModels.Base;

namespace Obverio.App.Banca.Views.ViewModels
{
    public class ImageViewModel : ViewModelBase, IQueryAttributable
    {

        private string _imagePath;
        public string ImagePath
        {
            get
            {
                return _imagePath;
            }
            set
            {
                SetProperty(ref _imagePath, value);
            }
        }        
        public ImageViewModel(IDialogService dialogService, INavigationService navigationService, ISettingsService settingsService) : base(dialogService, navigationService, settingsService)
        {
            

        }

        public void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            // Throws KeyNotFoundException if the query has no "ImagePath" entry, and a value that
            // is not a string sets the path to null.
            ImagePath = query["ImagePath"] as string;


        }
    }
}
