/*
 * Runs one cloud synchronisation pass for attachments and agent records. It can pull changed items
 * from the change feed into the local database and push unsynced attachment rows to the cloud, and
 * it always finishes by moving attachment files to or from blob storage. RunSync is the only
 * public entry. It holds processingMutex for the whole pass, so passes on one instance run one at
 * a time, and it sends "cloud-sync-compeleted" when the pass ends, which callers use to learn it
 * has finished. Pull applies items oldest first and saves a timestamp after each one. Push and
 * file transfer handle items in parallel, up to maxParallelism at once. An error on one item is
 * tracked and that item is skipped, so the rest still run.
 */
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using BelbeLor.Core.Data.Entities;
using Xamarin.Essentials;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.Data.Models;
using BelbeLor.Core.Interfaces;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Linq;
using System.Threading;
using System.IO;
using Dasync.Collections;
using Nito.AsyncEx;

namespace BelbeLor.Core.Data.Services
{
    public class CloudSyncDataService : ICloudSyncDataService
    {
        readonly ICloudDataService<Attachment> attachmentCloudDataService;
        readonly ICrudDataService<Attachment, AttachmentEntity> attachmentDataService;
        readonly IAgentCloudDataService agentDataService;
        readonly IAttachmentBlobCloudService attachmentBlobCloudService;
        readonly IFileStorage fileStorage;
        readonly ICoreAppSettings appSettings;
        readonly IChangesCloudService changesCloudService;
        readonly IUserDataService userDataService;

        /// <summary>
        /// Ids of attachment rows not yet synced to the cloud, filled by LoadPendingSyncIds and
        /// emptied by the push workers. Workers remove ids under a lock because HashSet is not safe
        /// for concurrent writes.
        /// </summary>
        readonly HashSet<string> itemsToProcess = new HashSet<string>();
        /// <summary>
        /// Held across all of RunSync, so a second call on this instance waits for the running pass
        /// to finish rather than running alongside it.
        /// </summary>
        readonly AsyncLock processingMutex = new AsyncLock();
        /// <summary>
        /// Number of items handled at once by the push loop and the attachment transfer loop: 2 on
        /// Android, 3 on other platforms.
        /// </summary>
        readonly int maxParallelism;

        public CloudSyncDataService(
            ICloudDataService<Attachment> attachmentCloudDataService, 
            ICrudDataService<Attachment, AttachmentEntity> attachmentDataService,
            IAgentCloudDataService agentDataService,
            IAttachmentBlobCloudService attachmentBlobCloudService,
            IFileStorage fileStorage,
            ICoreAppSettings appSettings,
            IChangesCloudService changesCloudService,
            IUserDataService userDataService)
        {
            this.attachmentCloudDataService = attachmentCloudDataService;
            this.attachmentDataService = attachmentDataService;
            this.agentDataService = agentDataService;
            this.attachmentBlobCloudService = attachmentBlobCloudService;
            this.fileStorage = fileStorage;
            this.appSettings = appSettings;
            this.changesCloudService = changesCloudService;
            this.userDataService = userDataService;

            maxParallelism = DeviceInfo.Platform == DevicePlatform.Android ? 2 : 3;
        }

