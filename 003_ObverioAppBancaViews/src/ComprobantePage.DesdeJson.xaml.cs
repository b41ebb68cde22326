/*
 * Shows a transaction receipt page, built either from a ready view model or from a receipt type
 * plus a JSON payload, and lets the user share it as an image. The JSON constructor deserializes
 * the payload into the model for that type and returns early when its status is not a success
 * value, so no view model is created or bound. Sharing renders the view to an image file, then
 * passes that file path to the receipt service.
 */
using Obverio.App.Banca.Interfaces;
using Obverio.App.Banca.Models;
using Obverio.App.Banca.Models.PagoVariable;
using Obverio.App.Banca.Models.SpeiPago;
using Obverio.App.Banca.ViewModels;

namespace Obverio.App.Banca.Views;

public partial class ComprobantePage : ContentPageBase
{
    /// <summary>
    /// Set only by the JSON constructor; the view-model constructor binds its argument and leaves
    /// this null.
    /// </summary>
    ComprobanteViewModel ComprobanteViewModel { get; }
    IFile _fileService { get; }
    IComprobante _comprobanteService { get; }

    public ComprobantePage(ComprobanteViewModel viewModel)
    {
        InitializeComponent();

        _fileService = App.Current.Services.GetRequiredService<IFile>();
        _comprobanteService = App.Current.Services.GetRequiredService<IComprobante>();

        BindingContext = viewModel;

        IsSegundoPlano = true;
    }

    public ComprobantePage(string tipoComprobante, string json)
    {
        InitializeComponent();

        _fileService = App.Current.Services.GetRequiredService<IFile>();
        _comprobanteService = App.Current.Services.GetRequiredService<IComprobante>();

        switch (tipoComprobante)
        {
            case Constants.TIPO_TRANS_SPEI:
                SpeiPago model = json?.JsonToObject<SpeiPago>();

                // A null json or failed parse gives a null Codigo, which is not "0", so the
                // constructor returns.
                if (model?.Codigo != "0")
                {
                    return;
                }
                break;

            case Constants.TIPO_DEVOLUCIONES:
                SpeiPago modelD = json?.JsonToObject<SpeiPago>();

                if (modelD?.Codigo != "0")
                {
                    // Only refunds show an error alert; the task is not awaited, so construction
                    // continues immediately.
                    _ = Alerts.Instance.ShowAlertAsync(
                        Language.msgErrorTituloLang(),
                        Language.msgOErrorMessageLang());

                    return;
                }
                break;

            case Constants.TIPO_TRANS_DOMICILIACION:
                Speical model1 = json?.JsonToObject<Speical>();

                if (model1?.Estatus != "AUTORIZADA")
                {
                    return;
                }
                break;

            case Constants.TIPO_TRANS_PSRV:
                PagoVariable model2 = json?.JsonToObject<PagoVariable>();

                // Variable payments are accepted while still "PROCESO", not only when
                // "AUTORIZADA".
                if (model2?.Estatus != "AUTORIZADA" && model2?.Estatus != "PROCESO")
                {
                    return;
                }
                break;
        }

        // Types not matched by the switch reach here without any status check.
        ComprobanteViewModel = new ComprobanteViewModel(tipoComprobante, json);
        BindingContext = ComprobanteViewModel;
        IsSegundoPlano = true;
    }

    private async void SaveViewAsImage()
    {
        // Renders the view, with btnShare passed in, to an image file and returns its path for
        // sharing.
        var path = await _fileService.SaveViewAsImage(btnShare, Comprobante);
        
        await _comprobanteService.ShareComprobante(path);
    }

    private void Button_Clicked(object sender, EventArgs e)
    {
        SaveViewAsImage();
    }
}
