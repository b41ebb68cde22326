/*
 * Looks up the neighborhoods, municipality and state for one postal code.
 */
using Obverio.App.Banca.Models.Entities.Catalogs;

namespace Obverio.App.Banca.Models.Services.Catalogs.PostalCode;

public interface IPostalCodeService
{
    Task<PostalCodeResponse> PostalCodeGetAsync(string postalCode);
}
