/*
 * Builds a fixed tree of categories once, in the constructor, and indexes every node of it by id.
 * Each category is either a group of child tiles or a form with an ordered list of typed fields.
 * Only the record counts change afterwards. UpdateCount rebuilds them from the user's stored
 * items, and between calls the RecordCreated and RecordDeleted messages move them along the path
 * from a record's category up to the root, each change announced with a CountChanged message.
 * Lists handed to callers are filtered level by level through the app settings, while lookup by id
 * ignores them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelriZo.Models;
using MelriZo.Models.Dtos;
using MelriZo.Models.Enums;
using MelriZo.Models.Interfaces;
using MelriZo.Services.Interfaces;
using Xamarin.Forms;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.Data.Models;
using static MelriZo.Resx.FieldResources;
using F = MelriZo.Models.Enums.FieldNameId;
using Category = MelriZo.Models.Category;

namespace MelriZo.Services
{
    /// <summary>
    /// Holds the tree of categories with the fields of their forms, built once, and the number of
    /// records in each. The Financial category and the Pro forms are listed only while their
    /// settings are on; GetCategory finds every category whatever the settings.
    /// </summary>
    public class CategoriesService : ICategoriesService, ICachedDataService
    {
        /// <summary>
        /// Read on each call to IsListed, not copied into the tree, so toggling a setting needs no
        /// rebuild.
        /// </summary>
        private readonly IAppSettings appSettings;
        /// <summary>
        /// The source of the stored items that UpdateCount counts; nothing else in this class reads
        /// it.
        /// </summary>
        private readonly ICloudDataService<Information> informationCloudDataService;
        /// <summary>
        /// The top-level categories only, in the order BuildCategories gives them; UpdateCount and
        /// the unfiltered root list both start here.
        /// </summary>
        private readonly Category[] categories;
        /// <summary>
        /// Every node of the tree, including shared-form children and hidden Pro forms, keyed by
        /// id; GetCategory and ChangeCount look up through it, so both reach categories at any
        /// depth.
        /// </summary>
        private readonly Dictionary<CategoryId, Category> categoriesById;

        /// <summary>
        /// The steps run in order: the dictionary needs the finished tree, and the subscriptions
        /// come last so ChangeCount only runs once the dictionary exists. Counts are not read here,
        /// so a caller must await UpdateCount or ClearCache before they mean anything.
        /// </summary>
        public CategoriesService(IAppSettings appSettings, ICloudDataService<Information> informationCloudDataService)
        {
            this.appSettings = appSettings;
            this.informationCloudDataService = informationCloudDataService;
            // BuildCategories is static and creates new objects on each call, so every instance of
            // the service holds its own tree.
            categories = BuildCategories();
            // ToDictionary throws if an id were placed twice.
            categoriesById = Flatten(categories).ToDictionary(c => c.Id);

            // Keeps the counts in step with records added or deleted after the last UpdateCount.
            MessagingCenter.Subscribe<IRecordsService, Record>(this, "RecordCreated", (sender, record) => ChangeCount(record.CategoryId, 1));
            // Both handlers pass only the record's CategoryId, so a record whose id is not in the
            // tree changes nothing; MessagingCenter delivers these only for senders of type
            // IRecordsService.
            MessagingCenter.Subscribe<IRecordsService, Record>(this, "RecordDeleted", (sender, record) => ChangeCount(record.CategoryId, -1));
        }

        #region Public Members
        /// <summary>
        /// Counts the user's records of each category by the plain category id of the stored
        /// items, so nothing is decrypted. A parent's count includes its children's.
        /// </summary>
        public async Task UpdateCount()
        {
            // A null list is read as no records, so every count becomes zero and is announced; an
            // exception from GetList reaches the caller before any count is touched.
            var items = await informationCloudDataService.GetList() ?? new List<Information>();
            // Each top-level call sets the whole subtree beneath it, so these eleven calls reach
            // every node, listed or hidden.
            foreach (var category in categories)
            {
                SetCount(category, items);
            }
        }

        public ICategory GetCategory(CategoryId id)
        {
            // TryGetValue leaves the out value null when the id is missing, so an unknown id
            // returns null rather than throwing; hidden categories are found too, since the
            // dictionary holds all of them.
            categoriesById.TryGetValue(id, out var category);
            return category;
        }

        /// <summary>
        /// The settings are read on each call, so a changed setting shows at the next call.
        /// </summary>
        public IEnumerable<ICategory> GetCategories(ICategory parent = null)
        {
            // Only the asked level is filtered: a hidden group is dropped from its parent's list,
            // but passing that group itself as parent still returns its children. ToArray applies
            // the settings now, so the result does not shift if a setting is toggled while the
            // caller holds it.
            return (parent == null ? categories : parent.Children).Where(IsListed).ToArray();
        }

        /// <summary>
        /// The counts are the only data kept from the server; the tree comes from the app itself
        /// and stays, so the counts are read again.
        /// </summary>
        public Task ClearCache()
        {
            // Returns UpdateCount's task, so awaiting it waits for the new counts and sees any
            // failure of the read.
            return UpdateCount();
        }
        #endregion

        #region Counts
        /// <summary>
        /// Returns the total so the caller, UpdateCount or the parent's own loop, can add it.
        /// Example: with 2 records stored under Contact itself, 3 under ContactBusiness and 1 under
        /// ContactAttorney, each child gets its own number and Contact gets 2 + 3 + 1 = 6. Hidden
        /// categories are counted as well, so a parent's total includes the records of Pro forms
        /// that are not listed.
        /// </summary>
        private int SetCount(Category category, IList<Information> items)
        {
            // The stored id is compared with the byte value of the category id; the whole list is
            // scanned once per node.
            var count = items.Count(i => i.CategoryId == (byte)category.Id);
            // A category without a children array counts as a leaf, which ends the recursion
            // there.
            foreach (var child in category.Children ?? new Category[0])
            {
                count += SetCount(child, items);
            }
            category.Count = count;
            // Stored and announced for every node on every run, even when the number is unchanged;
            // children are announced before their parent.
            SendCountChanged(category);
            // The parent's loop adds this to its own scan result before storing its total.
            return count;
        }

        /// <summary>
        /// Keeps the sums SetCount builds by moving the record's category and each ancestor by the
        /// same amount. Example: a RecordDeleted for a FinancialInsuranceLife record lowers
        /// FinancialInsuranceLife, FinancialInsurance and Financial by one each, with one
        /// CountChanged message per step, innermost first.
        /// </summary>
        private void ChangeCount(CategoryId id, int change)
        {
            // An unknown id leaves the category null, so the loop below does not run.
            categoriesById.TryGetValue(id, out var category);
            // The walk follows the Parent links of the tree, not the dictionary, and ends at a
            // node whose Parent is null.
            for (; category != null; category = category.Parent)
            {
                category.Count += change;
                SendCountChanged(category);
            }
        }

        private void SendCountChanged(ICategory category)
        {
            // Subscribers must listen under the name CountChanged with ICategoriesService as
            // sender type and ICategory as argument, or they receive nothing.
            MessagingCenter.Send<ICategoriesService, ICategory>(this, "CountChanged", category);
        }

        /// <summary>
        /// Decides whether one category appears in GetCategories; any id not named in the switch
        /// stays listed.
        /// </summary>
        private bool IsListed(ICategory category)
        {
            switch (category.Id)
            {
                // Financial is hidden as a whole here, and its Pro forms below also need their own
                // setting, so a caller walking down from the top list reaches them only with both
                // settings on.
                case CategoryId.Financial:
                    return appSettings.EnableDetailedFinancials;
                // The attorney setting covers the DocumentsPowerOfAttorneyPro shared form with its
                // four children and the DocumentsWillLivingWillTrustPro group with its three
                // forms; naming the children too keeps them out even when their group is passed as
                // parent.
                case CategoryId.GeneralPowerOfAttorneyPro:
                case CategoryId.DurablePowerOfAttorneyPro:
                case CategoryId.LimitedPowerOfAttorneyPro:
                case CategoryId.SpringingDurablePowerOfAttorneyPro:
                case CategoryId.DocumentsPowerOfAttorneyPro:
                case CategoryId.DocumentsWillLivingWillTrustPro:
                case CategoryId.DocumentsLivingWillPro:
                case CategoryId.DocumentsLivingTrustPro:
                case CategoryId.DocumentsWillPro:
                    return appSettings.EnableAttorneyProForms;
                // These eight Pro forms sit among the older insurance and mortgage forms, which
                // stay listed whatever this setting is.
                case CategoryId.FinancialInsuranceDisabilityPro:
                case CategoryId.FinancialInsuranceAutoPro:
                case CategoryId.FinancialInsuranceHomePro:
                case CategoryId.FinancialInsuranceRentalPro:
                case CategoryId.FinancialInsuranceLandlordPro:
                case CategoryId.FinancialInsuranceLifePro:
                case CategoryId.FinancialDebtsIOweMortgagePro:
                case CategoryId.FinancialInsuranceOfficePro:
                    return appSettings.EnableInsuranceProForms;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Depth-first, each parent before its own children, with a missing children array treated
        /// as none; the sequence is lazy and is walked once, by the constructor.
        /// </summary>
        private static IEnumerable<Category> Flatten(IEnumerable<Category> list)
        {
            return list.SelectMany(c => new[] { c }.Concat(Flatten(c.Children ?? new Category[0])));
        }
        #endregion

        #region Tree
        /// <summary>
        /// Each level keeps the order of the CategoryId values. A child takes the image of its
        /// top-level category.
        /// </summary>
        private static Category[] BuildCategories()
        {
            // One constant per top-level category, given again to every call inside that branch,
            // so nested groups such as FinancialInsurance or DocumentsWillLivingWillTrustPro take
            // the image of Financial or Documents.
            const string pet = "Pet", gifts = "Gifts", contact = "Contact", funeral = "Funeral",
                documents = "Documents", business = "Business", financial = "Financial",
                lastInstructions = "LastInstructions", onlineAccounts = "OnlineAccounts", misc = "Misc",
                passwords = "Passwords";

            // The array holds the eleven top-level categories. Every CategoryId may appear only
            // once in the whole tree, shared-form children included. In each call the F values are
            // listed in the order the fields are kept, after the title and before the attachments.
            return new[]
            {
                Form(CategoryId.Pet, pet, F.NameOfPet, F.Veterinarian, F.VeterinarianPhone, F.VeterinarianAddress, F.PetTrust, F.Instructions),
                Form(CategoryId.Gifts, gifts, F.DescriptionOfGiftProperty, F.LocationOfGiftProperty, F.RecipientOfGiftProperty, F.Relationship),
                SharedForm(CategoryId.Contact, contact, true,
                    Fields(CategoryId.Contact, F.Name, F.Company, F.Address, F.City, F.State, F.Zip, F.Phone, F.Email, F.Description),
                    CategoryId.ContactBusiness, CategoryId.ContactAccountant, CategoryId.ContactAttorney, CategoryId.ContactExecutor,
                    CategoryId.ContactFamilyFriends, CategoryId.ContactInsurance, CategoryId.ContactMilitary, CategoryId.ContactPhysician,
                    CategoryId.ContactClergy),
                Group(CategoryId.Funeral, funeral,
                    SingleForm(CategoryId.FuneralDetails, funeral, F.FuneralSavingsAccount, F.TypeOfFuneralService, F.PrepaidFuneral,
                        F.FuneralHome, F.FuneralDirector, F.LocationForServices, F.Minister, F.Cemetery, F.Music, F.Flowers, F.Visitation,
                        F.ExpressionsOfSympathy, F.ReligiousAffiliation, F.PersonInChargeOfFinalArrangements, F.LodgesAssociationsUnions,
                        F.VAMarker, F.MilitaryRites, F.AmericanFlag, F.TypeOfBurial, F.SiteName),
                    SingleForm(CategoryId.FuneralInstructions, funeral, F.VideoDVDPhotosPreferences, F.Makeup, F.EyeGlassesOn, F.JewelryOn,
                        F.HairdresserInformation, F.Clothes, F.Other, F.CasketType, F.CasketColor, F.CasketMaterial, F.VaultPreference,
                        F.MemorialPreference, F.Scripture, F.Notes, F.MemorialCustomization),
                    Form(CategoryId.FuneralPallBearers, funeral, F.Name, F.Phone, F.Email, F.Relationship),
                    SingleForm(CategoryId.FuneralObituary, funeral, F.YourFullName, F.YourAddress, F.YourBirthdate, F.YourPlaceOfBirth,
                        F.YourMothersMaidenName, F.YourSocialSecurityNumber, F.InstructionsForDispositionOfObituary),
                    SingleForm(CategoryId.Cemetery, funeral, F.CemeteryLocation, F.CemeteryAddress, F.CemeteryPhone, F.BurialType,
                        F.BurialLocation, F.ServiceLocation, F.BurialPrivileges, F.CemeteryBenefits, F.FirstSpace, F.SecondSpace,
                        F.ThirdSpace, F.FourthSpace, F.FirstBenefit, F.SecondBenefit, F.ThirdBenefit, F.FourthBenefit, F.Block, F.Lot,
                        F.Space)),
                Group(CategoryId.Documents, documents,
                    DeprecatedForm(CategoryId.DocumentsMarriageBirthBaptismal, documents, F.DocumentName, F.BaptismalCertificate,
                        F.MarriageCertificate, F.BirthCertificate, F.DocumentLocation, F.DocumentDetails),
                    Form(CategoryId.DocumentsPowerOfAttorney, documents, F.Attorney, F.AttorneyAddress, F.AttorneyPhone, F.AttorneyEmail,
                        F.DocumentLocation, F.DocumentDetails),
                    Form(CategoryId.DocumentsGovernment, documents, F.DocumentName, F.DocumentLocation, F.DocumentDetails),
                    Form(CategoryId.DocumentsSafe, documents, F.SafeLocation, F.Combination, F.LocationOfCombination, F.Description),
                    Form(CategoryId.PersonalPropertyDocuments, documents, F.NameOfProperty, F.PropertyDescription, F.PropertyAddress,
                        F.NameOnTitle, F.DeedLocation, F.DocumentLocation),
                    Form(CategoryId.DocumentsContracts, documents, F.ContractName, F.ContactName, F.Phone, F.Description, F.ActivePeriod,
                        F.TotalCost, F.ServicesCovered, F.ContractLocation),
                    Form(CategoryId.DocumentsMilitary, documents, F.Name, F.BranchOfService, F.PersonnelFileLocation,
                        F.MedicalCertificationLocation, F.SeparationDocumentsLocation, F.HealthRecordLocation),
                    Form(CategoryId.DocumentsTax, documents, F.TaxYear, F.FederalLocation, F.StateLocation, F.Description),
                    Form(CategoryId.DocumentsMarriage, documents, F.Name, F.MarriageCertificate, F.DocumentLocation, F.DocumentDetails),
                    SingleForm(CategoryId.DocumentsBirth, documents, F.BirthCertificate, F.DocumentLocation, F.DocumentDetails),
                    SingleForm(CategoryId.DocumentsBaptismal, documents, F.BaptismalCertificate, F.DocumentLocation, F.DocumentDetails),
                    Form(CategoryId.DocumentsDivorce, documents, F.Name, F.DivorceCertificate, F.DocumentLocation, F.DocumentDetails),
                    Form(CategoryId.DocumentsPassport, documents, F.PassportName, F.PassportNumber, F.LocationOfPassport),
                    Form(CategoryId.DocumentsSocialSecurityCard, documents, F.SocialSecurityCardName, F.SocialSecurityNumber,
                        F.LocationOfSocialSecurityCard),
                    Group(CategoryId.DocumentsWillLivingWillTrust, documents,
                        SingleForm(CategoryId.DocumentsWill, documents, F.Executor, F.ExecutorPhone, F.Attorney, F.AttorneyPhone,
                            F.StateWillDrawn, F.LocationOfWill, F.DocumentDetails),
                        SingleForm(CategoryId.DocumentsLivingWill, documents, F.Attorney, F.AttorneyPhone, F.LocationOfLivingWill,
                            F.DocumentDetails),
                        SingleForm(CategoryId.DocumentsLivingTrust, documents, F.Attorney, F.AttorneyPhone, F.SuccessorTrustee,
                            F.SuccessorTrusteePhone, F.LocationOfLivingTrust, F.DocumentDetails)),
                    SharedForm(CategoryId.DocumentsPowerOfAttorneyPro, documents, true,
                        Fields(CategoryId.DocumentsPowerOfAttorneyPro, F.Attorney, F.AttorneyAddress, F.AttorneyPhone, F.AttorneyEmail,
                            F.DocumentLocation, F.DocumentDetails),
                        CategoryId.GeneralPowerOfAttorneyPro, CategoryId.DurablePowerOfAttorneyPro, CategoryId.LimitedPowerOfAttorneyPro,
                        CategoryId.SpringingDurablePowerOfAttorneyPro),
                    Group(CategoryId.DocumentsWillLivingWillTrustPro, documents,
                        SingleForm(CategoryId.DocumentsLivingWillPro, documents, F.Attorney, F.AttorneyAddress, F.AttorneyPhone,
                            F.AttorneyEmail, F.LocationOfLivingWill, F.DocumentDetails),
                        SingleForm(CategoryId.DocumentsLivingTrustPro, documents, F.Attorney, F.AttorneyAddress, F.AttorneyPhone,
                            F.AttorneyEmail, F.LocationOfLivingTrust, F.SuccessorTrustee, F.SuccessorTrusteeAddress,
                            F.SuccessorTrusteePhone, F.SuccessorTrusteeEmail, F.DocumentDetails),
                        SingleForm(CategoryId.DocumentsWillPro, documents, F.Executor, F.SelfProvingWill, F.ExecutorAddress,
                            F.ExecutorPhone, F.ExecutorEmail, F.SuccessExecutor, F.SuccessExecutorAddress, F.SuccessExecutorPhone,
                            F.SuccessExecutorEmail, F.EstateAttorney, F.EstateAttorneyAddress, F.EstateAttorneyPhone,
                            F.EstateAttorneyEmail, F.StateWillDrawn, F.LocationOfWill))),
                Group(CategoryId.Business, business,
                    Form(CategoryId.BusinessAR, business, F.Company, F.ContactName, F.Phone, F.InvoiceDate, F.DueDate, F.Amount,
                        F.BalanceDue, F.Description),
                    Form(CategoryId.BusinessContracts, business, F.ContractName, F.Company, F.ContactName, F.Description,
                        F.ActivePeriod, F.TotalCost, F.ServicesCovered, F.ContractLocation),
                    Form(CategoryId.BusinessCorporations, business, F.CompanyName, F.NatureOfBusiness, F.Products,
                        F.OwnershipShares, F.Value, F.LocationCorporationPapers),
                    Form(CategoryId.BusinessPartnerships, business, F.CompanyName, F.NatureOfBusiness, F.OwnershipShares, F.Value,
                        F.LocationPartnershipPapers),
                    Form(CategoryId.StorageUnits, business, F.NameOfStorageUnits, F.UnitNumber, F.Address, F.City, F.State, F.Zip,
                        F.Phone, F.Rent, F.KeyLocations, F.Combination, F.Description),
                    Form(CategoryId.BusinessEmployer, business, F.EmployerName, F.Address, F.Phone, F.Salary,
                        F.LocationOfEmployerDocuments),
                    Form(CategoryId.BusinessExpenses, business, F.ExpenseDescription, F.Amount, F.DueDate,
                        F.LocationOfExpenseDocuments),
                    Form(CategoryId.BusinessRentalUnits, business, F.UnitName, F.Address, F.City, F.State, F.Zip, F.TenantName,
                        F.Phone, F.Rent, F.LeaseDate, F.LeaseAgreementLocation, F.DeedLocation)),
                Group(CategoryId.Financial, financial,
                    Form(CategoryId.FinancialBank, financial, F.BankName, F.Branch, F.AccountName, F.AccountType, F.Address, F.City,
                        F.State, F.Zip, F.AccountNumber, F.WebAddress, F.LoginUserId, F.Password, F.Balance, F.BalanceDate,
                        F.LocationOfBankStatements),
                    Form(CategoryId.FinancialBusiness, financial, F.CompanyName, F.NatureOfBusiness, F.OwnershipShares, F.BankName,
                        F.AccountNumber, F.CurrentValue, F.DateCurrentValue, F.LocationAccountDocuments),
                    Group(CategoryId.FinancialInsurance, financial,
                        Form(CategoryId.FinancialInsuranceOffice, financial, F.Company, Policy()),
                        Form(CategoryId.FinancialInsuranceDisability, financial, F.Company, Policy()),
                        Form(CategoryId.FinancialInsuranceAuto, financial, F.Company, Policy(F.Automobile)),
                        DeprecatedForm(CategoryId.FinancialInsuranceHomeRentalLandlord, financial, F.Company, Policy(F.PropertyAddress)),
                        Form(CategoryId.FinancialInsuranceLife, financial, F.Company, Policy(F.TypeOfPolicy, F.BeneficiaryName,
                            F.CoverageAmount)),
                        Form(CategoryId.FinancialInsuranceHealth, financial, F.Company, Policy(F.AccountNumber, F.HealthRecordLocation)),
                        Form(CategoryId.FinancialInsuranceDisabilityPro, financial, F.Company, Policy(F.DisabilityInsuranceType_LongTerm,
                            F.DisabilityInsuranceType_ShortTerm, F.DisabilityInsuranceType_Mortgage,
                            F.DisabilityInsuranceType_Supplemental, F.DisabilityInsuranceType_SocialSecurity,
                            F.DisabilityInsuranceType_State, F.DisabilityInsuranceType_Self, F.DisabilityInsuranceType_WorkersComp)),
                        Form(CategoryId.FinancialInsuranceAutoPro, financial, F.Company, Policy(F.Automobile, F.AutoLiability,
                            F.AutoCollisionLiability, F.AutoComprehensiveLiability, F.AutoComprehensiveCollisionLiability,
                            F.AutoPersonalInjuryProtection, F.AutoUninsured)),
                        Form(CategoryId.FinancialInsuranceHome, financial, F.Company, Policy(F.PropertyAddress)),
                        Form(CategoryId.FinancialInsuranceRental, financial, F.Company, Policy(F.PropertyAddress, F.PropertyOwnerName,
                            F.PropertyOwnerAddress, F.PropertyOwnerPhone)),
                        Form(CategoryId.FinancialInsuranceLandlord, financial, F.Company, Policy(F.PropertyName, F.PropertyAddress,
                            F.TenantName)),
                        Form(CategoryId.FinancialInsuranceHomePro, financial, F.Company, Policy(F.PropertyAddress, F.HomeInsurance_HO3,
                            F.HomeInsurance_HO1, F.HomeInsurance_HO2, F.HomeInsurance_HO4, F.HomeInsurance_HO5, F.HomeInsurance_HO6,
                            F.HomeInsurance_HO7, F.HomeInsurance_HO8)),
                        Form(CategoryId.FinancialInsuranceRentalPro, financial, F.Company, Policy(F.Type, F.PropertyAddress,
                            F.PropertyOwnerName, F.PropertyOwnerAddress, F.PropertyOwnerPhone)),
                        Form(CategoryId.FinancialInsuranceLandlordPro, financial, F.Company, Policy(F.Type, F.PropertyName,
                            F.PropertyAddress, F.TenantName)),
                        Form(CategoryId.FinancialInsuranceLifePro, financial, F.Company, Policy(F.LifeInsuranceType_Term,
                            F.LifeInsuranceType_WholeLife, F.LifeInsuranceType_Universal, F.LifeInsuranceType_JointSurvivorship,
                            F.LifeInsuranceType_Variable, F.LifeInsuranceType_Mortgage, F.LifeInsuranceType_Dependent,
                            F.LifeInsuranceType_FinalExpense, F.BeneficiaryName)),
                        Form(CategoryId.FinancialInsuranceOfficePro, financial, F.Company, Policy(
                            F.OfficeInsurance_ProfessionalLiability, F.OfficeInsurance_Property, F.OfficeInsurance_WorkersComp,
                            F.OfficeInsurance_Home, F.OfficeInsurance_ProductLiability, F.OfficeInsurance_Vehicle,
                            F.OfficeInsurance_BusinessInterruption))),
                    Group(CategoryId.FinancialRetirement, financial,
                        Form(CategoryId.FinancialRetirementEmployee, financial, F.EmployerName, F.ContactName, F.Phone,
                            F.BeneficiaryName, F.LocationOfBenefitsDocument, F.Description),
                        Form(CategoryId.FinancialRetirementAccounts, financial, F.AccountName, F.Company, F.AccountType,
                            F.AccountNumber, F.FinancialAdvisor, F.BeneficiaryName, F.CurrentValue, F.DateCurrentValue, F.WebAddress,
                            F.LoginUserId, F.Password, F.LocationAccountDocuments),
                        Form(CategoryId.FinancialRetirementSocialSecurity, financial, F.Name, F.SocialSecurityNumber, F.Amount,
                            F.LocationOfBenefitsDocuments),
                        Form(CategoryId.FinancialRetirementVeterans, financial, F.Name, F.BranchOfService,
                            F.VeteransServiceOrganization, F.Amount, F.LocationOfBenefitsDocuments),
                        Form(CategoryId.FinancialRetirementInvestments, financial, F.InvestmentCompany, F.StockCompanyName,
                            F.BrokerName, F.FinancialAdvisor, F.AccountNumber, F.Phone, F.CurrentValue, F.DateCurrentValue,
                            F.WebAddress, F.LoginUserId, F.Password, F.LocationOfInvestmentDocuments)),
                    Group(CategoryId.FinancialDebtsIOwe, financial,
                        SharedForm(CategoryId.FinancialDebtsIOweCharge, financial, false,
                            Fields(CategoryId.FinancialDebtsIOweCharge, F.CardName, F.NameOnCard, F.TypeOfCard, F.AccountNumber,
                                F.CardLocation, F.Balance, F.PaymentDueDate, F.WebAddress, F.LoginUserId, F.Password),
                            CategoryId.FinancialDebtsIOweChargeVisa, CategoryId.FinancialDebtsIOweChargeMasterCard,
                            CategoryId.FinancialDebtsIOweChargeFuel, CategoryId.FinancialDebtsIOweChargeDiners,
                            CategoryId.FinancialDebtsIOweChargeAmex, CategoryId.FinancialDebtsIOweChargeStore,
                            CategoryId.FinancialDebtsIOweChargeDiscover),
                        Form(CategoryId.FinancialDebtsIOweBills, financial, F.Company, F.AccountNumber, F.Amount, F.InvoiceDate,
                            F.DueDate, F.HowToPay, F.WhereToPay, F.WebAddress, F.LoginUserId, F.Password),
                        Form(CategoryId.FinancialDebtsIOweLoans, financial, F.Lender, F.Amount, F.DateOfLoan, F.Payment,
                            F.PaymentDueDate, F.BalanceDue, F.PaymentBook, F.LoanDetails, F.LoanDocumentLocation),
                        Form(CategoryId.FinancialDebtsIOweMortgage, financial, F.MortgageHolder, F.PropertyAddress, F.AccountNumber,
                            F.Payment, F.PaymentDueDate, F.Balance, F.BalanceDate, F.PaymentBook, F.LoanDocumentLocation),
                        Form(CategoryId.FinancialDebtsIOweMortgagePro, financial, F.MortgageHolder, F.PropertyAddress,
                            F.AccountNumber, F.Payment, F.PaymentDueDate, F.Balance, F.BalanceDate, F.PaymentBook,
                            F.LoanDocumentLocation, F.MortgageInsurance)),
                    Form(CategoryId.FinancialDebtsOwedToMe, financial, F.Name, F.Amount, F.DateOfLoan, F.Payments, F.BalanceDue,
                        F.LoanDetails, F.LoanDocumentLocation)),
                Group(CategoryId.LastInstructions, lastInstructions,
                    SharedForm(CategoryId.LastWishes, lastInstructions, false,
                        Fields(CategoryId.LastWishes, F.Title, F.To, F.Message),
                        CategoryId.LastWishesSpouse, CategoryId.LastWishesDaughter, CategoryId.LastWishesSon,
                        CategoryId.LastWishesDoctor, CategoryId.LastWishesFriends, CategoryId.LastWishesParents),
                    SingleForm(CategoryId.VideoTribute, lastInstructions, F.PersonalMessage, F.Instructions),
                    SingleForm(CategoryId.LovedOnes, lastInstructions, F.LetterToLovedOnes)),
                Form(CategoryId.OnlineAccounts, onlineAccounts, F.AccountName, F.WebAddress, F.LoginUserId, F.Password, F.Email,
                    F.Description),
                Group(CategoryId.Misc, misc,
                    Form(CategoryId.Collectibles, misc, F.NameOfCollectible, F.Description, F.Value, F.LocationOfCollectible),
                    Form(CategoryId.Timeshare, misc, F.NameOfProperty, F.PropertyAddress, F.ContactName, F.Phone, F.WebAddress,
                        F.LoginUserId, F.Password, F.Payment, F.LocationOfTimeshareDocuments),
                    Form(CategoryId.Keys, misc, F.DescriptionOfKey, F.Opens, F.KeyLocations),
                    Form(CategoryId.Guns, misc, F.GunBrand, F.Description, F.GunLocation),
                    Form(CategoryId.SafeDepositBox, misc, F.BankName, F.Address, F.Phone, F.BoxLocation, F.KeyLocations,
                        F.EntryDetails),
                    Form(CategoryId.TravelRewards, misc, F.AwardsProgram, F.Company, F.AccountNumber, F.WebAddress, F.LoginUserId,
                        F.Password, F.Balance)),
                Form(CategoryId.Passwords, passwords, F.WebsiteOrDevice, F.DeviceLocation, F.LoginUserId, F.Password,
                    F.Description),
            };
        }

        /// <summary>
        /// A category whose children are shown as tiles.
        /// </summary>
        private static Category Group(CategoryId id, string image, params Category[] children)
        {
            // Only children are passed, by name, with no fields; a group's count comes from its
            // descendants plus any stored items that carry the group's own id.
            return new Category(id, image, children: children);
        }

        /// <summary>
        /// A form the user may fill in many times; the first field names each record.
        /// </summary>
        private static Category Form(CategoryId id, string image, F title, params F[] fields)
        {
            // The title argument cannot be null here, so every such form starts with a TitleField.
            // Example: Keys becomes TitleField for DescriptionOfKey, LineField for Opens and
            // KeyLocations, then the attachments field, four entries in all.
            return new Category(id, Fields(id, title, fields), image: image);
        }

        /// <summary>
        /// A form the user fills in once; its tile opens the record itself, so it needs no title.
        /// </summary>
        private static Category SingleForm(CategoryId id, string image, params F[] fields)
        {
            // With a null title, Fields begins directly with the given fields. Example: LovedOnes
            // yields a RichTextEditorField for LetterToLovedOnes followed by the attachments
            // field, two entries in all.
            return new Category(id, Fields(id, null, fields), true, image);
        }

        /// <summary>
        /// A form replaced by newer ones, still shown while it holds records.
        /// </summary>
        private static Category DeprecatedForm(CategoryId id, string image, F title, params F[] fields)
        {
            // The fields are built as for a Form, title first; only the isDeprecated argument is
            // added, by name.
            return new Category(id, image, Fields(id, title, fields), isDeprecated: true);
        }

        /// <summary>
        /// Children that share the fields of their parent. Without the children list, the parent's
        /// tile opens one list of all their records, and adding asks which child.
        /// </summary>
        private static Category SharedForm(CategoryId id, string image, bool showChildrenList, CategoryField[] fields, params CategoryId[] children)
        {
            // Only the parent receives the fields; each child is a new Category built from its id
            // and the parent's image alone, so changing the shared form means changing the one
            // Fields call. Example: the charge-card form gives seven children, Visa through
            // Discover, that share its eleven fields: CardName as title, nine more, then
            // attachments.
            return new Category(id, image, fields, children.Select(child => new Category(child, image)).ToArray(), showChildrenList);
        }

        /// <summary>
        /// The fields of an insurance policy around the details of its kind.
        /// </summary>
        private static F[] Policy(params F[] details)
        {
            // Example: Policy(F.Automobile) gives AgentName, Phone, Email, PolicyName, Automobile,
            // CoverageDetails, PolicyLocation; as a Form with F.Company as title that becomes nine
            // fields with the attachments, while Policy() with no details leaves the six fixed
            // ones.
            return new[] { F.AgentName, F.Phone, F.Email, F.PolicyName }
                .Concat(details)
                .Concat(new[] { F.CoverageDetails, F.PolicyLocation })
                .ToArray();
        }
        #endregion

        #region Fields
        /// <summary>
        /// The title field (if any), the fields in the given order, and the attachments last.
        /// </summary>
        private static CategoryField[] Fields(CategoryId form, F? title, params F[] fields)
        {
            var list = new List<CategoryField>();
            // F? lets SingleForm pass null; the title bypasses Field, so it is a TitleField
            // whatever its name.
            if (title.HasValue)
            {
                list.Add(new TitleField(title.Value));
            }
            // The form id is passed along for every name, though only Type uses it.
            list.AddRange(fields.Select(f => Field(form, f)));
            // Added here rather than through Field, so it is the last entry and an
            // AttachmentsField, even for a form with no other fields.
            list.Add(new AttachmentsField(F.Attachments));
            return list.ToArray();
        }

        /// <summary>
        /// A field keeps the same kind in every form, except Type, whose options depend on the form.
        /// Any name not listed is a single line.
        /// </summary>
        private static CategoryField Field(CategoryId form, F name)
        {
            // A new field object is created on each call, so no two forms share a field instance,
            // even for the same name.
            switch (name)
            {
                // These four names become PasswordField, both social security number names
                // included.
                case F.Password:
                case F.Combination:
                case F.SocialSecurityNumber:
                case F.YourSocialSecurityNumber:
                    return new PasswordField(name);
                // Description is the only name mapped to SubTitleField.
                case F.Description:
                    return new SubTitleField(name);
                // These nineteen names become TextField.
                case F.ServicesCovered:
                case F.LoanDetails:
                case F.CoverageDetails:
                case F.PropertyDescription:
                case F.DocumentDetails:
                case F.Message:
                case F.Instructions:
                case F.EntryDetails:
                case F.Music:
                case F.Flowers:
                case F.ExpressionsOfSympathy:
                case F.Clothes:
                case F.Other:
                case F.InstructionsForDispositionOfObituary:
                case F.PersonalMessage:
                case F.Scripture:
                case F.Notes:
                case F.MemorialCustomization:
                case F.BurialPrivileges:
                    return new TextField(name);
                case F.CemeteryBenefits:
                    return new LabelField(name);
                case F.LetterToLovedOnes:
                    // LovedOnesDefaultText comes from the statically imported FieldResources, like
                    // every option string below.
                    return new RichTextEditorField(name, LovedOnesDefaultText);
                // A second name given to YesNoField pairs the answer with that follow-up field;
                // these three share DetailsAndLocation, while JewelryOn and PaymentBook each get
                // their own.
                case F.PetTrust:
                case F.FuneralSavingsAccount:
                case F.PrepaidFuneral:
                    return new YesNoField(name, F.DetailsAndLocation);
                case F.JewelryOn:
                    return new YesNoField(name, F.Details);
                case F.PaymentBook:
                    return new YesNoField(name, F.LocationOfPaymentBook);
                case F.SelfProvingWill:
                case F.EyeGlassesOn:
                case F.VAMarker:
                case F.MilitaryRites:
                case F.AmericanFlag:
                    // These five carry no follow-up field.
                    return new YesNoField(name);
                case F.HowToPay:
                    // Each ListField takes its options as resource strings in the order written
                    // here.
                    return new ListField(name, new[] { HowToPay_Check, HowToPay_CreditCard, HowToPay_Automatic });
                case F.TypeOfFuneralService:
                    return new ListField(name, new[]
                    {
                        TypeOfFuneralService_Traditional, TypeOfFuneralService_Viewing, TypeOfFuneralService_Visitation,
                        TypeOfFuneralService_Wake, TypeOfFuneralService_MemorialService, TypeOfFuneralService_Graveside,
                        TypeOfFuneralService_CelebrationOfLive, TypeOfFuneralService_DirectBurial,
                        TypeOfFuneralService_DirectCremation, TypeOfFuneralService_ScatteringCeremony
                    });
                case F.TypeOfBurial:
                    return new ListField(name, new[] { TypeOfBurial_Earth, TypeOfBurial_Mausoleum, TypeOfBurial_Cremation, TypeOfBurial_Green });
                case F.CasketType:
                    return new ListField(name, new[]
                    {
                        CasketType_Bronze, CasketType_Copper, CasketType_Stainless, CasketType_Mahogany, CasketType_Cherry, CasketType_Other
                    });
                case F.CasketColor:
                    return new ListField(name, new[]
                    {
                        CasketColor_Black, CasketColor_Blue, CasketColor_Brown, CasketColor_Grey, CasketColor_Pink, CasketColor_Silver,
                        CasketColor_White, CasketColor_Other
                    });
                case F.CasketMaterial:
                    return new ListField(name, new[] { CasketMaterial_Wood, CasketMaterial_Steel, CasketMaterial_Bronze });
                case F.VaultPreference:
                    return new ListField(name, new[] { VaultPreference_Concrete, VaultPreference_Metal, VaultPreference_Other });
                case F.MemorialPreference:
                    return new ListField(name, new[]
                    {
                        MemorialPreferences_Bronze, MemorialPreferences_Granite, MemorialPreferences_Cremation, MemorialPreferences_Other
                    });
                case F.BurialType:
                    return new ListField(name, new[] { BurialType_Ground, BurialType_Entombment, BurialType_Cremation });
                case F.BurialLocation:
                    return new ListField(name, new[] { BurialLocation_Garden, BurialLocation_Building, BurialLocation_Other });
                case F.ServiceLocation:
                    return new ListField(name, new[] { ServiceLocation_Chapel, ServiceLocation_Graveside, ServiceLocation_Other });
                case F.MortgageInsurance:
                    return new ListField(name, new[]
                    {
                        MortgageInsuranceBorrowerPaid, MortgageInsuranceLenderPaid, MortgageInsuranceSinglePremium,
                        MortgageInsuranceSplitPremium, MortgageInsuranceFederalHomeLoanProtection
                    });
                case F.Type:
                    // Only FinancialInsuranceRentalPro gets the renter options; any other form
                    // gets the landlord DP options, and in this tree the only other form using
                    // Type is FinancialInsuranceLandlordPro.
                    return form == CategoryId.FinancialInsuranceRentalPro
                        ? new ListField(name, new[] { RenterActualCashValue, RenterReplacementValue })
                        : new ListField(name, new[] { Landlord_DP1, Landlord_DP2, Landloard_DP3 });
                default:
                    // The kinds of coverage of the Pro insurance forms: yes when held, with the amount.
                    if (name >= F.LifeInsuranceType_Term && name <= F.HomeInsurance_HO8 || name >= F.AutoLiability && name <= F.AutoUninsured)
                    {
                        // The range test depends on the numeric order of FieldNameId: any member
                        // whose value lies between LifeInsuranceType_Term and HomeInsurance_HO8,
                        // or between AutoLiability and AutoUninsured, becomes a YesNoField paired
                        // with CoverageAmount, so a new member inserted inside either range
                        // changes kind. Since && binds tighter than ||, the two ranges are tested
                        // separately.
                        return new YesNoField(name, F.CoverageAmount);
                    }
                    // Names outside both ranges end here, for example Phone, WebAddress or
                    // AccountNumber.
                    return new LineField(name);
            }
        }
        #endregion
    }
}
