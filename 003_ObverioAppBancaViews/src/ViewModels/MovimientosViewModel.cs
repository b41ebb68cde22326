/*
 * Loads a savings account's movements page by page from the movement service and turns each into a
 * display row with formatted amount, date, icon and theme colors. Rows are appended to an
 * observable list that the view binds to. GetFirstCommand clears the list and starts again at page
 * one, and RefreshCommand fetches the next page. Setting Busqueda schedules a debounced restart
 * that uses the search text. The account comes in through the "account" navigation query parameter
 * and must be set before any load, and load failures show a popup instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Obverio.App.Banca.Models.Entities;
using Obverio.App.Banca.Models.Entities.Notificaciones;

using Obverio.App.Banca.Models.Services.Movimientos;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Views.Services.Dialog;
using Obverio.App.Banca.Views.Services.Navigation;
using Obverio.App.Banca.Views.ViewModels.Base;
using Obverio.App.Banca.Views.Views.PopUps;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics.Platform;
using Mopups.Interfaces;
using Color = Microsoft.Maui.Graphics.Color;
namespace Obverio.App.Banca.Views.ViewModels;
/// <summary>
/// Shell navigation fills CuentaAhorro from the query parameter named "account".
/// </summary>
[QueryProperty(nameof(CuentaAhorro), "account")]
public class MovimientosViewModel : ViewModelBase
{
    
    ObservableCollection<MovimientoItemList> movimiento = new();

    ObservableCollection<MovimientoGroup> movimientosGroup = new();
    Obverio.App.Banca.Models.Entities.CuentaAhorro cuentaAhorro;
    /// <summary>
    /// Set to true when a requested page comes back empty.
    /// </summary>
    public bool ultimaPaginaMovimientos = false;
    /// <summary>
    /// Number of the last page requested; getFirstMovements resets it to 0 so that the first fetch
    /// asks for page 1.
    /// </summary>
    private int pagination = 1;
    private string _busqueda = "";
    public MovimientosViewModel(IPopupNavigation popupNavigation ,IMovimientoService movimientoService, IDialogService dialogService, INavigationService navigationService, ISettingsService settingsService) : base(dialogService, navigationService, settingsService)
    {
        _movimientoService = movimientoService;
        GetFirstCommand = new AsyncRelayCommand(getFirstMovements);
        RefreshCommand = new AsyncRelayCommand(getMovimientos);
        this.popupNavigation = popupNavigation;
    }

    public  Obverio.App.Banca.Models.Entities.CuentaAhorro CuentaAhorro
    {
        get => cuentaAhorro;
        set
        {
            
            SetProperty(ref cuentaAhorro, value);

        }
    }
    public ObservableCollection<MovimientoItemList> Movimiento
    {
        get => this.movimiento;
        set
        {
            movimiento = value;
            OnPropertyChanged(nameof(Movimiento));
        }
    }
    public ObservableCollection<MovimientoGroup> MovimientosGroup
    {
        get => this.movimientosGroup;
        set
        {
            movimientosGroup = value;
            OnPropertyChanged(nameof(MovimientosGroup));
        }
    }

    public  int Pagination
    {
        get => pagination;
        set
        {
            
            SetProperty(ref pagination, value);

        }
    }
    public string Busqueda
    {
        get => _busqueda;
        set
        {
            SetProperty(ref _busqueda, value);
            // Each change restarts the wait in Buscar, so a reload only happens once typing
            // pauses.
            Buscar();

        }
    }
    
    public ICommand RefreshCommand { get; }

    public ICommand GetFirstCommand { get; }
    
    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// Time of the latest search change, which Buscar compares after its wait to see whether a
    /// newer change arrived.
    /// </summary>
    DateTime? _lastType;

    readonly IMovimientoService _movimientoService;
    IPopupNavigation popupNavigation;
    public async Task closePopUps()
    {
        await popupNavigation.PopAsync();
    }
    private async Task getFirstMovements()
    {
        try
        {
            // Emptying the list and zeroing the page makes the next fetch start again at page 1,
            // so the list holds only the new results.
            movimiento.Clear();
            Pagination = 0 ;
            await getMovimientos();
        }
        catch (Exception ex)
        {
            // IndexOf > 0 matches only when the text appears after the first character; both
            // branches show the same message, this one wrapped in dashes.
            if (ex.Message.IndexOf("Obverio.ApiGateway") > 0)
            {
                await popupNavigation.PushAsync(new PopUpPage("Información", "-Ocurrió un error al obtener la información-"));
            }
            else
            {
                await popupNavigation.PushAsync(new PopUpPage("Información","Ocurrió un error al obtener la información"));
            }
        }
    }
    private async Task getMovimientos()
    {
        // Drops a load that overlaps one still in progress, for example a refresh fired while a
        // page is being fetched.
        if (IsBusy)
        {
            return;
        }
        
        await IsBusyFor(async () =>
        {
            try
            {
            
                // Advanced before the call: after getFirstMovements sets 0, this requests page 1,
                // and the next refresh requests page 2.
                Pagination++;
                List<Movimiento> results;
                // The Error, Success and Secondary colors are read from the first merged resource
                // dictionary; if there is none, First throws and the catch below handles it.
                var rd = Application.Current.Resources.MergedDictionaries.First();
                Console.WriteLine("Pagina numero" + Pagination);
                // Requests 20 items of this page, filtered by the current search text; a null
                // CuentaAhorro throws here and lands in the catch.
                results = await _movimientoService.GetMovimientosAsync(CuentaAhorro.IdCuentaAhorro, 20,Pagination,Busqueda);
                // An empty page marks the end of the list and adds no rows.
                if (results.Count == 0)
                {
                    ultimaPaginaMovimientos = true;
                    return;
                }
                // Negating the comparison sorts each page newest first.
                results.Sort((a,b) => -1 * DateTime.Compare(a.FechaAlta, b.FechaAlta));
                foreach (var result in results)
                {
                    var strMonto = result.Monto.ToString("C");
                    // A negative amount is shown in Error color and any other amount in Success.
                    // The icon color is Error for IdEstatus 3, Success for 2 and Secondary
                    // otherwise, and one of two glyphs is chosen by whether Establecimiento is
                    // null. Fecha reads "Hoy, 3:05 PM" for today; otherwise it is the title-cased
                    // month name followed by the two-digit day and the time.
                    var movitemlist = new MovimientoItemList()
                    {
                        Nombre = result.Concepto,
                        Monto = strMonto,
                        Estatus = result.Estatus,
                        MontoColor = result.Monto < 0M ? (Color)rd["Error"] :(Color)rd["Success"] ,
                        Mes = GlobalSetting.Culture.TextInfo.ToTitleCase(result.FechaAlta.ToString("MMMM", GlobalSetting.Culture)),
                        Icono = result.Establecimiento == null ? "\ue91c" : "\ue914",
                        ColorIcono = result.IdEstatus ==3 ?(Color)rd["Error"] : result.IdEstatus ==2 ?(Color)rd["Success"] : (Color)rd["Secondary"],
                        Fecha = !result.FechaAlta.Date.Equals(DateTime.Now.Date)
                            ? GlobalSetting.Culture.TextInfo.ToTitleCase(result.FechaAlta.ToString("MMMM", GlobalSetting.Culture)) + ' '
                            + result.FechaAlta.ToString("dd", GlobalSetting.Culture) + ", "
                            + result.FechaAlta.ToString("h:mm tt")
                            : "Hoy, " + result.FechaAlta.ToString("h:mm tt"),
                        ImagenEstablecimiento= result.Establecimiento,
                        ClaveRastreo=result.ClaveRastreo,
                        IdTransaccion=result.IdTransaccion
                        
                    };
                    // Rows are appended, so successive pages build up in the bound list.
                    Movimiento.Add(movitemlist);
                }
            }
            catch (Exception ex)
            {
                // Rolls back the page number so that the next refresh retries the same page.
                Pagination--;
                if (ex.Message.IndexOf("Obverio.ApiGateway") > 0)
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "-Ocurrió un error al obtener la información-"));
                }
                else
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información","Ocurrió un error al obtener la información"));
                }
            }

        });
    }

  
    private async Task Buscar()
    {
        if (IsBusy)
        {
            return;
        }
        // Example: changes at 0 s and 1 s; the first wait ends at 2 s, sees a newer stamp and does
        // nothing, and the second reloads at 3 s.
        _lastType = DateTime.Now;
        var tmp = _lastType;
        await Task.Delay(TimeSpan.FromSeconds((double)2));
        if(_lastType == tmp){
            getFirstMovements();
        }
    }
    protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        // Raises this class's own PropertyChanged event, which the Movimiento and MovimientosGroup
        // setters use.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    
}
