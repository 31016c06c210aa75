/*
 * Drives a page that lists the records of one category (the page parameter), or the merged records
 * of all its child categories, and lets the user open or add one. Each time the page appears,
 * PageAppearing reloads the records from the records service, sorts them by title and recomputes
 * CanAdd. It then acts differently on the first appearance than on later ones. OnAdd picks a
 * target category, either directly or from an action sheet of the children still open to new
 * records, creates a record and navigates to the edit page. Deletions broadcast through
 * MessagingCenter are removed from the loaded list in place.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using BelbeLor.Core.UI.ViewModels;
using MelriZo.Models.Interfaces;
using MelriZo.Services.Interfaces;
using MelriZo.Models.Dtos;
using MelriZo.UI.Edit;
using MelriZo.Resx;

namespace MelriZo.UI.List
{
    public class ListPageViewModel : BasePageViewModel<ICategory>, IPageEventsViewModel 
    {
        private readonly IRecordsService recordsService;
        private readonly INavigationService navigationService;
        private readonly IAudioHelpService audioHelpService;
        private readonly IAppAnalyticsService appAnalyticsService;
        public Command AddCommand { get; }
        public Command BackCommand { get; }
        public bool IsEmpty    => !IsNotEmpty;
        /// <summary>
        /// A null Records counts as empty, because the null-conditional comparison yields false
        /// rather than throwing.
        /// </summary>
        public bool IsNotEmpty => Records?.Count > 0;
        public ObservableCollection<ListRecordViewModel> Records { get; set; }

        /// <summary>
        /// Tells the first PageAppearing apart from later ones; it is set once and never reset.
        /// </summary>
        private bool alreadyLoaded;

        private bool canAdd;
        /// <summary>
        /// Raises a change notification only when the value really changes.
        /// </summary>
        public bool CanAdd 
        {
            get { return canAdd;}
            set 
                { 
                    if (canAdd != value) 
                    { 
                        canAdd = value; 
                        OnPropertyChanged(nameof(CanAdd));
                    }
                }
        }

        public ListPageViewModel(IRecordsService recordsService, 
                                 INavigationService navigationService,
                                 IAudioHelpService audioHelpService,
                                 IAppAnalyticsService appAnalyticsService)
        {
            this.recordsService = recordsService;
            this.navigationService = navigationService;
            this.audioHelpService = audioHelpService;
            this.appAnalyticsService = appAnalyticsService;

            this.AddCommand = new Command(async () => await this.OnAdd());
            this.BackCommand = navigationService.BackCommand;

            // Listens for deletion messages sent with the records service as sender; OnDeleted
            // filters them by category.
            MessagingCenter.Subscribe<IRecordsService,Record>(this, "RecordDeleted", this.OnDeleted);
        }

        /// <summary>
        /// With no children, the parameter itself is the target. Otherwise the user picks a child
        /// title from the action sheet. If no child is available, or the returned text matches no
        /// child title (as after Cancel), category stays null and nothing is logged, created or
        /// opened.
        /// </summary>
        public async Task OnAdd() 
        {
            ICategory category = null;
            if (Parameter.HasChildren)
            {
                var availableCats = this.GetAvailableToAdd();
                if (availableCats.Any())
                { 
                    string selected = await Application.Current.MainPage.DisplayActionSheet(AppResources.SelectFormCategory,
                                                                                             AppResources.Cancel,
                                                                                             null,
                                                                                             availableCats);
                    category = Parameter.Children.SingleOrDefault(c=>c.Title==selected);
                }
            }
            else
            {
                category = Parameter;
            }

            if (category!=null)
            {
                this.appAnalyticsService.LogEvent("add_form","Name",category.Title);
                var record = this.recordsService.CreateRecord(category);
                this.navigationService.Navigate<EditPageViewModel,Record>(record,true);
            }
        }

        /// <summary>
        /// Offers every child that is not single-form, and a single-form child only while no loaded
        /// record carries its id. For example, children A (single-form, already has a record) and B
        /// yield just B. This reads Records, so it needs PageAppearing to have loaded them first.
        /// </summary>
        private string[] GetAvailableToAdd()
        {
            var available = new List<string>();
            foreach (var category in Parameter.Children)
            {
                if (!category.IsSingleForm || Records.All(r=>r.CategoryId!=category.Id))
                {
                    available.Add(category.Title);
                }
            }
            return available.ToArray();
        }

        private void OnDeleted(IRecordsService service, Record record)
        {        
            // Only records whose category id equals the parameter's own id are removed. The
            // collection notifies the view itself, and the empty flags are raised only once the
            // last record is gone.
            if (record.CategoryId == Parameter.Id)
            {
                var remove = this.Records.FirstOrDefault(r=>r.Id==record.Id);
                if (remove != null) this.Records.Remove(remove);
                if (Records.Count==0) 
                {
                    OnPropertyChanged(nameof(IsEmpty));
                    OnPropertyChanged(nameof(IsNotEmpty));
                }
            }
        }
    
        /// <summary>
        /// Rebuilds Records on every appearance so that changes made on other pages show up. The
        /// collection is replaced rather than updated, which is why Records itself is notified.
        /// </summary>
        public async Task PageAppearing()
        {
            if (Parameter.HasChildren)
            {
                await base.ExecuteAsync(async () => {
                    var vms = new List<ListRecordViewModel>();
                    // Loads each child's records in turn and wraps each one with its own child
                    // category, so its title fallback and analytics name refer to that child.
                    foreach(var childCategory in Parameter.Children)
                    {
                        var childRecords = (await recordsService.GetRecordsAsync(childCategory))
                                                .Select(r=>new ListRecordViewModel(navigationService, childCategory,r,appAnalyticsService))
                                                .ToList();
                        vms.AddRange(childRecords);
                    }
                    // Records from all children are merged and sorted together by title, not
                    // grouped by category.
                    this.Records = new ObservableCollection<ListRecordViewModel>(vms.OrderBy(v=>v.Title));
                    OnPropertyChanged(nameof(Records));
                    OnPropertyChanged(nameof(IsEmpty));
                    OnPropertyChanged(nameof(IsNotEmpty));
                },"Please wait...");
            }
            else
            {
                await base.ExecuteAsync(async () => {
                    var vms = (await recordsService.GetRecordsAsync(Parameter))
                                                    .Select(r=>new ListRecordViewModel(navigationService, Parameter,r,appAnalyticsService))
                                                    .ToList();
                    this.Records = new ObservableCollection<ListRecordViewModel>(vms.OrderBy(v=>v.Title));
                    OnPropertyChanged(nameof(Records));
                    OnPropertyChanged(nameof(IsEmpty));
                    OnPropertyChanged(nameof(IsNotEmpty));
                },"Loading category forms...");
            }
            
            // Broadcasts the current category as the message sender once loading has finished.
            MessagingCenter.Send(Parameter, "category-changed");

            // True when there are no children, or when at least one child can still take a record.
            // It is computed after loading because GetAvailableToAdd inspects the fresh Records.
            this.CanAdd = !Parameter.HasChildren || GetAvailableToAdd().Any();

            // On a later appearance, an empty list means the last record was removed elsewhere, so
            // the page navigates back instead of showing nothing.
            if (alreadyLoaded)
            { 
                // Handle the case where records are deleted from details
                if (this.IsEmpty) this.navigationService.Back();
            }
            else
            {
                alreadyLoaded = true;
                // On the first appearance, an empty list goes straight to adding. Otherwise the
                // listing is logged and the page's audio help starts.
                if (this.IsEmpty)
                {
                    // Zero records, add straight away
                    await this.OnAdd();
                }
                else
                {              
                    this.appAnalyticsService.LogEvent("list_forms","Name",Parameter.Title);
                    audioHelpService.AutoPlayPage("List");
                }
            }
            await Task.CompletedTask;
        }

        public async Task PageDisappearing()
        {      
            // Stops any audio help started when the page appeared.
            this.audioHelpService.Stop();
            await Task.CompletedTask;
        }
    }
}
