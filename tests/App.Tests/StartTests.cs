using System.Collections;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Autofac;
using BelbeLor.Core;
using MelriZo.Services.Interfaces;
using MelriZo.UI.Acknowledge;
using MelriZo.Host;
using Xamarin.Forms;

namespace App.Tests;

public class StartTests
{
    [Fact]
    public async Task ANewUserSignsInAndIsShownTheTermsThenEveryRegisteredPageAndViewModelIsMade()
    {
        await using var session = await AppSession.Start();

        await session.WaitForPage<AcknowledgePage>();
        var users = session.ServerHolds("users");
        Assert.Contains(users.Properties(), user => (string)user.Value["Email"] == session.Email);

        // The container the app built resolves every page view model it registers, and every page is made from its XAML.
        var navigation = AppIocSetup.Container.Resolve<INavigationService>();
        var pages = (IDictionary)navigation.GetType().GetField("pagesDictionary", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(navigation)!;
        Assert.Equal(25, pages.Count);
        await HostPlatform.InvokeAsync(() =>
        {
            using var scope = AppIocSetup.Container.BeginLifetimeScope();
            foreach (DictionaryEntry registration in pages)
            {
                Assert.NotNull(scope.Resolve((System.Type)registration.Key));
                var pageType = (System.Type)registration.Value!.GetType().GetProperty("PageType")!.GetValue(registration.Value)!;
                var page = (Page)System.Activator.CreateInstance(pageType)!;
                Assert.NotEmpty(((IElementController)page).LogicalChildren);
            }
        });
    }
}
