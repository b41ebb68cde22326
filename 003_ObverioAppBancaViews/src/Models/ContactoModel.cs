using CommunityToolkit.Mvvm.ComponentModel;

namespace Obverio.App.Banca.Views.Models;

/// <summary>
/// A transfer recipient tile: the saved recipient's fields plus what the tile shows. The entry
/// without a name is the add-recipient tile.
/// </summary>
public class ContactoModel : ObservableObject
{
    public int IdDestinatario { get; set; }
    public int IdCliente { get; set; }
    public string Alias { get; set; }
    public string NombreBeneficiario { get; set; }
    public string Clabe { get; set; }
    public string NumeroTarjeta { get; set; }
    public string EmailBeneficiario { get; set; }
    public string RfcBeneficiario { get; set; }
    public string FechaAlta { get; set; }
    public string FechaActualizacion { get; set; }
    public int IsDefault { get; set; }
    public string NBanco { get; set; }
    public int Status { get; set; }
    public int Tipo { get; set; }
    public Color BgColor { get; set; }

    public string NombreBanco { get; set; }
    public string Banco { get; set; }

    private double _strokeThickness;
    /// <summary>
    /// 3 on the selected recipient's tile, 0 on the others.
    /// </summary>
    public double StrokeThickness
    {
        get => _strokeThickness;
        set => SetProperty(ref _strokeThickness, value);
    }

    public string Nombre => string.IsNullOrEmpty(Alias) ? NombreBeneficiario : Alias;

    public string Letra => string.IsNullOrEmpty(Nombre) ? string.Empty : Nombre[..1];

    public bool IsNueva => string.IsNullOrEmpty(Letra);

    public string NumeroTarjete4D => Clabe?.Length > 4 ? Clabe[^4..] : Clabe;
}
