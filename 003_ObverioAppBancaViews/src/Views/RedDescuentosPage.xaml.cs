/*
 * A content page that shows Descuento cards the user swipes right or left and forwards each
 * choice, plus button taps and picker changes, to commands on its view model. The view model
 * becomes the binding context before the XAML loads. On appearing it refreshes only after
 * initialization, and on disappearing it closes popups. Drag events toggle indicator overlays
 * inside the dragged card and enlarge the matching button. Tapping the like or dislike button
 * plays a pulse and then invokes the same swipe in code.
 */
using Obverio.App.Banca.Views.Views.Controls;
using Obverio.App.Banca.Models.Entities;

namespace Obverio.App.Banca.Views.Views;

public partial class RedDescuentosPage : ContentPageBase
{
    private readonly ViewModels.RedDescuentosViewModel _viewModel;


    public RedDescuentosPage(ViewModels.RedDescuentosViewModel viewModel)
    {
        _viewModel = viewModel;
        BindingContext = _viewModel;
        InitializeComponent();


    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        // The refresh command runs only when IsInitialized is true; otherwise appearing does
        // nothing beyond the base call.
        if (_viewModel.IsInitialized)
        {
            _viewModel.RefreshCommand.Execute(null);
        }
    }


    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        _viewModel.closePopUps();
    }


    private void SwipeCardView_OnDragging(object sender, DraggingCardEventArgs e)
    {
        // Expects the card to be a Border holding a Grid whose children at index 1 and 2 are the
        // like and dislike indicator grids.
        var border = sender as Border;
        var grid = border.Content as Grid;

        var likeIcon = grid.Children[1] as Grid;
        var unlikeIcon = grid.Children[2] as Grid;

        // Logic to show indicator images goes here
        if (e.Direction == SwipeCardDirection.Right && e.Position == DraggingCardPosition.OverThreshold)
        {
            likeIcon.IsVisible = true;
            unlikeIcon.IsVisible = false;
            BtnLike.Scale = 1.2;
            BtnDislike.Scale = 1;
        }

        if (e.Direction == SwipeCardDirection.Left && e.Position == DraggingCardPosition.OverThreshold)
        {
            likeIcon.IsVisible = false;
            unlikeIcon.IsVisible = true;
            BtnLike.Scale = 1;
            BtnDislike.Scale = 1.2;
        }

        // A start, under-threshold or finished position hides both indicators and resets both
        // scales to 1, so the overlays clear when a drag ends or falls back.
        if (e.Position == DraggingCardPosition.Start || e.Position == DraggingCardPosition.UnderThreshold || e.Position == DraggingCardPosition.FinishedUnderThreshold || e.Position == DraggingCardPosition.FinishedOverThreshold)
        {
            likeIcon.IsVisible = false;
            unlikeIcon.IsVisible = false;
            BtnLike.Scale = 1;
            BtnDislike.Scale = 1;
        }
    }

    private void SwipeView_OnSwiped(object sender, SwipedCardEventArgs e)
    {
        // Descuento
        var item = e.Item as Descuento;

        // Items that are not Descuento are ignored.
        if (item != null)
        {
            // Any direction other than Right runs DislikeCommand, not only Left.
            if (e.Direction == SwipeCardDirection.Right)
            {
                _viewModel.LikeCommand.Execute(item);
            }
            else
            {
                _viewModel.DislikeCommand.Execute(item);
            }
        }
    }

    private async void BtnLike_OnTapped(object sender, TappedEventArgs e)
    {
        // Two 200 ms scale steps run before the swipe is invoked, so the card moves only after the
        // pulse finishes.
        await BtnLike.ScaleTo(0.8, 200);
        await BtnLike.ScaleTo(1, 200);

        SwipeView.InvokeSwipe(SwipeCardDirection.Right);
    }

    private async void BtnCategorias_OnTapped(object sender, TappedEventArgs e)
    {
        await BtnCategorias.ScaleTo(0.8, 200);
        await BtnCategorias.ScaleTo(1, 200);

        // The navigation task is discarded rather than awaited.
        _ = Shell.Current.GoToAsync("CategoriasPage", true);
    }

    private async void BtnDislike_OnTapped(object sender, TappedEventArgs e)
    {
        await BtnDislike.ScaleTo(0.8, 200);
        await BtnDislike.ScaleTo(1, 200);

        SwipeView.InvokeSwipe(SwipeCardDirection.Left);
    }

    private void Button_OnClicked(object sender, EventArgs e)
    {
        // Comando para abrir el detalle del descuento.
        _viewModel.OpenDescuentoCommand.Execute(null);
    }

    /// <summary>
    /// A provider change reloads categories, and a category change reloads subcategories.
    /// </summary>
    private void BorderlessPicker_SelectedIndexProveedor(object sender, EventArgs e)
    {
        _viewModel.GetCategoriasCommand.Execute(null);
    }

    private void BorderlessPicker_SelectedIndexCategoria(object sender, EventArgs e)
    {
        _viewModel.GetSubCategoriasCommand.Execute(null);
    }
}
