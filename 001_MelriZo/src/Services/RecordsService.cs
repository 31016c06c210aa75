/*
 * Stores form records as encrypted JSON in cloud Information items and reads them back per
 * category. CreateRecord builds an unsaved record from a category's field definitions.
 * UpdateRecord encrypts a record and either creates a cloud item or updates one, depending on
 * whether the record has an Id, and DeleteRecord removes the item. Each create, update and delete
 * that reaches the cloud is broadcast through MessagingCenter. Reading refreshes a
 * push-notification tag with the total record count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Com.OneSignal;
using MelriZo.Models.Dtos;
using MelriZo.Models.Enums;
using MelriZo.Models.Interfaces;
using MelriZo.Services.Interfaces;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Xamarin.Forms;
using BelbeLor.Core.Cryptography;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.Data.Models;

namespace MelriZo.Services
{
    public class RecordsService : IRecordsService
    {
        private readonly ICloudDataService<Information> informationCloudDataService;
        private readonly IUserDataService userDataService;
        private readonly ICryptographyService cryptographyService;
        /// <summary>
        /// Total record count last sent as a push tag. It starts at 0, so a user with no records
        /// sends no tag until the count first differs.
        /// </summary>
        private int recordCount;

        public RecordsService(ICloudDataService<Information> informationCloudDataService, IUserDataService userDataService, ICryptographyService cryptographyService)
        {
            this.informationCloudDataService = informationCloudDataService;
            this.userDataService = userDataService;
            this.cryptographyService = cryptographyService;
        }

        /// <summary>
        /// The new record has no Id, so UpdateRecord will create it rather than update it. Each
        /// field copies the category's definition, with IsDefault set and no value.
        /// </summary>
        public Record CreateRecord(ICategory category)
        {
            return new Record
            {
                CategoryId = category.Id,
                Fields = category.Fields.Select(f => 
                    new RecordField 
                    { 
                        IsDefault = true,
                        Role = f.Role,
                        Type = f.Type,
                        FieldNameId = f.FieldNameId,
                        CustomFieldTitle = f.CustomFieldTitle,
                        IsHtml = f.IsHtml
                    })
                    .ToList()
            };
        }

        public async Task DeleteRecord(Record record)
        {
            // A record that was never saved has no Id, so nothing is deleted and no RecordDeleted
            // message is sent.
            if (!string.IsNullOrEmpty(record.Id))
            {
                var item = new Information
                {
                    Id = record.Id
                };
                await informationCloudDataService.Delete(item);
                SendRecordMessage("RecordDeleted", record);
            }
        }

        public async Task<IEnumerable<Record>> GetRecordsAsync(ICategory category)
        {
            // we could use a where clause, but would potentially cause problems 
            // with url escaping... not work it.. future iterations will handle it.
            IEnumerable<Information> response = await informationCloudDataService.GetList();

            // set push notification tag
            if (response.Count() != recordCount)
            {
                // The count covers every item returned across all categories, and the tag is sent
                // only when it changes: going from 12 to 13 items sends it once.
                recordCount = response.Count();
                OneSignal.Current.SendTag("number_of_forms", recordCount.ToString());
            }

            var categoryRecords = new List<Record>();
            // The category Id is narrowed to byte to match the stored CategoryId, the same cast
            // UpdateRecord uses when writing.
            response = response.Where(i => i.CategoryId == (byte)category.Id);
            foreach (var r in response)
            {
                // An item that fails to decrypt or deserialize is reported to crash tracking and
                // left out, so the result can hold fewer records than the category has items.
                try
                {
                    var recordString = cryptographyService.Decrypt(r.EncryptedJson);
                    categoryRecords.Add(JsonConvert.DeserializeObject<Record>(recordString));
                }
                catch(Exception ex)
                {
                    // swallow it
                    Crashes.TrackError(ex);
                }
            }

            return categoryRecords;
        }

        public async Task UpdateRecord(Record record)
        {
            // A record with no Id is created; otherwise its existing cloud item is overwritten. On
            // create, the Id returned by the cloud is written back onto the record, which
            // subscribers then receive with RecordCreated.
            var created = string.IsNullOrEmpty(record.Id);
            var item = new Information
            {
                OwnerKey = userDataService.CurrentUser.Id
            };
            if (created)
            {
                record.Id = item.Id;
            }
            else
            {
                item.Id = record.Id;
            }
            item.CategoryId = (byte)record.CategoryId;
            item.EncryptedJson = cryptographyService.Encrypt(JsonConvert.SerializeObject(record));
            if (created)
            {
                Information createdItem = await informationCloudDataService.Create(item);
                record.Id = createdItem.Id;
            }
            else
            {
                await informationCloudDataService.Update(item);
            }
            SendRecordMessage(created ? "RecordCreated" : "RecordUpdated", record);
        }

        private void SendRecordMessage(string message, Record record)
        {
            // Subscribers need IRecordsService as the sender type and one of the names
            // RecordCreated, RecordUpdated or RecordDeleted to receive these.
            MessagingCenter.Send<IRecordsService, Record>(this, message, record);
        }
    }
}
