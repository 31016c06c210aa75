using System;
using System.IO;
using System.Threading.Tasks;
using BelbeLor.Core.Data.Entities;
using BelbeLor.Core.Data.Models;
using BelbeLor.Core.Data.Services;
using Xamarin.Forms;

namespace Data.Tests;

public class AttachmentRowTests
{
    [Fact]
    public async Task RowFlagsFollowWhereTheChangeCameFrom()
    {
        Environment.SetEnvironmentVariable("MELRIZO_DATA", Directory.CreateTempSubdirectory().FullName);
        var database = new DatabaseUtilitiesService();
        await database.InitializeDatabase();
        var service = new AttachmentDataService(null, database);
        var saved = new System.Collections.Generic.List<string>();
        MessagingCenter.Subscribe<string>(saved, "local-data-saved", id => saved.Add(id));

        var local = await service.Create(new Attachment { Id = "attachment-local", Filename = "a.jpg.aes" });
        var row = await service.GetDbItem(local.Id);
        Assert.True(row.IsNew && row.NeedsUploadingToCloud);
        Assert.False(row.IsSyncedToCloud || row.NeedsDownloadingFromCloud);
        Assert.Equal(0, local.Timestamp);

        var cloud = await service.Create(new Attachment { Id = "attachment-cloud", OwnerKey = "user-1", Timestamp = 5 }, true);
        row = await service.GetDbItem(cloud.Id);
        Assert.True(row.IsSyncedToCloud && row.NeedsDownloadingFromCloud);
        Assert.False(row.IsNew || row.NeedsUploadingToCloud);

        await service.Update(cloud, true);
        Assert.Equal(new[] { local.Id }, saved);
        cloud.UserFilename = "renamed.jpg";
        await service.Update(cloud);
        row = await service.GetDbItem(cloud.Id);
        Assert.True(row.NeedsUploadingToCloud);
        Assert.False(row.IsSyncedToCloud || row.NeedsDownloadingFromCloud);
        Assert.True(cloud.Timestamp > 5);
        Assert.Equal("renamed.jpg", (await service.Get(cloud.Id)).UserFilename);
        Assert.Equal(new[] { local.Id, cloud.Id }, saved);

        await service.Delete(local);
        row = await service.GetDbItem(local.Id);
        Assert.True(row.IsDeleted);
        Assert.False(row.IsSyncedToCloud);
        Assert.True((await service.Get(local.Id)).IsDeleted);
        Assert.Equal(new[] { cloud.Id }, Array.ConvertAll(new System.Collections.Generic.List<Attachment>(await service.GetList()).ToArray(), a => a.Id));
        Assert.Null(await service.Update(new Attachment { Id = "attachment-missing" }));

        // Rows deleted here but not yet pushed are not fetched from the cloud again.
        await service.Delete(cloud);
        Assert.Empty(await service.GetList());
    }
}
