/*
 * Groups special benefits in a List and coupons in an ObservableCollection, which notifies bound
 * views when items are added or removed.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Obverio.App.Banca.Models.Entities.Membresias
{
    public class ListBeneficios
    {
        public List<BeneficioEspecial> Beneficio { get; set; }
        public ObservableCollection<Cupon> Cupones { get; set; }
    }
}