        /// <summary>
        /// Steps run in a fixed order: an optional 2 second wait, pull, push, then the attachment
        /// file transfer, which runs on every pass whatever the flags. Cancellation ends the pass
        /// quietly; if the OperationCanceledException carries an inner exception, that inner
        /// exception is tracked.
        /// </summary>
        public async Task RunSync(bool pushToCloud, bool pullFromCloud, bool delay, CancellationToken token)
        {
            using (await processingMutex.LockAsync())
            {
                try
                {
                    // StartNew with an async lambda returns a Task<Task>; Unwrap makes this await
                    // last until the sync ends, so the lock is held for the whole pass. The lambda
                    // is always started, so the message in its finally block is always sent.
                    await Task.Factory.StartNew(async () =>
                    {
                        try
                        {
                            if (delay)
                            {
                                // The wait honours the token, so a cancel during it throws and
                                // skips every step below, while the finally block still sends the
                                // completion message.
                                await Task.Delay(2000, token);
                            }

                            if (pullFromCloud)
                            {
                                await PullChangesFromCloud(token);
                            }

                            if (pushToCloud)
                            {
                                await PushChangesToCloud(token);
                            }

                            // Runs even when both flags are false, so rows already marked for
                            // upload or download are handled on every pass.
                            await ProcessAttachments(token);
                        }
                        catch (OperationCanceledException e)
                        {
                            // Ignore cancelleds, tracking exceptions for tracking
                            if (e.InnerException != null)
                            {
                                Crashes.TrackError(e.InnerException);
                            }
                        }
                        catch(Exception e)
                        {
                            Crashes.TrackError(e);
                        }
                        finally
                        {
                            // The sender is cast to the interface because MessagingCenter matches
                            // subscribers by sender type, and listeners subscribe with
                            // ICloudSyncDataService.
                            MessagingCenter.Send(this as ICloudSyncDataService, "cloud-sync-compeleted");
                        }
                    }, CancellationToken.None).Unwrap().ConfigureAwait(false);
                }
                catch (OperationCanceledException e)
                {
                    // Ignore cancelleds, tracking exceptions for tracking
                    if(e.InnerException != null)
                    {
                        Crashes.TrackError(e.InnerException);
                    }
                }
                catch (Exception e)
                {
                    Crashes.TrackError(e);
                }
            }
        }

        /// <summary>
        /// Fetches the change list and applies each item by the prefix of its Id. "agent-"
        /// refreshes the stored agent name and sends "cloud-agent-synced", "attachment-" goes to
        /// ProcessChangedAttachmentFromCloud, and any other prefix throws and is tracked with its
        /// Id. Cancellation is checked between items, so a cancel stops the loop after the current
        /// item, not in the middle of one.
        /// </summary>
        async Task PullChangesFromCloud(CancellationToken token)
        {
            var changedItems = await changesCloudService.GetChanges();

            // Apply data items by timestamp so database is consistent after applying all changes, even if application exits or canceled.
            changedItems = changedItems.OrderBy(i => i.Timestamp).ToList();

            foreach (var changedItem in changedItems)
            {
                if(token.IsCancellationRequested)
                {
                    return;
                }

                try
                {
                    if (changedItem.Id.StartsWith("agent-"))
                    {
                        await UpdateLocalAgentInfo(changedItem.Id);
                        MessagingCenter.Send(changedItem.Id, "cloud-agent-synced");
                    }
                    else if (changedItem.Id.StartsWith("attachment-"))
                    {
                        await ProcessChangedAttachmentFromCloud(changedItem, attachmentDataService, attachmentCloudDataService);
                    }
                    else
                    {
                        throw new InvalidOperationException("Unexpected type processing changed data items.");
                    }

                    // Save progress so that if application shuts down before receiving all items, we don't
                    // have to pull across again.
                    if (changedItem.OwnerKey.StartsWith("agent-"))
                    {
                        // The timestamp advanced depends on OwnerKey, not Id. For example, an
                        // attachment whose OwnerKey starts with "agent-" advances
                        // LastAgentPullTimestamp, and all other owners advance LastPullTimestamp.
                        appSettings.LastAgentPullTimestamp = changedItem.Timestamp;
                    }
                    else
                    {
                        appSettings.LastPullTimestamp = changedItem.Timestamp;
                    }
                }
                catch (Exception e)
                {
                    Crashes.TrackError(e, new Dictionary<string, string> { { "Id", changedItem.Id } });
                }
            }
        }

