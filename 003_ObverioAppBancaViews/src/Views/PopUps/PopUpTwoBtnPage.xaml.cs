/*
 * Shows a Mopups popup with two buttons whose choice a caller can await: OnAppearing creates a
 * completion source, and acceptPopUp or closePopUp completes it with "acceptTrue" or "closedTrue"
 * and removes the page.
 */
using Mopups.Pages;
using Mopups.Services;
using System;
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Obverio.App.Banca.Views.Views.PopUps;

public partial class PopUpTwoBtnPage : PopupPage
{
    private TaskCompletionSource<string> taskCompletionSource;
    /// <summary>
    /// Read only after the page has appeared, since the field is null until OnAppearing.
    /// </summary>
    public Task<string>PopupClosedTask => taskCompletionSource.Task;

    public PopUpTwoBtnPage(string v,string message)
    {
        InitializeComponent();
        Title.Text = v;
        Message.Text = message;
        Console.WriteLine("TagPop" + v + "\n" + message);
    }
    protected override void OnAppearing()
    {
        base.OnAppearing();

        // Inicializar TaskCompletionSource cuando la página se muestra
        taskCompletionSource = new TaskCompletionSource<string>();
    }
    public void acceptPopUp(object sender, EventArgs e)
    {
        // TrySetResult keeps whichever result comes first, and later taps are ignored instead of
        // throwing.
        taskCompletionSource.TrySetResult("acceptTrue");
        MopupService.Instance.RemovePageAsync(this);
    }
    public void closePopUp(object sender, EventArgs e)
    {
        taskCompletionSource.TrySetResult("closedTrue");
        MopupService.Instance.RemovePageAsync(this);
    }
}
