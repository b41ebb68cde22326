/*
 * ViewModelBase implements this and never sets IsInitialized itself.
 */
namespace Obverio.App.Banca.Views.ViewModels.Base;

public interface IViewModelBase
{
    bool IsInitialized { get; set; }

    Task InitializeAsync();
}
