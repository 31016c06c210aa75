/*
 * Two end-to-end tests drive the real app through AppSession: each signs up, subscribes, opens a
 * Pet record and feeds attachments in through the queue-backed file picker and gallery. The first
 * checks the synced records and blobs on the server, the pull onto a second device, sharing a file
 * and deleting a photo with its tombstone. The second opens a photo and a video in their viewers,
 * adds two PDFs of the same name, and checks the PDF preview. Both observe the app by polling:
 * AppSession.Until for view-model state and WaitForRow for the local attachment row.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using BelbeLor.Core;
using BelbeLor.Core.Data.Entities;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.Data.Models;
using MelriZo.Host;
using MelriZo.Models.Enums;
using MelriZo.UI.Edit;
using MelriZo.UI.Edit.Attachments;
using MelriZo.UI.ImageViewer;
using MelriZo.UI.List;
using MelriZo.UI.Main;
using MelriZo.UI.VideoViewer;
using MelriZo.UX.VideoPlayer;
using Plugin.FilePicker;
using Plugin.Media;
using SkiaSharp;
using Xamarin.Forms;

namespace App.Tests;

public class AttachmentsTests
{
    /// <summary>
    /// These queues belong to the plugin implementations, so they are static and outlive a session.
    /// A path queued here stands for the user's next pick. An empty queue acts as a cancelled pick,
    /// as the first AddFileCommand below shows.
    /// </summary>
    private static ConcurrentQueue<string> PickedFiles => ((FilePickerImplementation)CrossFilePicker.Current).PickedFiles;
    private static ConcurrentQueue<string> Gallery => ((MediaImplementation)CrossMedia.Current).PickedFiles;

    [Fact]
    public async Task AttachmentsArePushedWithTheirBlobsPulledOnAnotherDeviceThenSharedAndDeletedThere()
    {
        await using var session = await AppSession.Start();
        await session.OnboardAsync();
        await session.SubscribeAsync();
        var (edit, field) = await OpenPetRecord(session, tileOpensNewRecord: true);

        // A cancelled picker adds nothing.
        await AppSession.Do(() => field.AddFileCommand.Execute(null));
        // The picked source is written into the app data root, outside the Files folder, so the
        // stored copy can be told apart from it.
        PickedFiles.Enqueue(Write(session, "vet.txt", "Dr Moss, 12 Elm Row"u8.ToArray()));
        await AppSession.Do(() => field.AddFileCommand.Execute(null));
        await AppSession.Until(() => field.Attachments.Count == 1);
        Gallery.Enqueue(Write(session, "IMG_1.jpg", Jpeg()));
        await AppSession.Do(() => field.AddImageCommand.Execute(null));
        await AppSession.Until(() => field.Attachments.Count == 2);
        var (file, photo) = (field.Attachments[0].Item, field.Attachments[1].Item);
        Assert.Equal(("vet.txt", AttachmentItemType.File, AttachmentItemType.Image), (file.UserFilename, file.Type, photo.Type));
        // Both sides are sorted because Directory.GetFiles gives no order. Equality means Files
        // holds exactly one stored file per attachment and nothing else.
        Assert.Equal(new[] { file.Filename, photo.Filename }.Order(), Directory.GetFiles(Files(session)).Select(Path.GetFileName).Order());

        // The sync pushes each record, then its blob: the server holds the encrypted file byte for byte.
        foreach (var item in new[] { file, photo })
        {
            // The push is asynchronous, so the server's JSON is read only once the row is marked
            // synced with no upload pending.
            await WaitForRow(Id(item), row => row.IsSyncedToCloud && !row.NeedsUploadingToCloud);
            var record = session.ServerHolds("attachments")[Id(item)];
            Assert.Equal(item.Filename, (string)record["Filename"]);
            // Blobs are kept per owner: blobs/<OwnerKey>/<Filename> under the server's data
            // folder.
            var blob = Path.Combine(session.ServerData, "blobs", (string)record["OwnerKey"], item.Filename);
            Assert.Equal(File.ReadAllBytes(Path.Combine(Files(session), item.Filename)), File.ReadAllBytes(blob));
        }

        // These bytes are read now because NewDeviceAsync points AppData at a fresh folder, and
        // this copy can no longer be reached after it.
        var sent = File.ReadAllBytes(Path.Combine(Files(session), photo.Filename));
        await AppSession.Do(() => edit.BackCommand.Execute(null));
        await session.WaitForPage<ListPage>();
        await session.NewDeviceAsync();
        // The keys are already on the server, so the new device asks for the existing passcode in
        // a popup instead of onboarding again.
        await session.UnlockAsync(AppSession.Passcode);
        await session.WaitForPage<MainPage>();

        // The other device pulls both through the changes feed; the photo gets its thumbnail and no plain copy stays.
        await WaitForRow(Id(file), row => row is { NeedsDownloadingFromCloud: false });
        // NeedsDownloadingFromCloud: false on a non-null row means the blob has arrived. A missing
        // row fails the pattern, so the wait goes on.
        await WaitForRow(Id(photo), row => row is { NeedsDownloadingFromCloud: false });
        Assert.Equal(sent, File.ReadAllBytes(Path.Combine(Files(session), photo.Filename)));
        // Two files means only the two encrypted blobs are stored, with no decrypted copy left
        // beside them.
        Assert.Equal(2, Directory.GetFiles(Files(session)).Length);
        // session.AppData is now the second device's folder, so this is the thumbnail made on the
        // pull.
        var thumbnail = Path.Combine(session.AppData, "cache", "Pictures", Id(photo) + "_thumb.jpg");
        Assert.True(File.Exists(thumbnail));

        (edit, field) = await OpenPetRecord(session, tileOpensNewRecord: false);
        await AppSession.Until(() => field.Attachments.Count == 2);
        await AppSession.Do(() => field.Attachments[0].ItemTappedCommand.Execute(null));
        // The Share stub writes into outbox, and the folder is created on the first write, so its
        // existence signals the share has happened.
        await AppSession.Until(() => Directory.Exists(Path.Combine(session.AppData, "outbox")));
        // Single() requires exactly one shared item, and its text matching the original shows the
        // shared file was decrypted.
        Assert.Equal("Dr Moss, 12 Elm Row", File.ReadAllText(Directory.GetFiles(Path.Combine(session.AppData, "outbox")).Single()));

        // Deleting asks first; "No" keeps the photo, "Yes" removes it and the sync sends a tombstone.
        var answers = new Queue<bool>(new[] { false, true });
        // The answers are handed out in tap order: false to the first delete prompt, true to the
        // second.
        HostPlatform.AnswerAlert = args => answers.Dequeue();
        try
        {
            await AppSession.Do(() => field.Attachments[1].DeleteItemCommand.Execute(null));
            // Waiting for the queue to shrink makes the second tap come only after the first
            // prompt was answered.
            await AppSession.Until(() => answers.Count == 1);
            await AppSession.Do(() => field.Attachments[1].DeleteItemCommand.Execute(null));
            await AppSession.Until(() => answers.Count == 0);
        }
        finally
        {
            // This is reset so that alerts in later steps or tests get "No" instead of dequeuing
            // from an empty queue.
            HostPlatform.AnswerAlert = args => false;
        }

        await WaitForRow(Id(photo), row => row == null);
        Assert.Equal(file.Filename, field.Attachments.Single().Item.Filename);
        Assert.True((bool)session.ServerHolds("attachments")[Id(photo)]["IsDeleted"]);
        // The changes feed is resolved from the current app's container and read from the server,
        // not from local rows.
        var changes = await AppIocSetup.Container.Resolve<IChangesCloudService>().GetChanges();
        Assert.Contains(changes, change => change.Id == Id(photo) && change.IsDeleted);
        Assert.False(File.Exists(Path.Combine(Files(session), photo.Filename)));
        Assert.False(File.Exists(thumbnail));
    }

    [Fact]
    public async Task APhotoAndAVideoAreShownFromPlainCopiesThatGoWhenTheViewerCloses()
    {
        await using var session = await AppSession.Start();
        await session.OnboardAsync();
        await session.SubscribeAsync();
        var (edit, field) = await OpenPetRecord(session, tileOpensNewRecord: true);
        // The clip holds bytes 0 to 255 repeated, because the byte cast keeps only the low 8 bits
        // (i = 300 gives 44), giving 5000 non-uniform bytes.
        var (picture, clip) = (Jpeg(), Enumerable.Range(0, 5000).Select(i => (byte)i).ToArray());
        Gallery.Enqueue(Write(session, "IMG_2.jpg", picture));
        await AppSession.Do(() => field.AddImageCommand.Execute(null));
        await AppSession.Until(() => field.Attachments.Count == 1);
        Gallery.Enqueue(Write(session, "clip.mp4", clip));
        await AppSession.Do(() => field.AddVideoCommand.Execute(null));
        await AppSession.Until(() => field.Attachments.Count == 2);
        Assert.Equal(AttachmentItemType.Video, field.Attachments[1].Item.Type);
        var stored = Directory.GetFiles(Files(session)).Order().ToArray();
        // Every stored attachment, photo and video alike, is an .aes file.
        Assert.All(stored, name => Assert.EndsWith(".aes", name));

        await AppSession.Do(() => field.Attachments[0].ItemTappedCommand.Execute(null));
        await session.WaitForPage<ImageViewerPage>();
        var image = await AppSession.ViewModel<ImageViewerPageViewModel>();
        await AppSession.Until(() => image.Image != null);
        // The viewer's source is a file whose bytes equal the original picture, so it shows a
        // decrypted copy.
        Assert.Equal(picture, File.ReadAllBytes(((FileImageSource)image.Image).File));
        await AppSession.Do(() => image.BackCommand.Execute(null));
        await session.WaitForPage<EditPage>();
        // After the viewer closes, the Files folder is back to exactly the encrypted files listed
        // before.
        Assert.Equal(stored, Directory.GetFiles(Files(session)).Order());

        await AppSession.Do(() => field.Attachments[1].ItemTappedCommand.Execute(null));
        await session.WaitForPage<VideoViewerPage>();
        var video = await AppSession.ViewModel<VideoViewerPageViewModel>();
        await AppSession.Until(() => video.VideoFile != null);
        Assert.Equal(clip, File.ReadAllBytes(((FileVideoSource)video.VideoFile).File.Replace("file://", "")));
        await AppSession.Do(() => video.BackCommand.Execute(null));
        await session.WaitForPage<EditPage>();
        Assert.Equal(stored, Directory.GetFiles(Files(session)).Order());

        // Two picked PDFs of the same name are both kept, and the preview reads each document.
        var passport = "%PDF-1.4 pet passport"u8.ToArray();
        foreach (var folder in new[] { "home", "vet" })
        {
            // File.WriteAllBytes does not create folders, so each subfolder is made first. The two
            // sources share a file name but not a path.
            Directory.CreateDirectory(Path.Combine(session.AppData, folder));
            PickedFiles.Enqueue(Write(session, Path.Combine(folder, "passport.pdf"), passport));
            await AppSession.Do(() => field.AddFileCommand.Execute(null));
        }

        // A count of four means the second passport.pdf did not replace the first.
        await AppSession.Until(() => field.Attachments.Count == 4);
        await AppSession.Do(() => edit.BackCommand.Execute(null));
        await session.WaitForPage<ListPage>();
        // ListPage's view model is read straight from the shown page to tap Back.
        await AppSession.Do(() => ((ListPageViewModel)AppSession.Shown.BindingContext).BackCommand.Execute(null));
        await session.WaitForPage<MainPage>();

        // The closed form's attachments rotate no more.
        var shown = field.CurrentItem;
        // field still refers to the closed form's view model. The item captured before this
        // 11-second wait must be the same object after it.
        await Task.Delay(11000);
        Assert.Same(shown, field.CurrentItem);
        (_, field) = await OpenPetRecord(session, tileOpensNewRecord: false);
        // Index 3 is the second PDF. Its stream is loaded asynchronously, so the wait covers both
        // the count and the stream.
        await AppSession.Until(() => field.Attachments.Count == 4 && field.Attachments[3].PdfDocumentStream != null);
        var preview = new MemoryStream();
        field.Attachments[3].PdfDocumentStream.CopyTo(preview);
        Assert.Equal(passport, preview.ToArray());
    }

    /// <summary>Opens the Pet tile: with no record it opens a new one; else the list, and the first record in it.</summary>
    private static async Task<(EditPageViewModel, AttachmentsFieldViewModel)> OpenPetRecord(AppSession session, bool tileOpensNewRecord)
    {
        var main = await AppSession.ViewModel<MainPageViewModel>();
        // Single() requires exactly one Pet tile.
        await AppSession.Do(() => main.Tiles.Tiles.Single(t => t.Id == CategoryId.Pet).OpenCommand.Execute(null));
        if (!tileOpensNewRecord)
        {
            await session.WaitForPage<ListPage>();
            var list = await AppSession.ViewModel<ListPageViewModel>();
            // Records is read with ?. because the list may not be loaded yet; the wait lasts until
            // exactly one record is present.
            await AppSession.Until(() => list.Records?.Count == 1);
            await AppSession.Do(() => list.Records[0].OpenCommand.Execute(null));
        }

        await session.WaitForPage<EditPage>();
        var edit = await AppSession.ViewModel<EditPageViewModel>();
        // Fields is read on the main thread, and exactly one attachments field is expected on the
        // form.
        return (edit, await HostPlatform.InvokeAsync(() => edit.Fields.OfType<AttachmentsFieldViewModel>().Single()));
    }

    private static async Task WaitForRow(string id, Func<AttachmentEntity, bool> done)
    {
        // The service is resolved on each call, so after NewDeviceAsync it comes from the new
        // app's container.
        var rows = AppIocSetup.Container.Resolve<ICrudDataService<Attachment, AttachmentEntity>>();
        // done is given null when no row exists. The check is retried every 100 ms for up to 600
        // tries, about 60 seconds, before failing.
        for (var tries = 0; !done(await rows.GetDbItem(id)); tries++)
        {
            Assert.True(tries < 600, $"The row of {id} did not reach the state awaited.");
            await Task.Delay(100);
        }
    }

    /// <summary>
    /// The id is the stored filename up to its first dot, so "k7.aes" gives "k7".
    /// </summary>
    private static string Id(AttachmentItem item) => item.Filename.Split('.')[0];

    /// <summary>
    /// This is FileSystem.AppDataDirectory ("data" under MELRIZO_DATA, which is AppData) plus
    /// Files. It is built on each call, so it follows a device change.
    /// </summary>
    private static string Files(AppSession session) => Path.Combine(session.AppData, "data", "Files");

    /// <summary>
    /// name may include a subfolder, which must already exist under AppData.
    /// </summary>
    private static string Write(AppSession session, string name, byte[] bytes)
    {
        var path = Path.Combine(session.AppData, name);
        File.WriteAllBytes(path, bytes);
        return path;
    }

    private static byte[] Jpeg()
    {
        // The image is a small valid JPEG, 40×30 filled with teal and encoded at quality 90, so
        // its bytes can be compared with what the viewer reads back.
        using var bitmap = new SKBitmap(40, 30);
        bitmap.Erase(SKColors.Teal);
        return bitmap.Encode(SKEncodedImageFormat.Jpeg, 90).ToArray();
    }
}
