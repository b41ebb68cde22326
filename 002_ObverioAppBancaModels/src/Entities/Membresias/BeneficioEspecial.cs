/*
 * Matches Asistencia field for field but is a separate type, so a BeneficioEspecial can't be used
 * where an Asistencia is expected without copying its values. The only logic is HasUrl on each
 * coverage.
 */
using System.Collections.Generic;

namespace Obverio.App.Banca.Models.Entities.Membresias
{
    public class BeneficioEspecial
    {
        public long Id { get; set; }
        public int Origen { get; set; }
        public int Orden { get; set; }
        public string Nombre { get; set; }
        public string Imagen { get; set; }
        public string Url { get; set; }
        public string ImagenTarjeta { get; set; }
        public List<BeneficioEspecialCobertura> Coberturas { get; set; }
        public string NombreMembresia { get; set; }
        public string NumeroMembresia { get; set; }
    }

    public class BeneficioEspecialCobertura
    {
        public long Id { get; set; }
        public string Nombre { get; set; }
        public string Descripcion { get; set; }
        public string Imagen { get; set; }
        public string Telefono { get; set; }
        public int Status { get; set; }
        public string Url { get; set; }
        /// <summary>
        /// Gives false for a null or "" Url; a whitespace-only Url still gives true.
        /// </summary>
        public bool HasUrl => !string.IsNullOrEmpty(Url);
    }
}
