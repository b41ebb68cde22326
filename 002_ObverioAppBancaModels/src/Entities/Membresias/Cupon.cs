using CommunityToolkit.Mvvm.ComponentModel;

namespace Obverio.App.Banca.Models.Entities.Membresias
{
    /// <summary>
    /// A coupon benefit of the membership. Dates are "yyyyMMdd"; Disponible and SeeCupon are set by
    /// the app for display (Disponible counts down while the page is open).
    /// </summary>
    public class Cupon : ObservableObject
    {
        private string _disponible;
        private bool _seeCupon;

        public long Id { get; set; }
        public string Nombre { get; set; }
        public string Descripcion { get; set; }
        public Image Imagen { get; set; }
        public string Url { get; set; }
        public bool Folios_disponibles { get; set; }
        public bool Esta_en_periodo { get; set; }
        public string Fecha_fin { get; set; }
        public string Fecha_proxima_redimir { get; set; }
        public string Fecha_estimada_proxima_carga { get; set; }
        public List<UltimoFolio> Ultimo_folio { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public string Disponible
        {
            get => _disponible;
            set => SetProperty(ref _disponible, value);
        }

        [Newtonsoft.Json.JsonIgnore]
        public bool SeeCupon
        {
            get => _seeCupon;
            set => SetProperty(ref _seeCupon, value);
        }
    }
}