        /// <summary>
        /// A deleted change removes the local file and row if the row exists. Otherwise a missing
        /// row is fetched from the cloud and created, and an existing row is refreshed only when
        /// the change is newer. "cloud-attachment-synced" is sent for every change that is not a
        /// delete, even when nothing local changed.
        /// </summary>
        async Task ProcessChangedAttachmentFromCloud(ModelBase changedItem,
                                                             ICrudDataService<Attachment, AttachmentEntity> localDataService, ICloudDataService<Attachment> cloudDataService)
        {
            var item = await localDataService.GetDbItem(changedItem.Id);
            if (changedItem.IsDeleted)
            {
                // Remove from local DB
                if (item != null)
                {
                    var itemData = JsonConvert.DeserializeObject<Attachment>(item.Json);
                    await TypeSpecificDeleteProcessing(itemData);
                    await localDataService.DeleteDbItem(item);
                }
            }
            else
            {
                // No local copy yet, so the full record is fetched from the cloud using the
                // change's Id and OwnerKey.
                if (item == null)
                {
                    // Get item from remote (specify PartitionKey/OwnerKey)
                    var data = await cloudDataService.Get(changedItem.Id, changedItem.OwnerKey);
                    await localDataService.Create(data, true);
                }
                else
                {
                    var itemData = JsonConvert.DeserializeObject<Attachment>(item.Json);
                    // Only a strictly newer cloud version replaces the local one. For example,
                    // local Timestamp 10 with change 12 refreshes the row, while 12 with 12 leaves
                    // it untouched.
                    if (itemData.Timestamp < changedItem.Timestamp)
                    {
                        // Files have same Id (hash of content) , so delete local copy, and replace with new version
                        fileStorage.DeletePicture(itemData.Filename);

                        // Get item from remote  (specify PartitionKey/OwnerKey)
                        var data = await cloudDataService.Get(changedItem.Id, changedItem.OwnerKey);
                        await localDataService.Update(data, true);
                    }
                }

                MessagingCenter.Send(changedItem.Id, "cloud-attachment-synced");
            }
        }

        /// <summary>
        /// The set is cleared first, so ids left from an earlier pass do not carry over. Only
        /// attachment rows with IsSyncedToCloud false are loaded.
        /// </summary>
        async Task LoadPendingSyncIds()
        {
            // Only interested in Attachments
            itemsToProcess.Clear();
            var pendingAttachments = (await attachmentDataService.GetDbEntities(i => !i.IsSyncedToCloud))
                .Select(i => i.Id);

            itemsToProcess.UnionWith(pendingAttachments);
        }

        async Task PushChangesToCloud(CancellationToken token)
        {
            await LoadPendingSyncIds();

            // A snapshot array is iterated because workers remove ids from the set while the loop
            // is running.
            var itemsToProcessArray = itemsToProcess.ToArray();

            // Local to this push, this lock guards only the removals from itemsToProcess in the
            // finally block.
            var pushMutex = new AsyncLock();
            // Parallel loop
            await itemsToProcessArray.ParallelForEachAsync(async (id) =>
            {
                try
                {
                        if (id.StartsWith("attachment-"))
                    {
                        var item = await attachmentDataService.GetDbItem(id);
                        // These flags are stored only when PushChangedItemToCloud writes the row
                        // back after a successful cloud call. ProcessAttachments, which runs later
                        // in the same pass, then uploads the file.
                        item.NeedsUploadingToCloud = true;
                        item.NeedsDownloadingFromCloud = false;
                        await PushChangedItemToCloud<Attachment, AttachmentEntity>(item, attachmentCloudDataService, attachmentDataService);
                    }
                    else
                    {
                        throw new InvalidOperationException("Only should be uploading attachments.");
                    }
                }
                catch (Exception e)
                {
                    Crashes.TrackError(e);
                }
                finally
                {
                    // We multithread so locking
                    using (await pushMutex.LockAsync())
                    {
                        // Each id leaves the set whether its push succeeded or failed.
                        itemsToProcess.Remove(id);
                    }
                }
            }, maxParallelism, token);
        }

