/*
 * Base page that hides the back-button title and initializes a bound view model the first time the
 * page appears.
 */
using System;
using Microsoft.Maui.Controls;
using Obverio.App.Banca.Views.Helpers;
using Obverio.App.Banca.Views.ViewModels.Base;

namespace Obverio.App.Banca.Views
{
    public class ContentPageBase : ContentPage
    {
        public EventHandler<ViewToImageEventArgs> OnDrawBitmap = null;

        public ContentPageBase() : base()
        {
            // An empty title makes the navigation back button show no text.
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }

        /// <summary>
        /// Called every time when the page is appearing
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();

            if (BindingContext is IViewModelBase viewModel)
            {
                if (!viewModel.IsInitialized)
                {
                    // The flag is set before the await, so appearing again mid-initialization
                    // won't start a second initialization.
                    viewModel.IsInitialized = true;
                    await viewModel.InitializeAsync();
                }
            }
        }
    }
}
