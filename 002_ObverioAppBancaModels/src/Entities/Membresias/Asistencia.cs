/*
 * Plain data for a membership assistance entry and its list of coverages; nothing here validates
 * values, and the only computed member is HasUrl on each coverage.
 */
using System.Collections.Generic;

namespace Obverio.App.Banca.Models.Entities.Membresias
{
    public class Asistencia
    {
        public long Id { get; set; }
        public int Origen { get; set; }
        public int Orden { get; set; }
        public string Nombre { get; set; }
        public string Imagen { get; set; }
        public string Url { get; set; }
        public string ImagenTarjeta { get; set; }
        public List<AsistenciaCobertura> Coberturas { get; set; }
        public string NombreMembresia { get; set; }
        public string NumeroMembresia { get; set; }
    }

    public class AsistenciaCobertura
    {
        public long Id { get; set; }
        public string Nombre { get; set; }
        public string Descripcion { get; set; }
        public string Imagen { get; set; }
        public string Telefono { get; set; }
        public int Status { get; set; }
        public string Url { get; set; }
        /// <summary>
        /// Recomputed on each read from Url: null and "" both give false, while " " gives true
        /// because only emptiness is checked.
        /// </summary>
        public bool HasUrl => !string.IsNullOrEmpty(Url);
    }
}