        /// <summary>
        /// Returns at once when the connection rule forbids transfers. Rows flagged for upload or
        /// download are handled in parallel, and upload wins when both flags are set. An upload
        /// needs the local file; if the file is missing, the row is deleted. A download replaces
        /// the local file, and on success clears the flag, resets DownloadAttempts, makes a
        /// thumbnail and checks for agent or sponsor logos.
        /// </summary>
        async Task ProcessAttachments(CancellationToken token)
        {
            // If on cell network and cell download is turned off, then just return
            if (!CanConnectionTransferAttachments)
            {
                return;
            }

            var pendingAttachments = (await attachmentDataService.GetDbEntities(i => i.NeedsUploadingToCloud || i.NeedsDownloadingFromCloud))
                .Select(i => i.Id);
            // The HashSet drops duplicate ids, so no row is handled twice at the same time.
            var pendingIds = new HashSet<string>(pendingAttachments.ToList());


            var attachmentIds = pendingIds.ToArray();

            // Parallel loop
            await attachmentIds.ParallelForEachAsync(async (id) =>
            {
                try
                {
                    var dbItem = await attachmentDataService.GetDbItem(id);
                    var item = JsonConvert.DeserializeObject<Attachment>(dbItem.Json);

                    if (dbItem.NeedsUploadingToCloud)
                    {
                        var cloudUpdated = false;
                        var uploadFileName = fileStorage.GetAttachmentFilePath(item.Filename);
                        if (File.Exists(uploadFileName))
                        {

                            using (var stream = fileStorage.GetFileStream(uploadFileName))
                            {
                                var uploadItem = await attachmentBlobCloudService.UploadAttachment(item.Filename, stream, item.OwnerKey);
                                // Success means the blob service returned the same file name. A
                                // null result or a different name counts as a failure and is
                                // tracked with its error text.
                                if (uploadItem?.FileName == item.Filename)
                                {
                                    cloudUpdated = true;
                                }
                                else
                                {
                                    var errorMessage = $"Uploading attachment error ID: {id} and owner {item.OwnerKey}\n\n"
                                        + (uploadItem?.ErrorMessage ?? "Unknown error occured uploading attachment to cloud") ;
                                    var ex = new ApplicationException(errorMessage);
                                    Crashes.TrackError(ex, new Dictionary<string, string> { { "Filename", item.Filename } });

                                }
                            }

                            // Only mark the item as uploaded if the cloud save was successful, otherwise retry on a later run.
                            dbItem.NeedsUploadingToCloud = !cloudUpdated;
                            await attachmentDataService.UpdateDbItem(dbItem, true);
                        }
                        else
                        {
                            // Local file not found
                            await attachmentDataService.DeleteDbItem(dbItem);
                        }
                    }
                    else if (dbItem.NeedsDownloadingFromCloud)
                    {
                        var downloadFileName = fileStorage.GetAttachmentFilePath(item.Filename);

                        // Any existing file at the path is deleted before the download stream is
                        // opened.
                        fileStorage.DeleteFile(downloadFileName);
                        bool success;
                        using (var stream = fileStorage.GetFileStream(downloadFileName, true))
                        {
                            success = await attachmentBlobCloudService.DownloadAttachment(dbItem.Id, stream, item.OwnerKey);
                        }

                        if (success)
                        {
                            dbItem.NeedsDownloadingFromCloud = false;
                            dbItem.DownloadAttempts = 0;

                            // Need to generate thumbnail
                            await fileStorage.GeneratedPictureThumbnail(item.Filename);
                            await CheckForAgentSponsorLogo(item.Filename);

                            MessagingCenter.Send(dbItem.Id, "cloud-attachment-synced");
                        }
                        else
                        {
                            dbItem.DownloadAttempts++;
                        }

                        // Failed downloads are retried on later passes. For example, a fifth
                        // failure takes DownloadAttempts from 4 to 5 and the row is deleted. A
                        // success resets the count to 0, so the row is kept.
                        if (dbItem.DownloadAttempts >= 5)
                        {
                            await attachmentDataService.DeleteDbItem(dbItem);
                        }
                        else
                        {
                            await attachmentDataService.UpdateDbItem(dbItem, true);
                        }
                    }
                }
                catch (Exception e)
                {
                    Crashes.TrackError(e);
                }
            }, maxParallelism, token);
        }

        /// <summary>
        /// Compares the downloaded file name with the photo names of the current user's registered
        /// agent and sponsor, using a substring match, and saves it as the matching logo. Both can
        /// match the same file. Only the sponsor case sends "sponsor-logo-updated".
        /// </summary>
        async Task CheckForAgentSponsorLogo(string fileName)
        {
            if(userDataService.CurrentUser.RegisteredAgent?.PhotoFileName != null)
            {
                if (fileName.Contains(userDataService.CurrentUser.RegisteredAgent?.PhotoFileName))
                {
                    await fileStorage.SaveAgentLogo(fileName);
                }
            }
            if (userDataService.CurrentUser.RegisteredSponsor?.PhotoFileName != null)
            {
                if (fileName.Contains(userDataService.CurrentUser.RegisteredSponsor?.PhotoFileName))
                {
                    await fileStorage.SaveSponsorLogo(fileName);
                    MessagingCenter.Send(fileName, "sponsor-logo-updated");
                }
            }
        }

