/*
 * Holds a request provider, a settings service and the onboarding account base path, all set once
 * in the constructor; the class declares no other members, so nothing here sends a request yet.
 */
using Obverio.App.Banca.Models.Helpers;
using Obverio.App.Banca.Models.Services.RequestProvider;
using Obverio.App.Banca.Models.Services.Settings;


namespace Obverio.App.Banca.Models.Services.Onboarding
{
    public class AccountService : IAccountService
    {
        private readonly IRequestProvider _requestProvider;
        private readonly ISettingsService _settingService;
        private const string ApiUrlBase = "/api/onboarding/cuenta";

        public AccountService(IRequestProvider requestProvider, ISettingsService settingService)
        {
            _requestProvider = requestProvider;
            _settingService = settingService;
        }
    }
}
