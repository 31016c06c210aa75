/*
 * Runs records through the app from end to end. A record is created, read on a second device,
 * edited and deleted. A sub-category form is reopened, an unsaved new form is discarded, and a
 * tile is tried without a subscription. Records, categories and help are printed to PDF. Each test
 * acts through view-model commands and waits for pages. Results are checked in the server's stored
 * records and in words read from the generated PDFs. The private helpers at the end share the
 * steps: they open forms, answer alerts, walk the shown page's element tree and drive the print
 * and PDF viewer pages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using BelbeLor.Core;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.Data.Models;
using MelriZo.Host;
using MelriZo.Models.Enums;
using MelriZo.UI.ActionBar;
using MelriZo.UI.Edit;
using MelriZo.UI.Edit.Attachments;
using MelriZo.UI.Edit.List;
using MelriZo.UI.Edit.Views;
using MelriZo.UI.Edit.YesNo;
using MelriZo.UI.List;
using MelriZo.UI.Main;
using MelriZo.UI.PdfViewer;
using MelriZo.UI.PrintOptions;
using MelriZo.UI.Tiles;
using Newtonsoft.Json.Linq;
using Plugin.Media;
using SkiaSharp;
using Syncfusion.XForms.RichTextEditor;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;
using Xamarin.Forms;

namespace App.Tests;

public class RecordsTests
{
    [Fact]
    public async Task ANewRecordIsSavedEncryptedReadBackEditedAndDeletedAndItsTileCountsIt()
    {
        await using var session = await AppSession.Start();
        await session.OnboardAsync();
        await session.SubscribeAsync();
        var main = await AppSession.ViewModel<MainPageViewModel>();
        // Single throws unless the main page shows exactly one Pet tile.
        var pet = Tile(main, CategoryId.Pet);

        // The list is empty, so it opens a new form at once.
        var edit = await Open(session, pet.OpenCommand);
        await AppSession.Do(() =>
        {
            // Entry picks fields by position, so indexes 0, 1 and 5 depend on the Pet form's field
            // order.
            Entry(edit, 0).Value = "Rex";
            Entry(edit, 1).Value = "Dr. Paws";
            // Setting yes with sub text on the only yes/no field stores it as JSON, seen later as
            // {"IsYes":true,"SubFieldText":"Held by the bank"}.
            var trust = edit.Fields.OfType<YesNoFieldViewModel>().Single();
            trust.IsYesEnabled = true;
            trust.SubFieldText = "Held by the bank";
            Entry(edit, 5).Value = "Walk him twice a day";
            // AddFieldCommand appends a custom field. The tile counting one record before the form
            // is left shows that the record is already saved while the form is open.
            edit.AddFieldCommand.Execute(null);
        });
        await AppSession.Until(() => pet.Count == 1);
        await AppSession.Do(() =>
        {
            // The appended custom field is the eighth field, index 7.
            Entry(edit, 7).Value = "Chip 981-000";
            edit.BackCommand.Execute(null);
        });
        await session.WaitForPage<ListPage>();
        // The server's stored JSON must not contain the plain name.
        var json = (string)Records(session).Single()["EncryptedJson"];
        Assert.DoesNotContain("Rex", json);

        // Another phone of the same user reads the record from the server.
        await session.NewDeviceAsync();
        await session.UnlockAsync(AppSession.Passcode);
        await session.WaitForPage<MainPage>();
        main = await AppSession.ViewModel<MainPageViewModel>();
        pet = Tile(main, CategoryId.Pet);
        // The count on the new device arrives only after the data loads, so it is awaited rather
        // than read at once.
        await AppSession.Until(() => pet.Count == 1);
        await AppSession.Do(() => pet.OpenCommand.Execute(null));
        await session.WaitForPage<ListPage>();
        var list = await AppSession.ViewModel<ListPageViewModel>();
        // Records stays null until loaded, hence the null-conditional count.
        await AppSession.Until(() => list.Records?.Count == 1);
        Assert.Equal("Rex", list.Records[0].Title);
        Assert.Null(list.ErrorMessage);

        // The records cache answers unfiltered lists only, and a record it does not hold is fetched.
        var records = AppIocSetup.Container.Resolve<ICloudDataService<Information>>();
        // A filtered search must go past the cache; the search text "none" matches nothing here.
        Assert.Empty(await records.GetList(new Dictionary<string, string> { ["searchText"] = "none" }));
        var id = (string)Records(session).Single()["Id"];
        // After the cache is cleared, Get must fetch the record by its Id.
        await ((ICachedDataService)records).ClearCache();
        Assert.Equal(id, (await records.Get(id)).Id);

        // Deleting a custom field that holds a value asks first.
        edit = await Open(session, list.Records[0].OpenCommand);
        // The field values in order: the two names, two empty fields, the yes/no JSON, the note,
        // an empty field and the custom field, eight in all.
        Assert.Equal(new[] { "Rex", "Dr. Paws", null, null, "{\"IsYes\":true,\"SubFieldText\":\"Held by the bank\"}", "Walk him twice a day", null, "Chip 981-000" },
            edit.Parameter.Fields.Select(f => f.Value));
        await Accepting(async () =>
        {
            await AppSession.Do(() =>
            {
                Entry(edit, 0).Value = "Rex II";
                // Deleting a custom field that holds a value raises an alert, which Accepting
                // answers yes. The field count then drops from 8 to 7.
                Entry(edit, 7).DeleteCommand.Execute(null);
            });
            await AppSession.Until(() => edit.Parameter.Fields.Count == 7);
        });
        await AppSession.Do(() => edit.BackCommand.Execute(null));
        // Leaving the form saves the rename, which shows up as the list row's title.
        await AppSession.Until(() => list.Records[0].Title == "Rex II");

        // An edit made just before deleting does not bring the record back.
        edit = await Open(session, list.Records[0].OpenCommand);
        Assert.Equal(7, edit.Fields.Count);
        await Accepting(async () =>
        {
            await AppSession.Do(() =>
            {
                Entry(edit, 1).Value = "Dr. Who";
                // The delete runs right after an edit in the same UI-thread call.
                edit.DeleteCommand.Execute(null);
            });
            await session.WaitForPage<MainPage>();
        });

        // The delay gives any late save time to reach the server. The record must stay deleted,
        // and its stored JSON must differ from the first save.
        await Task.Delay(500);
        var stored = session.ServerHolds("information").Properties().Single().Value;
        Assert.True((bool)stored["IsDeleted"]);
        Assert.NotEqual(json, (string)stored["EncryptedJson"]);
        // The tile count falls back to 0 once its only record is deleted.
        Assert.Equal(0, pet.Count);
    }

    [Fact]
    public async Task ASubCategoryTileOpensItsSingleFormAgainAndANewFormDeletedUnsavedIsNeverStored()
    {
        await using var session = await AppSession.Start();
        await session.OnboardAsync();
        await session.SubscribeAsync();
        var main = await AppSession.ViewModel<MainPageViewModel>();
        var funeral = Tile(main, CategoryId.Funeral);
        await AppSession.Do(() => funeral.OpenCommand.Execute(null));
        await session.WaitForPage<TilesPage>();
        var tiles = await AppSession.ViewModel<TilesPageViewModel>();
        Assert.Equal("Funeral", tiles.Title);
        // Funeral opens a page of its sub-category tiles in this order, ending with Cemetery.
        Assert.Equal(new[] { CategoryId.FuneralDetails, CategoryId.FuneralInstructions, CategoryId.FuneralPallBearers, CategoryId.FuneralObituary, CategoryId.Cemetery },
            tiles.Tiles.Tiles.Select(t => t.Id));

        var edit = await Open(session, tiles.Tiles.Tiles.First().OpenCommand);
        var service = edit.Fields.OfType<ListFieldViewModel>().First();
        var savings = edit.Fields.OfType<YesNoFieldViewModel>().First();
        await AppSession.Do(() =>
        {
            // This picks the fifth list option, then turns yes on, fills the sub text and turns
            // yes off. Turning yes off empties the sub text, which is stored as
            // {"IsYes":false,"SubFieldText":""}.
            service.Value = service.ListOptions[4];
            savings.IsYesEnabled = true;
            savings.SubFieldText = "First Bank";
            savings.IsYesEnabled = false;
            edit.BackCommand.Execute(null);
        });
        await session.WaitForPage<TilesPage>();
        // Both the sub-category tile and its Funeral parent count the one saved record.
        await AppSession.Until(() => tiles.Tiles.Tiles.First().Count == 1 && funeral.Count == 1);

        var again = await Open(session, tiles.Tiles.Tiles.First().OpenCommand);
        // Reopening the tile opens the same record, with the same Id, instead of a new form.
        Assert.Equal(edit.Parameter.Id, again.Parameter.Id);
        Assert.Equal(service.ListOptions[4], again.Fields.OfType<ListFieldViewModel>().First().Value);
        Assert.Equal("{\"IsYes\":false,\"SubFieldText\":\"\"}", again.Fields.OfType<YesNoFieldViewModel>().First().Value);
        await AppSession.Do(() => again.BackCommand.Execute(null));
        await session.WaitForPage<TilesPage>();

        edit = await Open(session, tiles.Tiles.Tiles.Single(t => t.Id == CategoryId.FuneralInstructions).OpenCommand);
        await Accepting(async () =>
        {
            await AppSession.Do(() =>
            {
                Entry(edit, 0).Value = "Light makeup";
                // A new form is typed in and then deleted before it is ever left.
                edit.DeleteCommand.Execute(null);
            });
            await session.WaitForPage<TilesPage>();
        });

        await Task.Delay(500);
        // After the delay, only the details record exists on the server; the deleted new form was
        // never stored.
        Assert.Single(Records(session));
    }

    [Fact]
    public async Task ATileOfAUserWithoutASubscriptionOpensNoForm()
    {
        await using var session = await AppSession.Start();
        await session.OnboardAsync();
        // Going back from the purchase page without buying leaves the user with no subscription.
        await AppSession.Do(() => ((MelriZo.UI.InAppPurchase.InAppPurchasePageViewModel)AppSession.Shown.BindingContext).BackCommand.Execute(null));
        await session.WaitForPage<MainPage>();
        var main = await AppSession.ViewModel<MainPageViewModel>();
        var pet = Tile(main, CategoryId.Pet);

        await AppSession.Do(() => pet.OpenCommand.Execute(null));

        // Opening a tile raises the expired-preview alert, and the app stays on the main page
        // without opening a form.
        await AppSession.Until(() => session.Alerts.Any(a => a.StartsWith("Preview Has Expired: Your preview time has expired!")));
        await session.WaitForPage<MainPage>();
    }

    [Fact]
    public async Task ARecordACategoryAndEveryCategoryPrintToPdfsThatShareAndTheHelpPdfsOpen()
    {
        await using var session = await AppSession.Start();
        await session.OnboardAsync();
        await session.SubscribeAsync();
        var main = await AppSession.ViewModel<MainPageViewModel>();
        var passwords = Tile(main, CategoryId.Passwords);
        var edit = await Open(session, passwords.OpenCommand);
        await AppSession.Do(() =>
        {
            Entry(edit, 0).Value = "example.org";
            Entry(edit, 3).Value = "s3cret-Pass";
        });

        // The eye shows the password; the clipboard button copies it.
        var password = await Find<EditFieldPasswordView>();
        // The password view's tappable grids are taken in tree order: the first toggles visibility
        // and the second copies the password.
        var buttons = await HostPlatform.InvokeAsync(() => Tree(password).OfType<Grid>().Where(g => g.GestureRecognizers.Count > 0).ToArray());
        var entry = await HostPlatform.InvokeAsync(() => Tree(password).OfType<Entry>().Single());
        Assert.True(entry.IsPassword);
        await Tap(buttons[0]);
        Assert.False(entry.IsPassword);
        await Tap(buttons[1]);
        Assert.Equal("s3cret-Pass", Xamarin.Essentials.Clipboard.Text);

        var photos = edit.Fields.OfType<AttachmentsFieldViewModel>().Single();
        // A 40 by 30 JPEG is written to app data and queued as the next file the media picker
        // returns.
        var photo = Path.Combine(session.AppData, "IMG_3.jpg");
        using (var bitmap = new SKBitmap(40, 30))
        {
            File.WriteAllBytes(photo, bitmap.Encode(SKEncodedImageFormat.Jpeg, 90).ToArray());
        }

        ((MediaImplementation)CrossMedia.Current).PickedFiles.Enqueue(photo);
        await AppSession.Do(() => photos.AddImageCommand.Execute(null));
        await AppSession.Until(() => photos.Attachments.Count == 1);

        // Printing the record saves it first and prints its password and its photo, leaving no plain copy of the photo.
        var actions = await Find<ActionBarView>();
        await AppSession.Do(() => actions.ViewModel.PrintCommand.Execute(null));
        var pdf = await ReadPdf(session);
        // Exactly one server record after printing shows that the print saved the form first.
        Assert.Single(Records(session));
        Assert.Equal("Passwords Website or Device example.org Password s3cret-Pass", Text(pdf));
        using (var document = PdfDocument.Open(pdf.Pdf))
        {
            // The photo is drawn in the PDF at a rounded width of 350 points.
            Assert.Contains(document.GetPage(1).GetImages(), image => Math.Round(image.Bounds.Width) == 350);
        }

        // Every file stored under data/Files ends in .aes, so no plain copy of the photo is left
        // there.
        Assert.All(Directory.GetFiles(Path.Combine(session.AppData, "data", "Files")), file => Assert.EndsWith(".aes", file));
        // The heading's font size is kept to compare with a second print of the same record.
        var heading = pdf.Words[0].Letters[0].PointSize;
        await AppSession.Do(() => pdf.Viewer.ShareCommand.Execute(null));
        var shared = Directory.GetFiles(Path.Combine(session.AppData, "outbox"), "*-share-Document.pdf").Single();
        // Sharing writes the same PDF bytes into the outbox under a name ending in
        // -share-Document.pdf.
        Assert.Equal(pdf.Pdf, File.ReadAllBytes(shared));
        pdf = await Back<EditPage>(session, pdf, () => actions.ViewModel.PrintCommand.Execute(null));
        // Printing the record again, after going back, gives a heading of the same size.
        Assert.Equal(heading, pdf.Words[0].Letters[0].PointSize);
        pdf = await Back<EditPage>(session, pdf, () => actions.ViewModel.HelpCommand.Execute(null));
        Assert.Equal("Help with forms", Text(pdf));
        // Called without an action, Back only returns to the edit page and reads no PDF.
        await Back<EditPage>(session, pdf);
        await AppSession.Do(() => edit.BackCommand.Execute(null));
        await session.WaitForPage<ListPage>();
        await AppSession.Do(() => ((ListPageViewModel)AppSession.Shown.BindingContext).BackCommand.Execute(null));
        await session.WaitForPage<MainPage>();

        // The letter to loved ones is a rich text form of its own tile among the last instructions.
        var last = Tile(main, CategoryId.LastInstructions);
        await AppSession.Do(() => last.OpenCommand.Execute(null));
        await session.WaitForPage<TilesPage>();
        var tiles = await AppSession.ViewModel<TilesPageViewModel>();
        var lovedOnes = tiles.Tiles.Tiles.Single(t => t.Id == CategoryId.LovedOnes);
        edit = await Open(session, lovedOnes.OpenCommand);
        var letter = await Find<SfRichTextEditor>();
        Assert.Equal("To my loved ones,", letter.Text);

        // Left untouched, the default letter is not stored.
        await AppSession.Do(() => edit.BackCommand.Execute(null));
        await session.WaitForPage<TilesPage>();
        await Task.Delay(500);
        // The untouched default letter adds nothing: the tile still counts 0 and only the
        // passwords record is on the server.
        Assert.Equal(0, lovedOnes.Count);
        Assert.Single(Records(session));
        edit = await Open(session, lovedOnes.OpenCommand);
        letter = await Find<SfRichTextEditor>();
        await AppSession.Do(() =>
        {
            // The letter is set as HTML; the PDF shows the &amp; entity as a plain ampersand.
            letter.Text = "<p>Dear all,</p><p>be kind &amp; brave.</p>";
            edit.BackCommand.Execute(null);
        });
        await session.WaitForPage<TilesPage>();

        // From a category only its records print; passwords only when chosen.
        pdf = await Print(session, options => { });
        // Printed from the tiles page, only the Loved Ones record appears.
        Assert.Equal("Loved Ones Dear all, be kind & brave.", Text(pdf));
        await Back<TilesPage>(session, pdf);
        await AppSession.Do(() => tiles.BackCommand.Execute(null));
        await session.WaitForPage<MainPage>();
        pdf = await Print(session, options => { });
        // From the main page every category prints, and the passwords record shows without its
        // password.
        Assert.Equal("Last Instructions Loved Ones Dear all, be kind & brave. Passwords Website or Device example.org", Text(pdf));
        await Back<MainPage>(session, pdf);
        // With IncludePasswords set, the password itself is printed.
        pdf = await Print(session, options => options.IncludePasswords = true);
        Assert.Contains("s3cret-Pass", Text(pdf));
        pdf = await Back<MainPage>(session, pdf, () => main.HelpCommand.Execute(null));
        Assert.Equal("Help", Text(pdf));
    }

    /// <summary>
    /// A field at that index that is not an EditFieldViewModel makes the cast throw.
    /// </summary>
    private static EditFieldViewModel Entry(EditPageViewModel edit, int index) => (EditFieldViewModel)edit.Fields[index];

    /// <summary>Does what the user does, answering yes to the alerts it raises.</summary>
    private static async Task Accepting(Func<Task> action)
    {
        // The finally block restores the no answer even when the action throws, so later alerts
        // are declined again.
        HostPlatform.AnswerAlert = args => true;
        try
        {
            await action();
        }
        finally
        {
            HostPlatform.AnswerAlert = args => false;
        }
    }

    /// <summary>
    /// Only records whose IsDeleted is false are kept; the cast to bool throws if a record has no
    /// IsDeleted value.
    /// </summary>
    private static JObject[] Records(AppSession session) =>
        session.ServerHolds("information").Properties().Select(p => (JObject)p.Value).Where(r => !(bool)r["IsDeleted"]).ToArray();

    /// <summary>
    /// This works both for a command that opens a new form and for one that opens an existing
    /// record, since each ends on an EditPage.
    /// </summary>
    private static async Task<EditPageViewModel> Open(AppSession session, System.Windows.Input.ICommand command)
    {
        await AppSession.Do(() => command.Execute(null));
        await session.WaitForPage<EditPage>();
        return await AppSession.ViewModel<EditPageViewModel>();
    }

    /// <summary>
    /// Depth-first and pre-order: each element comes before its logical children.
    /// </summary>
    private static IEnumerable<Element> Tree(Element element) => ((IElementController)element).LogicalChildren.SelectMany(Tree).Prepend(element);

    /// <summary>
    /// Find runs on the UI thread and takes the first match in tree order; it throws if the shown
    /// page holds none.
    /// </summary>
    private static Task<T> Find<T>() => HostPlatform.InvokeAsync(() => Tree(AppSession.Shown).OfType<T>().First());

    /// <summary>
    /// Only the view's first gesture recognizer is fired, and it must be a TapGestureRecognizer.
    /// </summary>
    private static Task Tap(View view) => AppSession.Do(() => ((TapGestureRecognizer)view.GestureRecognizers[0]).SendTapped(view));

    /// <summary>Waits for the PDF viewer to load its document and reads the document's words.</summary>
    private static async Task<(PdfViewerPageViewModel Viewer, byte[] Pdf, Word[] Words)> ReadPdf(AppSession session)
    {
        await session.WaitForPage<PdfViewerPage>();
        var viewer = await AppSession.ViewModel<PdfViewerPageViewModel>();
        // Waiting for either a stream or an error lets a failed load fail the assertion below
        // instead of waiting forever.
        await AppSession.Until(() => viewer.PdfDocumentStream != null || viewer.ErrorMessage != null);
        Assert.Null(viewer.ErrorMessage);
        // The viewer's stream is taken to be a MemoryStream so that its whole buffer can be
        // copied.
        var pdf = ((MemoryStream)viewer.PdfDocumentStream).ToArray();
        using var document = PdfDocument.Open(pdf);
        // Words come from every page, in page order.
        return (viewer, pdf, document.GetPages().SelectMany(p => p.GetWords()).ToArray());
    }

    /// <summary>
    /// Words are joined with single spaces, so line breaks and layout collapse into the plain
    /// strings that the assertions compare.
    /// </summary>
    private static string Text((PdfViewerPageViewModel, byte[], Word[] Words) pdf) => string.Join(" ", pdf.Words.Select(w => w.Text));

    /// <summary>Goes back from the PDF viewer to the page before it, then does there what is given and reads the PDF it opens.</summary>
    private static async Task<(PdfViewerPageViewModel Viewer, byte[] Pdf, Word[] Words)> Back<TPage>(AppSession session, (PdfViewerPageViewModel Viewer, byte[], Word[]) pdf, Action then = null)
        where TPage : Xamarin.Forms.Page
    {
        await AppSession.Do(() => pdf.Viewer.BackCommand.Execute(null));
        await session.WaitForPage<TPage>();
        if (then == null)
        {
            // Without an action no PDF is opened; the default tuple's fields are null, and callers
            // leave it unused.
            return default;
        }

        await AppSession.Do(then);
        return await ReadPdf(session);
    }

    private static TileViewModel Tile(MainPageViewModel main, CategoryId id) => main.Tiles.Tiles.Single(t => t.Id == id);

    /// <summary>Taps print on the page shown, sets the options in the popup and taps OK.</summary>
    private static async Task<(PdfViewerPageViewModel Viewer, byte[] Pdf, Word[] Words)> Print(AppSession session, Action<PrintOptionsPageViewModel> choose)
    {
        var actions = await Find<ActionBarView>();
        await AppSession.Do(() => actions.ViewModel.PrintCommand.Execute(null));
        await session.WaitForPage<PrintOptionsPage>();
        var options = await AppSession.ViewModel<PrintOptionsPageViewModel>();
        await AppSession.Do(() =>
        {
            // The options are set before OK in the same UI-thread call, so the print reads them as
            // chosen.
            choose(options);
            options.OkCommand.Execute(null);
        });
        return await ReadPdf(session);
    }
}
