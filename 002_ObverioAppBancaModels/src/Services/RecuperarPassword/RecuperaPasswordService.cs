/*
 * Posts a phone number or an email address to the password-recovery routes and returns the
 * server's ResponseGeneric. The value travels only in the query string, with no request body. Both
 * methods follow the same steps and map a null reply to a default ResponseGeneric instead of
 * returning null.
 */
using Obverio.App.Banca.Models.Entities;
using Obverio.App.Banca.Models.Helpers;
using Obverio.App.Banca.Models.Services.RequestProvider;
using Obverio.App.Banca.Models.Services.Settings;
using System;
using System.Threading.Tasks;

namespace Obverio.App.Banca.Models.Services.RecuperarPassword
{
    public class RecuperaPasswordService : IRecuperaPasswordService
    {
        private readonly IRequestProvider _requestProvider;
        private readonly ISettingsService _settingsService;
        private const string ApiUrlBase = "api/v1/RecuperaPassword";

        public RecuperaPasswordService(IRequestProvider requestProvider, ISettingsService settingsService)
        {
            _requestProvider = requestProvider;
            _settingsService = settingsService;
        }
        public async Task<ResponseGeneric> RecuperaPasswordSms(string telefono)
        {
            // Example: telefono 5512345678 yields api/v1/RecuperaPassword/sms?telefono=5512345678;
            // the value is appended as passed.
            var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, $"{ApiUrlBase+"/sms?telefono="+telefono}");

            var response = await _requestProvider.PostAsync<ResponseGeneric>(uri, _settingsService.Token);

            // A default ResponseGeneric stands in for a null reply, so callers always get an
            // object but cannot tell a failed call from an empty answer by checking for null.
            if (response == null)
            {
                var oResponseGeneric = new ResponseGeneric();

                return oResponseGeneric;
            }

            return response;
        }

        public async Task<ResponseGeneric> RecuperaPasswordCorreo(string email)
        {
            var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, $"{ApiUrlBase + "/email?email=" + email}");

            var response = await _requestProvider.PostAsync<ResponseGeneric>(uri, _settingsService.Token);

            if (response == null)
            {
                var oResponseGeneric = new ResponseGeneric();

                return oResponseGeneric;
            }

            return response;
        }

    }

}
