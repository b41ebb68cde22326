/*
 * Holds one folio record that Newtonsoft.Json reads and writes, and derives display values from it
 * for a MAUI view. The barCode getter turns Folio_actual into Code128 font-encoded text, and Image
 * decodes the base64 Folio_imagen into an image source. Two visibility flags raise PropertyChanged
 * so that bound controls update when they change.
 */
using Microsoft.Maui.Graphics.Text;
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace Obverio.App.Banca.Models.Entities.Membresias
{
    public class UltimoFolio : INotifyPropertyChanged
    {
        [Newtonsoft.Json.JsonIgnore]
        private bool _seeButtonDownloadImg;

        [Newtonsoft.Json.JsonIgnore]
        private bool _seeImgCode;
        public int Id { get; set; }
        public int Id_beneficio { get; set; }
        public int Id_cliente { get; set; }
        public int No_veces_redimido { get; set; }
        public int? No_veces_redimir { get; set; }
        public string Fecha_proxima_redimir { get; set; }
        public string Fecha_alta { get; set; }
        public string Fecha_actualizacion { get; set; }
        public int Activo { get; set; }
        public string Folio_actual { get; set; }
        /// <summary>
        /// This is computed on every read. A fresh encoder takes Folio_actual, encodes it as
        /// Code128 and returns the encoded string for display in a barcode font. Nothing is cached,
        /// so the value follows later changes to Folio_actual. It has no JsonIgnore, so
        /// Newtonsoft.Json serializes it too.
        /// </summary>
        public string barCode
        {
            get
            {
                var btype = Net.ConnectCode.Barcode.BarcodeFonts.BarcodeEnum.Code128;
                Net.ConnectCode.Barcode.BarcodeFonts Encoder = new Net.ConnectCode.Barcode.BarcodeFonts();
                Encoder.Data = Folio_actual;
                Encoder.BarcodeType = btype;
                Encoder.encode();
                String strEncodedData = Encoder.EncodedData;
                return strEncodedData;
            }
        }
        public string Folio_imagen { get; set; }
        public string Fecha_inicio { get; set; }
        public string Fecha_fin { get; set; }
        /// <summary>
        /// These four properties are skipped by JSON in both directions. They stay empty after
        /// deserialization until code sets them.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string Nombre { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        public string Descripcion { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        public string Icono { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        public string Fecha_Convert { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public Microsoft.Maui.Controls.ImageSource Image
        {
            get
            {
                // Convert.FromBase64String throws on a null or non-base64 Folio_imagen, so read
                // this only after the image data is set. Each read builds one stream, and the
                // factory returns that same instance.
                var stream = new MemoryStream(Convert.FromBase64String(Folio_imagen));
                return Microsoft.Maui.Controls.ImageSource.FromStream(()=> { return stream; });
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public bool SeeButtonDownloadImg
        {
            get
            {
                return _seeButtonDownloadImg;
            }
            set
            {
                // The setter stores the value before notifying, so a bound button's visibility
                // reads the new value.
                _seeButtonDownloadImg = value;
                OnPropertyChanged(nameof(SeeButtonDownloadImg));
                OnPropertyChanged(nameof(SeeButtonDownloadImg));
            }
        }
        [Newtonsoft.Json.JsonIgnore]
        public bool SeeImgCode
        {
            get
            {
                return _seeImgCode;
            }
            set
            {
                _seeImgCode = value;
                OnPropertyChanged(nameof(SeeImgCode));
                OnPropertyChanged(nameof(SeeImgCode));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the property name when no name is passed. The setters here
        /// pass it explicitly with nameof.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
