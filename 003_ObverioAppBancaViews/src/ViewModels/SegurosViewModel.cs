/*
 * Shows the Seguro items of the membership stored in settings and opens a detail page for the one
 * the user selects. RefreshCommand runs RefreshAsync, which loads the list for the stored
 * membership, copies the membership's number and name onto each item, and publishes Seguros and
 * HasSeguros. Assigning SelectedSeguro clears it again at once and starts OpenSeguroAsync, which
 * navigates to SeguroPage with the chosen item as a parameter.
 */
using CommunityToolkit.Mvvm.Input;
using Obverio.App.Banca.Models.Entities.Membresias;
using Obverio.App.Banca.Models.Services.Membresias;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Views.Services.Dialog;
using Obverio.App.Banca.Views.Services.Navigation;
using Obverio.App.Banca.Views.ViewModels.Base;
using Obverio.App.Banca.Views.Views.PopUps;
using Mopups.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;


namespace Obverio.App.Banca.Views.ViewModels
{
    public class SegurosViewModel : ViewModelBase
    {
        #region "Campos"
        private List<Seguro> _seguros;
        private Seguro _selectedSeguro;
        private global::Obverio.App.Banca.Models.Entities.Inicio.Membresia _membresia;
        private bool _hasSeguros;

        #endregion


        #region "Servicios"
        private readonly IMembresiasService _membresiasService;
        #endregion

        #region Proiedades


        public List<Seguro> Seguros
        {
            get => _seguros;
            set => SetProperty(ref _seguros, value);
        }
        public Seguro SelectedSeguro
        {
            get => _selectedSeguro;
            set
            {
                // A non-null item clears the selection again, so the same item can be picked twice
                // in a row; the inner assignment of null skips this block.
                SetProperty(ref _selectedSeguro, value);
                if (value != null)
                {
                    SelectedSeguro = null;
                     // Started without being awaited, so the setter returns before navigation
                     // begins.
                     OpenSeguroAsync(value);
                }
            }
        }

        public global::Obverio.App.Banca.Models.Entities.Inicio.Membresia Membresia
        {
            get => _membresia;
            set => SetProperty(ref _membresia, value);
        }

        public bool HasSeguros
        {
            get => _hasSeguros;
            set => SetProperty(ref _hasSeguros, value);
        }
        #endregion

        #region "Popup"
        private IPopupNavigation popupNavigation;
        #endregion

        #region "Comandos"
        public ICommand RefreshCommand { get; }
        #endregion


        #region "Constructor"
        public SegurosViewModel(IPopupNavigation popupNavigation, IDialogService dialogService,
            INavigationService navigationService, ISettingsService settingsService,
            IMembresiasService membresiasService)
            : base(dialogService, navigationService, settingsService)
        {
            _membresiasService = membresiasService;
            RefreshCommand = new AsyncRelayCommand(RefreshAsync);
            this.popupNavigation = popupNavigation;
        }

        #endregion

        #region "Metodos"
        /// <summary>
        /// Pops the topmost popup from the Mopups navigation stack.
        /// </summary>
        public async Task closePopUps() { await popupNavigation.PopAsync(); }

        private async Task RefreshAsync()
        {
            if (IsBusy) return;
            await IsBusyFor(async () =>
            {
                try
                {


                    // Membresia is read from settings on every refresh; with none stored, the
                    // service is asked for membership id 0.
                    Membresia = SettingsService.Membresia;
                    List<Seguro> seguros = await _membresiasService.GetSeguros(idMembresia: Membresia?.Id ?? 0);

                    // Each item is stamped with the membership's number and name before the list
                    // is published.
                    foreach (var seguro in seguros)
                    {
                        seguro.NumeroMembresia = Membresia.Numero;
                        seguro.NombreMembresia = Membresia.Nombre;
                    }
                    Seguros = seguros;
                    HasSeguros = seguros.Any();
                }
                catch (Exception ex)
                {
                    // IndexOf returns -1 when the text is absent and 0 when it starts the message,
                    // so only a match after the first character chooses the dash-wrapped message.
                    if (ex.Message.IndexOf("Obverio.ApiGateway") > 0)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-Ocurrió un error al obtener la información-"));
                    }
                    else
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error al obtener la información"));
                    }
                    // On failure the flag is cleared, but Seguros keeps its previous list.
                    HasSeguros = false;
                }
            });
        }
        private async Task OpenSeguroAsync(Seguro seguro)
        {
            // A selection made while a refresh runs is ignored, and since the selection was
            // already cleared, nothing remains selected.
            if (IsBusy) return;
            await IsBusyFor(async () =>
            {
                // The item is handed to SeguroPage through Shell navigation parameters under the
                // key "Seguro".
                var parameters = new Dictionary<string, object>
                {
                    { "Seguro", seguro }
                };
                await Shell.Current.GoToAsync("SeguroPage", parameters);
            });
        }
        #endregion
    }
}
