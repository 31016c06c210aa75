using System.Collections.Generic;
using System.Threading.Tasks;
using BelbeLor.Core.UI.Services;
using MelriZo.Host;
using Xamarin.Forms;

namespace UI.Tests;

public class DialogServiceTests
{
    [Fact]
    public async Task TheAnswerToAConfirmationIsReturnedAndGivenToTheCallback()
    {
        HostPlatform.Init();
        // The host accepts only the delete prompt. The second confirmation is therefore dismissed,
        // which gives the expected order true, false.
        HostPlatform.AnswerAlert = args => args.Message == "Delete this record?";
        await HostPlatform.InvokeAsync(() => HostPlatform.LoadApplication(new Application { MainPage = new ContentPage() }));
        var dialog = new DialogService();
        var answers = new List<bool>();

        // Each dialog call runs through InvokeAsync on the host, after the application and its
        // page are loaded.
        var accepted = await HostPlatform.InvokeAsync(() => dialog.ShowConfirmation("Delete this record?", "Delete", "Yes", "No", answers.Add));
        var dismissed = await HostPlatform.InvokeAsync(() => dialog.ShowConfirmation("Open the settings?", "Permission Denied", "Settings", "Cancel", answers.Add));

        Assert.True(accepted);
        Assert.False(dismissed);
        Assert.Equal(new[] { true, false }, answers);
    }
}
