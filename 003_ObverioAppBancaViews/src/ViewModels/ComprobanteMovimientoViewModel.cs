/*
 * Holds the movement that a receipt screen shows. Navigation passes the movement in its query
 * under the "Movement" key, and ApplyQueryAttributes stores it through the base class's
 * SetProperty.
 */
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Views.Services.Dialog;
using Obverio.App.Banca.Views.Services.Navigation;
using Obverio.App.Banca.Views.ViewModels.Base;
using Obverio.App.Banca.Views.Views;
using Microsoft.Maui.Layouts;
using Obverio.App.Banca.Models.Entities;
using Plugin.Fingerprint.Abstractions;

namespace Obverio.App.Banca.Views.ViewModels
{
    public class ComprobanteMovimientoViewModel
            : ViewModelBase , IQueryAttributable
    {

        private MovimientoItemList _movimientoItemList;
        /// <summary>
        /// Stays null until query attributes are applied.
        /// </summary>
        public MovimientoItemList MovimientoItemList { 
            get => _movimientoItemList; 
            set => SetProperty(ref _movimientoItemList, value); 
        }
        public ComprobanteMovimientoViewModel(
            IDialogService dialogService,
            INavigationService navigationService,
            ISettingsService settingsService)
            : base( dialogService, navigationService, settingsService)
        {

        }


        public void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            // The indexer throws KeyNotFoundException when "Movement" is missing. A value of
            // another type becomes null through the as cast.
            MovimientoItemList = query["Movement"] as MovimientoItemList;
        }
    }
}
