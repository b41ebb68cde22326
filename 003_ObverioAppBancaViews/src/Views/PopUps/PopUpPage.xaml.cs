/*
 * Shows a Mopups popup with a title and message whose dismissal a caller can await: OnAppearing
 * creates a completion source, and closePopUp completes it with "closedTrue" and removes the page.
 */
using Mopups.Pages;
using Mopups.Services;
using System;
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Obverio.App.Banca.Views.Views.PopUps;

public partial class PopUpPage : PopupPage
{
    private TaskCompletionSource<string> taskCompletionSource;
    /// <summary>
    /// Read only after OnAppearing has run, since the field is null until then and reading it
    /// earlier throws.
    /// </summary>
    public Task<string> PopupClosedTask => taskCompletionSource.Task;

    public PopUpPage(string title,string message)
    {
        InitializeComponent();
        Title.Text = title;
        Message.Text = message;
        Console.WriteLine("TagPop"+title+"\n"+message);
    }
    protected override void OnAppearing()
    {
        base.OnAppearing();

        // Inicializar TaskCompletionSource cuando la página se muestra
        taskCompletionSource = new TaskCompletionSource<string>();
    }
    public void closePopUp(object sender, EventArgs e)
    {
        taskCompletionSource.TrySetResult("closedTrue");
        MopupService.Instance.RemovePageAsync(this);
    }
}
