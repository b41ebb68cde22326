/*
 * Answers a postal code lookup without any request: it waits 5 milliseconds, then returns a new,
 * empty PostalCodeResponse whatever code is passed.
 */
using Obverio.App.Banca.Models.Entities.Catalogs;
using System.Threading.Tasks;

namespace Obverio.App.Banca.Models.Services.Catalogs.PostalCode
{
    public class PostalCodeMockService : IPostalCodeService
    {
        public async Task<PostalCodeResponse> PostalCodeGetAsync(string postalCode)
        {
            await Task.Delay(5);

            return new PostalCodeResponse();
        }
    }
}
