using System;
using System.IO;
using System.Threading.Tasks;
using BelbeLor.Core.Data.Models;
using BelbeLor.Core.Data.Services;
using BelbeLor.Core.UI;
using BelbeLor.Core.UI.ViewModels;

namespace UI.Tests;

public class ViewModelTests
{
    private class PageViewModel : BaseViewModel
    {
        public Task Run(Func<Task> work) => ExecuteAsync(work, "Working...");
    }

    private class EditPageViewModel : BaseEditPageWithAttachmentViewModel<string>
    {
        public bool BusyWhileLoading;
        /// <summary>
        /// The null base arguments are not touched by these tests.
        /// </summary>
        public EditPageViewModel(AttachmentDataService attachments) : base(null, attachments, null, null) { }
        /// <summary>
        /// Captures IsBusy inside LoadPage to show whether a loading indicator was on during the
        /// load.
        /// </summary>
        protected override Task LoadPage(string options) { BusyWhileLoading = IsBusy; return Task.CompletedTask; }
        protected override Task<bool> SaveData() => Task.FromResult(true);
        public Task Save(Attachment attachment) => SaveAttachmentToDatabase(attachment.Id, attachment);
    }

    [Fact]
    public async Task ExecuteAsyncShowsTheBusyMessageWhileTheWorkRunsAndClearsItAfter()
    {
        var vm = new PageViewModel();
        (bool, string) during = default;

        await vm.Run(() => { during = (vm.IsBusy, vm.BusyMessage); return Task.CompletedTask; });

        Assert.Equal((true, "Working..."), during);
        Assert.False(vm.IsBusy);
        // A cleared busy message is an empty string, not null.
        Assert.Equal("", vm.BusyMessage);
        Assert.False(vm.IsError);
    }

    [Fact]
    public async Task ExecuteAsyncShowsAnApplicationErrorAsItIsAndAnyOtherAsTheGenericMessage()
    {
        var vm = new PageViewModel();

        await vm.Run(() => throw new ApplicationException("The card was declined."));
        Assert.True(vm.IsError);
        Assert.Equal("The card was declined.", vm.ErrorMessage);

        await vm.Run(() => throw new InvalidOperationException("socket closed"));
        Assert.Equal(CoreUIResources.UnexpctedErrorMessage, vm.ErrorMessage);
        Assert.False(string.IsNullOrEmpty(vm.ErrorMessage));
        Assert.False(vm.IsBusy);
    }

    [Fact]
    public async Task TheRetryCommandRunsTheFailedWorkAgainAndClearsTheError()
    {
        var vm = new PageViewModel();
        var calls = 0;

        // The first call throws and leaves a retry command. The second call succeeds, so after a
        // retry the count is 2.
        await vm.Run(() => ++calls == 1 ? throw new ApplicationException("Offline") : Task.CompletedTask);
        Assert.True(vm.HasRetryExecuteCommand);

        // The assertions below assume the retry has finished by the time Execute returns. That
        // holds here because the work completes synchronously.
        vm.RetryExecuteCommand.Execute(null);

        Assert.Equal(2, calls);
        Assert.False(vm.IsError);
        Assert.False(vm.IsBusy);
    }

    [Fact]
    public async Task AnOverriddenBusyControlShowsNoLoadingIndicatorOnATypedDataPage()
    {
        var vm = new EditPageViewModel(null) { IsBusyControlOverride = true };

        await vm.PageAppearing();

        Assert.False(vm.BusyWhileLoading);
    }

    [Fact]
    public async Task SavingAnAttachmentAgainStoresTheNewFile()
    {
        // Points the data directory at a new temp folder before the database is created, so every
        // run starts from an empty store.
        Environment.SetEnvironmentVariable("MELRIZO_DATA", Directory.CreateTempSubdirectory().FullName);
        var database = new DatabaseUtilitiesService();
        await database.InitializeDatabase();
        var attachments = new AttachmentDataService(null, database);
        var vm = new EditPageViewModel(attachments);

        await vm.Save(new Attachment { Id = "attachment-item-1", Filename = "attachment-item-1.jpg.aes" });
        // Same Id as the first save. The later filename must replace the earlier one rather than
        // sit beside it.
        await vm.Save(new Attachment { Id = "attachment-item-1", Filename = "attachment-item-1.png.aes" });

        Assert.Equal("attachment-item-1.png.aes", (await attachments.Get("attachment-item-1")).Filename);
    }
}
