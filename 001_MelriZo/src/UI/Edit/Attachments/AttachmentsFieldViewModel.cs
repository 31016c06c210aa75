/*
 * Manages the attachments of one form field: files are picked, photos and videos are captured,
 * each is saved through the file storage service, recorded with the attachment data service and
 * shown as an item view model in the observable Attachments list. The field's Value holds a JSON
 * list of AttachmentItem. It is rewritten on every add or remove and read back by Load when the
 * list is empty. The same list drives a carousel: CurrentItem advances every 10 seconds on a timer
 * that Load starts and CleanUp stops, and NextAttachment and PreviousAttachment move it by hand. A
 * delete first shows a confirmation dialog, and the rotation pauses until it is answered.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Input;
using MelriZo.Models.Dtos;
using MelriZo.Resx;
using MelriZo.Services.Interfaces;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Plugin.FilePicker;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using BelbeLor.Core.Data.Entities;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.Data.Models;
using BelbeLor.Core.Extensions;
using BelbeLor.Core.Interfaces;
using BelbeLor.Core.UI.ViewModels;
using BelbeLor.Core.UI.Interfaces;

namespace MelriZo.UI.Edit.Attachments
{
    public class AttachmentsFieldViewModel : BaseViewModel, IEditFieldViewModel, ICleanUpViewModel, ILoadViewModel
    {
        public ObservableCollection<AttachmentItemViewModel> Attachments { get; } = new ObservableCollection<AttachmentItemViewModel>();
        
        private readonly ICryptoFileStorage fileStorage;
        private readonly INavigationService navigationService;
        private readonly ICameraService cameraService;
        private readonly ICrudDataService<Attachment, AttachmentEntity> attachmentDataService;
        private readonly IDialogService dialogService;
        /// <summary>
        /// The record field this view model edits; Value reads and writes its Value string
        /// directly.
        /// </summary>
        private readonly RecordField field;
        private readonly IAppAnalyticsService appAnalyticsService;
        private readonly string formTitle;

        /// <summary>
        /// Set while a delete confirmation is open, so RotateAttachment leaves CurrentItem alone
        /// when there are two or more items; cleared once the dialog answers, whether or not the
        /// item was deleted.
        /// </summary>
        private bool pauseAttachmentsRotation;
        
        public AttachmentsFieldViewModel(ICryptoFileStorage fileStorage, INavigationService navigationService, 
            ICameraService cameraService, ICrudDataService<Attachment, AttachmentEntity> attachmentDataService,
            IDialogService dialogService, RecordField field, IAppAnalyticsService appAnalyticsService, string formTitle)
        {
            this.fileStorage = fileStorage;
            this.navigationService = navigationService;
            this.cameraService = cameraService;
            this.attachmentDataService = attachmentDataService;
            this.dialogService = dialogService;
            this.field = field;
            this.appAnalyticsService = appAnalyticsService;
            this.formTitle = formTitle;
            
            // Subscribed before anything is added, so every later add or remove, including those
            // made by Load, goes through SaveField and updates the JSON.
            Attachments.CollectionChanged += Attachments_CollectionChanged;
            
            // OnAddFile is async void, so this command returns at once; the photo and video
            // commands wrap their Task methods in async lambdas instead.
            AddFileCommand = new Command(OnAddFile);
            AddImageCommand = new Command(async () =>
            {
                await OnAddPhoto();
            });
            AddVideoCommand = new Command(async () =>
            {
                await OnAddVideo();
            });
        }
        
        public ICommand AddImageCommand { get; }
        public ICommand AddVideoCommand { get; }
        public ICommand AddFileCommand { get; }
        
        /// <summary>
        /// JSON of the attachment list. The setter writes the field and raises the change only when
        /// the string actually differs.
        /// </summary>
        public string Value
        {
            get => field.Value;
            set
            {
                if (field.Value != value)
                {
                    field.Value = value;
                    OnPropertyChanged(nameof(Value));
                }
            }
        }
        
        private AttachmentItemViewModel currentItem;
        public AttachmentItemViewModel CurrentItem
        {
            get => currentItem;
            set
            {
                if (value != currentItem)
                {
                    currentItem = value;
                    OnPropertyChanged(nameof(CurrentItem));
                }
            }
        }
        
        public bool HasAttachments => Attachments.Count > 0;

        private async void OnAddFile()
        {
            // A null result means the picker was closed without a choice, and nothing is stored or
            // logged.
            var fileData = await CrossFilePicker.Current.PickFile();
            if (fileData == null) return;
            
            await ExecuteAsync(async () =>
            {
                // The GUID-based id gives every attachment its own stored name. For example,
                // picking "report.pdf" saves under "attachment-<guid>.pdf", and the original name
                // is kept only in UserFilename.
                var resourceId = $"attachment-{Guid.NewGuid().ToString()}";
                
                var fileInfo = new FileInfo(fileData.FileName);
                var filename = $"{resourceId}{fileInfo.Extension}";
                var eventProperties = new Dictionary<string, string>
                {
                    { "Name", formTitle },
                    { "FileType", fileInfo.Extension }
                };
                appAnalyticsService.LogEvent("form_attachment_add_file", eventProperties);
                
                // Filename is whatever the storage service returns for the saved stream, not the
                // name built above. That returned name is what the item and the JSON keep.
                var newAttachment = new Attachment()
                {
                    Id = resourceId,
                    Filename = await fileStorage.SaveApplicationFile(fileData.GetStream(), filename),
                    UserFilename = fileData.FileName
                };

                await attachmentDataService.Create(newAttachment, false);
                
                var item = new AttachmentItem {
                    Filename = newAttachment.Filename,
                    UserFilename = newAttachment.UserFilename,
                    Type = GetFileType(newAttachment.UserFilename)
                };
                
                var attachmentItemViewModel = new AttachmentItemViewModel(
                    item,
                    fileStorage,
                    navigationService,
                    ConfirmDeleteAttachment);
                
                await attachmentItemViewModel.Load();
                
                // The add is posted to the main thread. CollectionChanged then fires there, which
                // saves the field and updates HasAttachments.
                Device.BeginInvokeOnMainThread(() =>
                {
                    Attachments.Add(attachmentItemViewModel);
                });
            }, "Adding file...", true, null);
        }

        /// <summary>
        /// Only the extension decides the type. For example, "Clip.MOV" becomes Video and
        /// "notes.txt" falls through to File.
        /// </summary>
        private AttachmentItemType GetFileType(string filename)
        {
            // The comparison ignores case, so ".JPG" and ".jpeg" are images too.
            filename = filename.ToLowerInvariant();
            if (filename.EndsWith(".png") || filename.EndsWith(".jpg") || filename.EndsWith(".jpeg"))
            {
                return AttachmentItemType.Image;
            }

            if (filename.EndsWith(".mov") || filename.EndsWith(".mp4") || filename.EndsWith(".m4v"))
            {
                return AttachmentItemType.Video;
            }
            
            return AttachmentItemType.File;
        }

        private async Task OnAddVideo()
        {
            // A null result means capture was cancelled, and the whole add is skipped.
            MediaFile video = await cameraService.GetVideo("Add Video");
            
            if (video != null)
            {
                await ExecuteAsync(async () =>
                {
                    var eventProperties = new Dictionary<string, string>
                    {
                        { "Name", formTitle }
                    };
                    appAnalyticsService.LogEvent("form_attachment_add_video", eventProperties);
                    
                    // For camera media the stored filename doubles as UserFilename, because the
                    // capture has no name of its own.
                    var filename = await SaveMediaFile(video, true);
                    var item = new AttachmentItem {
                        Filename = filename,
                        UserFilename = filename,
                        Type = AttachmentItemType.Video
                    };
                    
                    var attachmentItemViewModel = new AttachmentItemViewModel(
                        item,
                        fileStorage,
                        navigationService,
                        ConfirmDeleteAttachment);
                    
                    await attachmentItemViewModel.Load();
                    
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Attachments.Add(attachmentItemViewModel);
                    });
                }, "Adding video...", true, null);
            }
        }

        private async Task OnAddPhoto()
        {
            MediaFile photo = await cameraService.GetPhoto("Add Photo");
            
            if (photo != null)
            {
                await ExecuteAsync(async () =>
                {
                    var eventProperties = new Dictionary<string, string>
                    {
                        { "Name", formTitle }
                    };
                    appAnalyticsService.LogEvent("form_attachment_add_photo", eventProperties);
                    
                    var filename = await SaveMediaFile(photo, false);
                    var item = new AttachmentItem {
                        Filename = filename,
                        UserFilename = filename,
                        Type = AttachmentItemType.Image
                    };
                    
                    var attachmentItemViewModel = new AttachmentItemViewModel(
                        item,
                        fileStorage,
                        navigationService,
                        ConfirmDeleteAttachment);
                    
                    await attachmentItemViewModel.Load();
                    
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Attachments.Add(attachmentItemViewModel);
                    });
                }, "Adding photo...", true, null);
            }
        }
        
        /// <summary>
        /// Saves a captured photo or video under a new "attachment-&lt;guid&gt;" id and creates the
        /// attachment record with that id. It returns the name the storage service chose, or null
        /// for a null media file. Videos are saved from the raw stream. Photos go through
        /// SaveApplicationPicture with the stream that MediaFile rotates for external storage.
        /// </summary>
        protected async Task<string> SaveMediaFile(MediaFile mediaFile, bool isVideo)
        {
            if (mediaFile != null)
            {
                var resourceId = $"attachment-{Guid.NewGuid()}";
                
                var filename = mediaFile.GetIdFileName(resourceId);
                
                Attachment newAttachment = new Attachment
                {
                    Id = resourceId,
                };
                
                if (isVideo)
                {
                    newAttachment.Filename = await fileStorage.SaveApplicationFile(mediaFile.GetStream(), filename);
                }
                else
                {
                    newAttachment.Filename = await fileStorage.SaveApplicationPicture(mediaFile.Path,
                        mediaFile.GetStreamWithImageRotatedForExternalStorage(), filename);
                }

                await attachmentDataService.Create(newAttachment, false);

                return newAttachment.Filename;
            }

            return null;
        }

        /// <summary>
        /// Picks the dialog text by type: the file message is the default, a video replaces it, and
        /// an image replaces it again. The deletion itself runs only in the dialog's callback on a
        /// yes answer.
        /// </summary>
        private async Task ConfirmDeleteAttachment(AttachmentItemViewModel item)
        {
            pauseAttachmentsRotation = true;
            
            var deleteMessage = AppResources.DeleteFileAttachmentMessage;
            
            if (item.IsVideo)
            {
                deleteMessage = AppResources.DeleteVideoAttachmentMessage;
            }

            if (item.IsImage)
            {
                deleteMessage = AppResources.DeletePictureAttachmentMessage;
            }

            await dialogService.ShowConfirmation(deleteMessage, AppResources.DeleteAttachmentTitle,
                AppResources.ConfirmYesButton, AppResources.ConfirmNoButton, async (bool response) =>
                {
                    if (response)
                    {
                        await DeleteAttachment(item);
                    }

                    pauseAttachmentsRotation = false;
                });
        }

        /// <summary>
        /// Logs a general delete event plus one for the item's type. An unknown type throws before
        /// the item is removed, so the list and the data store stay unchanged.
        /// </summary>
        private async Task DeleteAttachment(AttachmentItemViewModel item)
        {
            await ExecuteAsync(async () =>
            {
                appAnalyticsService.LogEvent("form_attachment_delete", "Form", formTitle);

                switch (item.Item.Type)
                {
                    case AttachmentItemType.Image:
                        appAnalyticsService.LogEvent("form_attachment_delete_photo", "Form", formTitle);
                        break;
                    case AttachmentItemType.Video:
                        appAnalyticsService.LogEvent("form_attachment_delete_video", "Form", formTitle);
                        break;
                    case AttachmentItemType.File:
                        appAnalyticsService.LogEvent("form_attachment_delete_file", "Form", formTitle);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                
                // Removing the item triggers CollectionChanged, which rewrites the JSON without it
                // even if the record lookup below finds nothing.
                Device.BeginInvokeOnMainThread(() =>
                {
                    Attachments.Remove(item);
                });

                // The record id is recovered by stripping the extension of the decrypted name plus
                // ".aes" from the stored filename. For example, "attachment-x.png.aes" with a
                // decrypted ".png" gives the key "attachment-x". No record is deleted when the
                // lookup returns null.
                var fileInfo = new FileInfo(fileStorage.GetDecryptedFilename(item.Item.Filename));
                var attachment = await attachmentDataService.Get(item.Item.Filename.Replace($"{fileInfo.Extension}.aes", ""));

                if (attachment != null)
                {
                    await attachmentDataService.Delete(attachment);
                }
                
            }, "Deleting attachment...", true, AppResources.DeleteInformationError);
        }

        public async Task DeleteAllAttachments()
        {
            // Iterates a snapshot, because each DeleteAttachment removes its item from
            // Attachments.
            foreach (var item in Attachments.ToArray())
            {
                await DeleteAttachment(item);
            }
        }

        /// <summary>
        /// HasAttachments and the rotation are queued to the main thread. SaveField runs at once on
        /// the calling thread, so Value reflects the change before the UI updates.
        /// </summary>
        private void Attachments_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                OnPropertyChanged(nameof(HasAttachments));
                RotateAttachment();
            });
            
            SaveField();
        }
        
        /// <summary>
        /// Serializes the underlying AttachmentItem of every view model in list order, which is the
        /// form Load reads back.
        /// </summary>
        private void SaveField()
        {
            var attachmentsItem = new List<AttachmentItem>();

            foreach (var item in this.Attachments)
            {
                attachmentsItem.Add(item.Item);
            }

            Value = JsonConvert.SerializeObject(attachmentsItem);
        }

        /// <summary>
        /// True while a rotation timer is running; it keeps StartRotateTimer from starting a second
        /// one.
        /// </summary>
        private bool timerStarted;

        /// <summary>
        /// Generation counter for the timer. CleanUp increments it, and a timer whose captured
        /// value no longer matches stops on its next tick.
        /// </summary>
        private int timerRun;

        /// <summary>
        /// Position of CurrentItem in Attachments. It can fall out of range after a removal, and
        /// RotateAttachment corrects it.
        /// </summary>
        private int currentItemIndex;

        /// <summary>
        /// Wraps to the start. With three items, index 2 becomes 3 and then 0.
        /// </summary>
        public void NextAttachment()
        {
            currentItemIndex++;

            if (currentItemIndex >= Attachments.Count)
            {
                currentItemIndex = 0;
            }
            
            RotateAttachment();
        }

        /// <summary>
        /// Wraps to the end. With three items, index 0 becomes -1 and then 2. With an empty list it
        /// stays at -1 until RotateAttachment resets it to 0.
        /// </summary>
        public void PreviousAttachment()
        {
            currentItemIndex--;
            
            if (currentItemIndex < 0)
            {
                currentItemIndex = Attachments.Count - 1;
            }
            
            RotateAttachment();
        }

        private void RotateAttachment()
        {
            // Runs on the main thread because it sets CurrentItem, which the UI binds to.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    if (Attachments.Count > 1 && !pauseAttachmentsRotation)
                    {
                        // After a removal, currentItemIndex can point past the end, so it wraps here.
                        currentItemIndex %= Attachments.Count;
                        CurrentItem = Attachments[currentItemIndex];
                    }

                    // A single item is shown even while rotation is paused, so it stays visible
                    // when the only other item has been deleted.
                    if (Attachments.Count == 1)
                    {
                        currentItemIndex = 0;
                        CurrentItem = Attachments[currentItemIndex];
                    }

                    // An empty list clears CurrentItem and resets the index so the next add starts
                    // at the first item.
                    if (Attachments.Count == 0)
                    {
                        currentItemIndex = 0;
                        CurrentItem = null;
                    }
                }
                catch (InvalidOperationException e)
                {
                    Console.WriteLine(e);
                }
                catch (Exception e)
                {
                    Crashes.TrackError(e);
                }
            });
        }
        
        public void CleanUp()
        {
            // The rotation stops with the page; the next Load starts it again.
            timerStarted = false;
            timerRun++;
            foreach (var item in Attachments)
            {
                // Each item releases its own resources. They are reloaded by the else branch of
                // Load, because the list itself is kept.
                item.CleanUp();
            }
        }

        public async Task Load()
        {
            // Items are rebuilt from the stored JSON only when the list is empty. Otherwise the
            // existing view models just reload their content, for example after CleanUp.
            if (Attachments.Count == 0 && !string.IsNullOrEmpty(Value))
            {
                // The list is deserialized once, before the loop. Each Add below rewrites
                // field.Value through SaveField, so after Load the stored JSON holds only the
                // deduplicated items.
                var attachmentItems = JsonConvert.DeserializeObject<List<AttachmentItem>>(field.Value);

                HashSet<string> uniqueList = new HashSet<string>();

                foreach (var attachmentsItem in attachmentItems)
                {
                    // Stored entries with the same Filename are collapsed so that the first
                    // occurrence wins. Every attachment gets a generated filename, so picked
                    // files with the same original name are all kept.
                    if (!uniqueList.Contains(attachmentsItem.Filename))
                    {
                        var attachmentItemViewModel = new AttachmentItemViewModel(
                            attachmentsItem,
                            fileStorage,
                            navigationService,
                            ConfirmDeleteAttachment);

                        // Added before its content loads, so the item appears in the list right
                        // away. Adding it at this point also triggers SaveField for each item.
                        Attachments.Add(attachmentItemViewModel);

                        await attachmentItemViewModel.Load();

                        uniqueList.Add(attachmentsItem.Filename);
                    }
                }
            }
            else
            {
                foreach (var attachment in Attachments)
                {
                    await attachment.Load();
                }
            }

            // Runs on both branches, and again after CleanUp has cleared timerStarted.
            StartRotateTimer();
        }

        private void StartRotateTimer()
        {
            // Load can run many times, but only one 10-second timer runs at a time. The callback
            // repeats until CleanUp ends its run.
            if (!timerStarted)
            {
                timerStarted = true;
                // Captures the current generation; a later CleanUp makes it stale and ends this
                // timer.
                var run = timerRun;
                
                Device.StartTimer(TimeSpan.FromSeconds(10),
                    () =>
                    {
                        if (run != timerRun)
                        {
                            // Returning false tells Device.StartTimer to stop calling the
                            // callback.
                            return false;
                        }

                        NextAttachment();
                        return true;
                    });
            }
        }
    }
}
