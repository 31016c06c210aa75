/*
 * Presents one record as a list row whose title and description come from the record's fields, and
 * whose OpenCommand logs the event and navigates to the edit page for that record. The row keeps
 * itself current by listening for RecordUpdated messages and swapping in the new record when the
 * id matches.
 */
using System;
using System.Linq;
using System.ComponentModel;
using Xamarin.Forms;
using BelbeLor.Core.UI.ViewModels;
using MelriZo.Models.Dtos;
using MelriZo.Models.Interfaces;
using MelriZo.Services.Interfaces;
using MelriZo.UI.Edit;
using MelriZo.Models.Enums;

namespace MelriZo.UI.List 
{
    public class ListRecordViewModel : BaseViewModel
    {
        private Record record;
        public string Id => record.Id;

        private readonly IAppAnalyticsService appAnalyticsService;
        private readonly ICategory category;
        private readonly INavigationService navigationService;
        public CategoryId CategoryId => record.CategoryId;
        public string Title { get; set; }
        public string Description { get; set; }
        public bool HasDescription => !String.IsNullOrEmpty(Description);
        public Command OpenCommand { get; }

        public ListRecordViewModel(INavigationService navigationService, ICategory category, 
                                   Record record,
                                   IAppAnalyticsService appAnalyticsService)
        {
            this.record = record;
            this.appAnalyticsService = appAnalyticsService;
            this.category = category;
            this.navigationService = navigationService;
            this.OpenCommand = new Command(this.OnOpen);

            // Every row receives every RecordUpdated message; OnUpdated ignores the ones for other
            // ids.
            MessagingCenter.Subscribe<IRecordsService,Record>(this, "RecordUpdated", this.OnUpdated);
            this.UpdateFields();
        }

        private void OnOpen()
        {
            this.appAnalyticsService.LogEvent("edit_form","Name",category.Title);
            this.navigationService.Navigate<EditPageViewModel,Record>(record,true);
        }

        private void OnUpdated(IRecordsService recordsService, Record record)
        {
            if (record.Id == this.record.Id)
            {
                // Replaces the held record, so Id, CategoryId and later opens all use the updated
                // copy.
                this.record = record;
                this.UpdateFields();
            }
        }

        private void UpdateFields()
        {
            // Uses the first field with the Title role, falling back to the category title when
            // there is no such field or its value is null or empty. For example, a Title field of
            // "" in category "Visit" shows "Visit".
            string title = record.Fields.FirstOrDefault(f=>f.Role==FieldRole.Title)?.Value ?? category.Title;
            if (String.IsNullOrEmpty(title)) title = category.Title;
            string description = record.Fields.FirstOrDefault(f=>f.Role==FieldRole.SubTitle)?.Value;
            // Notifications fire only on real changes. Title and Description start null, so the
            // constructor's call notifies for any non-null value, and HasDescription is raised
            // with Description because it is derived from it.
            if (this.Title != title) 
            { 
                this.Title = title; 
                OnPropertyChanged(nameof(Title));
            }
            if (this.Description != description) 
            { 
                this.Description = description; 
                OnPropertyChanged(nameof(Description));
                OnPropertyChanged(nameof(HasDescription));
            }
        }
    }
}
