/*
 * Holds an image path for a view, taken from the query parameters that .NET MAUI Shell hands to
 * this view model when it navigates to the page.
 */
using Obverio.App.Banca.Views.ViewModels.Base;
using Microsoft.Maui.Controls;
using System.Collections.Generic;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Views.Services.Dialog;
using Obverio.App.Banca.Views.Services.Navigation;

namespace Obverio.App.Banca.Views.ViewModels.PagoServicios
{
    public class ImageTokenViewModel : ViewModelBase, IQueryAttributable
    {
        string _imagePath;
        public string ImagePath { get => _imagePath; set => SetProperty(ref _imagePath, value); }

        public ImageTokenViewModel(IDialogService dialogService, INavigationService navigationService,  ISettingsService settingsService) : base(  dialogService,  navigationService,  settingsService)
        {
         
        }

        public void ApplyQueryAttributes(IDictionary<string, object> query)
        {
           // The indexer throws KeyNotFoundException when the query lacks an ImagePath key, and a
           // value that is not a string becomes null through the as cast.
           ImagePath = query["ImagePath"] as string;
        }


    }

}
