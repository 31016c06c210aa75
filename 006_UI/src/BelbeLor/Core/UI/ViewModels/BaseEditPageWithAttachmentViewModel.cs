/*
 * Gives edit pages two attachment steps that callers run one after the other. SaveAttachmentLocal
 * writes a photo to file storage and returns the Attachment that describes it.
 * SaveAttachmentToDatabase then creates or updates that record through the attachment data
 * service. Both catch their own errors and show them in a dialog, using the message of an
 * ApplicationException or otherwise a generic one after crash reporting. Neither rethrows, so
 * callers see only a null result or nothing.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Plugin.Media.Abstractions;
using BelbeLor.Core.Data.Entities;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.Data.Models;
using BelbeLor.Core.Extensions;
using BelbeLor.Core.Interfaces;
using BelbeLor.Core.UI.Interfaces;

namespace BelbeLor.Core.UI.ViewModels
{
    public abstract class BaseEditPageWithAttachmentViewModel<T> : BaseEditPageViewModel<T>
    {
        private readonly IFileStorage fileStorage;
        private readonly ICrudDataService<Attachment, AttachmentEntity> attachmentDataService;
        private readonly IDialogService dialogService;

        protected BaseEditPageWithAttachmentViewModel(IFileStorage fileStorage,
                            ICrudDataService<Attachment, AttachmentEntity> attachmentDataService,
                            IDialogService dialogService,
                            INavigationServiceCore navigationService) :
                                base(dialogService, navigationService)
        {
            this.fileStorage = fileStorage;
            this.attachmentDataService = attachmentDataService;
            this.dialogService = dialogService;
        }

        protected async Task<Attachment> SaveAttachmentLocal(MediaFile photo, string associatedId = null)
        {
            try
            {
                // Add Attachment File
                if (photo != null)
                {
                    // For associatedId "42" the id is "attachment-42", so repeated saves for the
                    // same owner reuse one id; without an associatedId each call gets a new
                    // GUID-based id.
                    var attachmentId = "attachment-" + (associatedId ?? Guid.NewGuid().ToString());

                    var filename = photo.GetIdFileName(attachmentId);

                    var attachment = new Attachment()
                    {
                        Id = attachmentId,
                        Filename = filename
                    };

                    // The Attachment is returned only after the file write completes; a null photo
                    // or any caught failure yields null.
                    await fileStorage.SaveApplicationPicture(photo.Path, photo.GetStreamWithImageRotatedForExternalStorage(), filename);
                    return attachment;
                }
            }
            catch (ApplicationException ex)
            {
                await dialogService.ShowMessage(ex.Message, CoreUIResources.ApplicationErrorTitle);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                await dialogService.ShowMessage(CoreUIResources.UnexpctedErrorMessage, CoreUIResources.ApplicationErrorTitle);
            }
            return null;
        }

        /// <summary>
        /// Creates the row when none exists for attachmentId; otherwise the row is updated with the
        /// attachment given.
        /// </summary>
        protected async Task SaveAttachmentToDatabase(string attachmentId, Attachment attachment)
        {
            try
            {
                // The lookup uses the attachmentId parameter rather than attachment.Id, so callers
                // must pass values that refer to the same row for the create-or-update choice to
                // match the record being saved.
                var attachmentDbItem = await this.attachmentDataService.GetDbItem(attachmentId);

                if (attachmentDbItem == null)
                {
                    await this.attachmentDataService.Create(attachment, false);
                }
                else
                {
                    await this.attachmentDataService.Update(attachment, false);
                }
            }
            catch (ApplicationException ex)
            {
                await dialogService.ShowMessage(ex.Message, CoreUIResources.ApplicationErrorTitle);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                await dialogService.ShowMessage(CoreUIResources.UnexpctedErrorMessage, CoreUIResources.ApplicationErrorTitle);
            }
        }
    }
}
