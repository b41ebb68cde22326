/*
 * Declares no members, so implementing it requires nothing.
 */
namespace Obverio.App.Banca.Models.Services.Onboarding;

public interface IAccountService
{
}
