/*
 * Shows a grouped, paged list of account movements bound to a MovimientosViewModel and opens a
 * receipt page when a movement is tapped. Each navigation to the page runs GetFirstCommand. More
 * rows are requested when the last item appears or when scrolling passes a per-page pixel
 * threshold. Taps are debounced by a flag that is cleared one second after navigation, and the
 * view model's popups are closed when the page disappears.
 */
using Obverio.App.Banca.Models.Entities;
using Obverio.App.Banca.Views.Models;
using Obverio.App.Banca.Views.ViewModels;
using System;
using System.Collections.ObjectModel;

namespace Obverio.App.Banca.Views;

public partial class MovimientosPage : ContentPage
{
    private readonly MovimientosViewModel _vm;
    private ObservableCollection<MovimientoGroup> _movimientos;
    public ObservableCollection<MovimientoGroup> Movimientos { get => _movimientos; set { _movimientos = value; OnParentChanged(); } }
    public MovimientosPage(MovimientosViewModel vm)
    {
        this._vm = vm;
        // The binding context is set before InitializeComponent, so the XAML bindings resolve
        // against the view model from the start.
        this.BindingContext = _vm;
        Shell.SetTabBarIsVisible(this, false);
        Shell.SetNavBarIsVisible(this, false);
        InitializeComponent();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        _vm.closePopUps();
    }

    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        _vm.GetFirstCommand.Execute(null);
        base.OnNavigatedTo(args);
    }

    private void myListView_ItemAppearing(object? sender, ItemVisibilityEventArgs e)
    {
        var item = e.Item as MovimientoItemList;
        // Only the final item of the final group counts; Pagination is raised before
        // RefreshCommand so the refresh sees the next page number.
        if (_vm.MovimientosGroup.LastOrDefault()?.LastOrDefault() == item)
        {
            _vm.Pagination++;
            _vm.RefreshCommand.Execute(null);
        }
    }

    bool isTapHandled = false;

    private async void ComprobanteMovimiento_OnTapped(object sender, TappedEventArgs e)
    {
        // Further taps are ignored while the flag is set, so rapid taps cannot start several
        // navigations.
        if (!isTapHandled)
        {
            isTapHandled = true;
        }
        else
        {
            return;
        }

        var movimiento = (sender as View).BindingContext;

        var navigationParameter = new Dictionary<string, object>
        {
            {"Comprobante", new ComprobanteModel
                {
                IdCuenta = _vm.CuentaAhorro.IdCuentaAhorro,
                IdTransaccion = (movimiento as MovimientoItemList)!.IdTransaccion,
                CuentaAhorro = _vm.CuentaAhorro
                }
            }
        };

        await Shell.Current.GoToAsync("ComprobantePage", false, navigationParameter);

        // Returning false makes the timer fire once, clearing the flag one second after navigation
        // completes.
        Device.StartTimer(TimeSpan.FromSeconds(1), () =>
        {
            isTapHandled = false;
            return false;
        });
    }

    void myCollectionView_Scrolled(object sender, ScrolledEventArgs e)
    {
        try
        {
            if (_vm.Movimiento != null)
            {
                // Once the view model marks the last page as reached, scrolling no longer requests
                // more.
                if (_vm.ultimaPaginaMovimientos == true)
                    return;
                var p1 = e.ScrollY;
                var p2 = MovimientosListView.Height;
                int tamanoPagina = 2000;
                int paginaActual = _vm.Pagination;
                double pixelesPorPagina = (double)tamanoPagina * (double)paginaActual;

                // The threshold is 2000 px times the current page: at page 3, a ScrollY of 5200
                // plus a height of 800 reaches 6000 and triggers a refresh.
                if ((p1 + (p2)) >= pixelesPorPagina)
                {
                    _vm.RefreshCommand.Execute(null);
                }
            }

        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message.ToString());
        }
    }

    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);
    }
}