        /// <summary>
        /// IsNew decides between a cloud Create and an Update, and the returned item replaces the
        /// stored Json. A row marked deleted is cleaned up and removed only after the cloud call
        /// succeeds. Any other row is marked not new and synced, then saved. A null dbItem does
        /// nothing.
        /// </summary>
        async Task PushChangedItemToCloud<T, TE>(TE dbItem, ICloudDataService<T> cloudDataService, ICrudDataService<T, TE> dataService) where T : ModelBase
                                                                                                                                    where TE : EntityBase, new()
        {
            if (dbItem != null)
            {
                var item = JsonConvert.DeserializeObject<T>(dbItem.Json);
                if (dbItem.IsNew)
                {
                    item = await cloudDataService.Create(item);
                }
                else
                {
                    item = await cloudDataService.Update(item);
                }

                // A send that got no answer leaves the row as it was, to be sent on a later pass.
                if (item == null)
                {
                    return;
                }

                // Update db without triggering automatic changed calculation
                dbItem.Json = JsonConvert.SerializeObject(item);

                if (dbItem.IsDeleted)
                {
                    await TypeSpecificDeleteProcessing(item);
                    await dataService.DeleteDbItem(dbItem);
                }
                else
                {
                    dbItem.IsNew = false;
                    dbItem.IsSyncedToCloud = true;
                    await dataService.UpdateDbItem(dbItem, false);
                }
            }
        }

        /// <summary>
        /// Only Attachment models have cleanup. For any other ModelBase type this method does
        /// nothing.
        /// </summary>
        private async Task TypeSpecificDeleteProcessing<T>(T item) where T : ModelBase
        {
            // Add any clean up to data item, such as deleting child data items etc.
            if (typeof(T) == typeof(Attachment))
            {
                if (item is Attachment attachment)
                {
                    await DeleteLocalAttachment(attachment.Id);
                }
            }
        }

        /// <summary>
        /// Normalises the id before lookup. Without the prefix, "abc" becomes "attachment-abc".
        /// With the prefix, "attachment-abc.jpg" has its ".jpg" removed, giving "attachment-abc".
        /// Only the stored picture file is deleted here; the database row is left to the caller.
        /// </summary>
        private async Task DeleteLocalAttachment(string attachmentId)
        {
            if(!attachmentId.StartsWith("attachment-"))
            {
                attachmentId = "attachment-" + attachmentId;
            }
            else
            {
                // ID may have been mangled by fileser with an extension like <id>.jpg, so remove any.
                var fileInfo = new FileInfo(attachmentId);
                if(!string.IsNullOrEmpty(fileInfo.Extension))
                {
                    attachmentId = attachmentId.Replace(fileInfo.Extension, "");
                }
            }
            var attachment = await attachmentDataService.Get(attachmentId);
            if (attachment != null)
            {
                fileStorage.DeletePicture(attachment.Filename);
            }
        }

        /// <summary>
        /// Transfers are allowed when the Wi-Fi-only setting is off, or when it is on and an
        /// Ethernet or WiFi profile is present. For example, with the setting on and only a
        /// cellular profile, this returns false and ProcessAttachments skips all transfers.
        /// </summary>
        bool CanConnectionTransferAttachments
        {
            get
            {
                var connectionProfiles = Connectivity.ConnectionProfiles.ToArray();
                var connectedToWifi = connectionProfiles.Contains(ConnectionProfile.Ethernet)
                    || connectionProfiles.Contains(ConnectionProfile.WiFi);

                return !appSettings.EnableAttachmentsOnWifi || (appSettings.EnableAttachmentsOnWifi && connectedToWifi);
            }
        }

        /// <summary>
        /// Acts only when the changed agent is the current user's registered agent. Other agent ids
        /// are ignored, and if the cloud returns no agent, the stored name stays as it was.
        /// </summary>
        async Task UpdateLocalAgentInfo(string agentId)
        {
            if (userDataService.CurrentUser.RegisteredAgent?.Id == agentId)
            {
                var agent = await agentDataService.Get(agentId);
                if (agent != null)
                {
                    appSettings.AgentName = agent.Name;
                }
            }
        }
    }
}
