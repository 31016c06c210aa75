/*
 * Describes one node in a tree of categories. Each Category has an id, an image, a localized
 * title, an optional field list and optional child categories. Children are built first and passed
 * to the parent constructor. That constructor sets each child's Parent to itself and hands its own
 * Fields to any child that has none. Assigning Id, which both constructors do, looks up Title
 * through a switch over CategoryId and throws for any id it does not map. The second constructor
 * builds a leaf with no children and lets the caller choose the help file.
 */
using MelriZo.Models.Enums;
using MelriZo.Models.Interfaces;
using MelriZo.Resx;
using System;

namespace MelriZo.Models
{
    public class Category : ICategory
    {
        /// <summary>
        /// Help file name used when no other is given. The first constructor always uses it; the
        /// second uses it only when formHelpFile is null.
        /// </summary>
        public const string DefaultHelpFile = "Help_Forms.pdf";

        /// <summary>
        /// Builds a category that may have children. Id is assigned first, so the title lookup runs
        /// before anything else, and an unmapped id throws before any other property is set.
        /// </summary>
        public Category(CategoryId id, string image, CategoryField[] fields = null, Category[] children = null, bool showChildrenList = true, bool isSingleForm = false, bool isDeprecated = false)
        {
            Id = id;
            Image = image;
            Children = children;
            // Fields must be set before InitializeChildren runs, because children with no fields
            // of their own take this array.
            Fields = fields;
            ShowChildrenList = showChildrenList;
            IsSingleForm = isSingleForm;
            IsDeprecated = isDeprecated;
            // Runs once per construction. A child passed to two parents ends up with Parent
            // pointing at whichever parent was built last.
            InitializeChildren(children);
            FormsHelpFilename = DefaultHelpFile;
        }
        /// <summary>
        /// Builds a leaf category. Children is null, so HasChildren is false, and ShowChildrenList
        /// and IsDeprecated keep their default false. Parent stays null until a parent constructor
        /// links this category or a caller assigns it.
        /// </summary>
        public Category(CategoryId id, CategoryField[] fields = null, bool isSingleForm = false, string image = null, string formHelpFile = null)
        {
            Id = id;
            Image = image;
            Children = null;
            Fields = fields;
            IsSingleForm = isSingleForm;
            // A null formHelpFile falls back to DefaultHelpFile.
            FormsHelpFilename = formHelpFile ?? DefaultHelpFile;
        }

        /// <summary>
        /// Backing field for Id; it is written only through the property, so Title stays in step
        /// with it.
        /// </summary>
        private CategoryId id;
        public CategoryId Id
        {
            get { return id; }
            set
            {
                id = value;
                // Each assignment recomputes Title, so changing Id after construction also changes
                // Title. This is the only path that sets Title.
                SetTitle();
            }
        }
        /// <summary>
        /// Set by a parent's InitializeChildren. It stays null for top-level categories unless a
        /// caller assigns it.
        /// </summary>
        public Category Parent { get; set; }
        /// <summary>
        /// The string is fetched from CategoryResources and stored when Id is assigned; it is not
        /// read again afterwards.
        /// </summary>
        public string Title { get; private set; }
        public string FormsHelpFilename { get; }
        public string Image { get; }
        public bool IsSingleForm { get; }
        /// <summary>
        /// Settable after construction, unlike IsSingleForm and ShowChildrenList.
        /// </summary>
        public bool IsDeprecated { get; set; }
        /// <summary>
        /// Starts at zero in both constructors; nothing in this class changes it.
        /// </summary>
        public int Count { get; set; }
        /// <summary>
        /// Get-only, so the array reference is fixed at construction, but callers holding the array
        /// can still replace its elements.
        /// </summary>
        public Category[] Children { get; }
        /// <summary>
        /// The private setter lets a parent's InitializeChildren fill in a child's missing fields.
        /// It stays null when neither the child nor its parent supplied any.
        /// </summary>
        public CategoryField[] Fields { get; private set; }
        /// <summary>
        /// False when Children is null, because the lifted comparison on null yields false, and
        /// false when the array is empty. It is true from one child up.
        /// </summary>
        public bool HasChildren => Children?.Length > 0;
        public bool ShowChildrenList { get; }

        /// <summary>
        /// Links each child to this category. Field inheritance goes down one level only.
        /// Grandchildren whose Fields were null when their own parent was built stay null, even if
        /// that parent receives fields here.
        /// </summary>
        private void InitializeChildren(Category[] children)
        {
            // A null children argument is allowed and skips the linking.
            if (children != null)
            {
                foreach (var child in children)
                {
                    // A child's own Fields take priority. The parent's array is assigned by
                    // reference, not copied, so both categories point at the same array of
                    // CategoryField objects.
                    if (child.Fields == null && Fields != null)
                        child.Fields = Fields;
                    child.Parent = this;
                }
            }
        }
        /// <summary>
        /// Maps Id to a display string from CategoryResources. Several ids map to the same string,
        /// so Title alone does not identify a category; compare Id instead.
        /// </summary>
        private void SetTitle()
        {
            switch (Id)
            {
                case CategoryId.Pet:
                    Title = CategoryResources.Pet;
                    break;
                case CategoryId.Gifts:
                    Title = CategoryResources.Gifts;
                    break;
                case CategoryId.Contact:
                     Title = CategoryResources.Contact;
                     break;
                // ContactBusiness is titled with the BusinessAssoicates resource entry.
                case CategoryId.ContactBusiness:
                    Title = CategoryResources.BusinessAssoicates;
                    break;
                case CategoryId.ContactAccountant:
                    Title = CategoryResources.Accountants;
                    break;
                case CategoryId.ContactAttorney:
                    Title = CategoryResources.Attorneys;
                    break;
                case CategoryId.ContactExecutor:
                    Title = CategoryResources.Executors;
                    break;
                case CategoryId.ContactFamilyFriends:
                    Title = CategoryResources.FamilyAndFriends;
                    break;
                case CategoryId.ContactInsurance:
                    Title = CategoryResources.InsuranceAgents;
                    break;
                case CategoryId.ContactMilitary:
                    Title = CategoryResources.Military;
                    break;
                case CategoryId.ContactPhysician:
                    Title = CategoryResources.Physicians;
                    break;
                case CategoryId.Funeral:
                    Title = CategoryResources.Funeral;
                    break;
                case CategoryId.Documents:
                    Title = CategoryResources.PersonalDocuments;
                    break;
                case CategoryId.Business:
                    Title = CategoryResources.Business;
                    break;
                case CategoryId.Financial:
                    Title = CategoryResources.Financials;
                    break;
                case CategoryId.FinancialBank:
                    Title = CategoryResources.Banks;
                    break;
                // FinancialBusiness reuses the same Business string as the top-level Business
                // category, so the two show identical titles.
                case CategoryId.FinancialBusiness:
                    Title = CategoryResources.Business;
                    break;
                case CategoryId.FinancialInsurance:
                    Title = CategoryResources.Insurance;
                    break;
                case CategoryId.FinancialRetirement:
                    Title = CategoryResources.Retirement;
                    break;
                case CategoryId.FinancialDebtsIOwe:
                    Title = CategoryResources.DebtsIOwe;
                    break;
                case CategoryId.LastWishes:
                    // LastWishes is titled with the LastPersonalMessages string.
                    Title = CategoryResources.LastPersonalMessages;
                    break;
                case CategoryId.ContactClergy:
                    Title = CategoryResources.Clergy;
                    break;
                case CategoryId.FinancialDebtsOwedToMe:
                    Title = CategoryResources.DebtsOwedToMe;
                    break;
                case CategoryId.DocumentsWillLivingWillTrust:
                    Title = CategoryResources.WillLivingWillTrust;
                    break;
                // The Pro variant of this id shows the same title as the regular one.
                case CategoryId.DocumentsWillLivingWillTrustPro:
                    Title = CategoryResources.WillLivingWillTrust;
                    break;
                case CategoryId.DocumentsWill:
                    Title = CategoryResources.Will;
                    break;
                case CategoryId.DocumentsLivingWill:
                    Title = CategoryResources.LivingWill;
                    break;
                case CategoryId.DocumentsLivingTrust:
                    Title = CategoryResources.LivingTrust;
                    break;
                // DocumentsWillPro and DocumentsWill both resolve to the Will string.
                case CategoryId.DocumentsWillPro:
                    Title = CategoryResources.Will;
                    break;
                // Unlike DocumentsWillPro and DocumentsLivingTrustPro, this Pro id has its own
                // LivingWillPro string instead of sharing the regular LivingWill title.
                case CategoryId.DocumentsLivingWillPro:
                    Title = CategoryResources.LivingWillPro;
                    break;
                case CategoryId.DocumentsLivingTrustPro:
                    Title = CategoryResources.LivingTrust;
                    break;
                case CategoryId.OnlineAccounts:
                    Title = CategoryResources.OnlineAccounts;
                    break;
                case CategoryId.DocumentsMarriageBirthBaptismal:
                    Title = CategoryResources.MarriageBirthBaptismal;
                    break;
                case CategoryId.DocumentsMarriage:
                    Title = CategoryResources.Marriage;
                    break;
                case CategoryId.DocumentsBaptismal:
                    Title = CategoryResources.Baptismal;
                    break;
                case CategoryId.DocumentsDivorce:
                    Title = CategoryResources.Divorce;
                    break;
                case CategoryId.DocumentsBirth:
                    Title = CategoryResources.Birth;
                    break;
                // The Pro and regular power of attorney ids share the PowerOfAttorney string. The
                // durable, springing, limited and general Pro ids below each get their own string.
                case CategoryId.DocumentsPowerOfAttorneyPro:
                    Title = CategoryResources.PowerOfAttorney;
                    break;
                case CategoryId.DocumentsPowerOfAttorney:
                    Title = CategoryResources.PowerOfAttorney;
                    break;
                case CategoryId.DurablePowerOfAttorneyPro:
                    Title = CategoryResources.DurablePowerOfAttorney;
                    break;
                case CategoryId.SpringingDurablePowerOfAttorneyPro:
                    Title = CategoryResources.SpringingPowerOfAttorney;
                    break;
                case CategoryId.LimitedPowerOfAttorneyPro:
                    Title = CategoryResources.LimitedPowerOfAttorney;
                    break;
                case CategoryId.GeneralPowerOfAttorneyPro:
                    Title = CategoryResources.GeneralPowerOfAttorney;
                    break;
                case CategoryId.DocumentsGovernment:
                    Title = CategoryResources.GovernmentDocuments;
                    break;
                case CategoryId.DocumentsSafe:
                    Title = CategoryResources.Safe;
                    break;
                case CategoryId.PersonalPropertyDocuments:
                    Title = CategoryResources.PersonalPropertyDocuments;
                    break;
                case CategoryId.DocumentsContracts:
                    Title = CategoryResources.PersonalContracts;
                    break;
                case CategoryId.DocumentsMilitary:
                    Title = CategoryResources.MilitaryDocuments;
                    break;
                case CategoryId.DocumentsTax:
                    Title = CategoryResources.TaxDocuments;
                    break;
                // Funeral sub-categories; FuneralInstructions is shown with the
                // SpecialInstructions string.
                case CategoryId.FuneralDetails:
                    Title = CategoryResources.FuneralDetails;
                    break;
                case CategoryId.FuneralInstructions:
                    Title = CategoryResources.SpecialInstructions;
                    break;
                case CategoryId.FuneralPallBearers:
                    Title = CategoryResources.PallBearers;
                    break;
                case CategoryId.FuneralObituary:
                    Title = CategoryResources.Obituary;
                    break;
                case CategoryId.FinancialDebtsIOweCharge:
                    Title = CategoryResources.ChargeCards;
                    break;
                case CategoryId.FinancialDebtsIOweBills:
                    Title = CategoryResources.BillsPayments;
                    break;
                case CategoryId.FinancialDebtsIOweLoans:
                    Title = CategoryResources.PersonalLoans;
                    break;
                // Stacked case labels give a base id and its Pro twin one title. The same pattern
                // repeats for several insurance ids below.
                case CategoryId.FinancialDebtsIOweMortgage:
                case CategoryId.FinancialDebtsIOweMortgagePro:
                    Title = CategoryResources.Mortgage;
                    break;
                case CategoryId.FinancialInsuranceAuto:
                case CategoryId.FinancialInsuranceAutoPro:
                    Title = CategoryResources.Automobile;
                    break;
                // The combined home, rental and landlord id has its own string, separate from the
                // three single ids that follow.
                case CategoryId.FinancialInsuranceHomeRentalLandlord:
                    Title = CategoryResources.HomeRentalLandlord;
                    break;
                case CategoryId.FinancialInsuranceHome:
                case CategoryId.FinancialInsuranceHomePro:
                    Title = CategoryResources.Home;
                    break;
                case CategoryId.FinancialInsuranceRental:
                case CategoryId.FinancialInsuranceRentalPro:
                    Title = CategoryResources.Rental;
                    break;
                case CategoryId.FinancialInsuranceLandlord:
                case CategoryId.FinancialInsuranceLandlordPro:
                    Title = CategoryResources.Landlord;
                    break;
                case CategoryId.FinancialInsuranceLife:
                case CategoryId.FinancialInsuranceLifePro:
                    Title = CategoryResources.Life;
                    break;
                // Health insurance is titled with the Medical string.
                case CategoryId.FinancialInsuranceHealth:
                    Title = CategoryResources.Medical;
                    break;
                // Charge card sub-categories, one title per card kind.
                case CategoryId.FinancialDebtsIOweChargeVisa:
                    Title = CategoryResources.Visa;
                    break;
                case CategoryId.FinancialDebtsIOweChargeMasterCard:
                    Title = CategoryResources.MasterCard;
                    break;
                case CategoryId.FinancialDebtsIOweChargeFuel:
                    Title = CategoryResources.FuelCards;
                    break;
                case CategoryId.FinancialDebtsIOweChargeDiners:
                    Title = CategoryResources.DinersClub;
                    break;
                case CategoryId.FinancialDebtsIOweChargeAmex:
                    Title = CategoryResources.AmericanExpress;
                    break;
                case CategoryId.FinancialDebtsIOweChargeStore:
                    Title = CategoryResources.StoreCard;
                    break;
                case CategoryId.FinancialDebtsIOweChargeDiscover:
                    Title = CategoryResources.Discover;
                    break;
                case CategoryId.FinancialRetirementEmployee:
                    Title = CategoryResources.EmployeeBenefits;
                    break;
                case CategoryId.FinancialRetirementAccounts:
                    Title = CategoryResources.RetirementAccounts;
                    break;
                case CategoryId.FinancialRetirementSocialSecurity:
                    Title = CategoryResources.SocialSecurityBenefits;
                    break;
                case CategoryId.FinancialRetirementVeterans:
                    Title = CategoryResources.VeteranBenefits;
                    break;
                case CategoryId.FinancialRetirementInvestments:
                    Title = CategoryResources.Investments;
                    break;
                // Last wishes sub-categories, one per recipient.
                case CategoryId.LastWishesSpouse:
                    Title = CategoryResources.Spouse;
                    break;
                case CategoryId.LastWishesDaughter:
                    Title = CategoryResources.Daughter;
                    break;
                case CategoryId.LastWishesSon:
                    Title = CategoryResources.Son;
                    break;
                case CategoryId.LastWishesDoctor:
                    Title = CategoryResources.Doctor;
                    break;
                case CategoryId.LastWishesFriends:
                    Title = CategoryResources.Friends;
                    break;
                case CategoryId.LastWishesParents:
                    Title = CategoryResources.Parents;
                    break;
                // BusinessAR is titled with the AccountsReceivable string.
                case CategoryId.BusinessAR:
                    Title = CategoryResources.AccountsReceivable;
                    break;
                case CategoryId.BusinessContracts:
                    Title = CategoryResources.BusinessContracts;
                    break;
                case CategoryId.BusinessCorporations:
                    Title = CategoryResources.Corporations;
                    break;
                case CategoryId.BusinessPartnerships:
                    Title = CategoryResources.Partnerships;
                    break;
                case CategoryId.StorageUnits:
                    Title = CategoryResources.StorageUnits;
                    break;
                case CategoryId.BusinessEmployer:
                    Title = CategoryResources.Employer;
                    break;
                case CategoryId.BusinessExpenses:
                    Title = CategoryResources.BusinessExpenses;
                    break;
                case CategoryId.BusinessRentalUnits:
                    Title = CategoryResources.RentalUnits;
                    break;
                case CategoryId.Misc:
                    Title = CategoryResources.Misc;
                    break;
                case CategoryId.Collectibles:
                    Title = CategoryResources.Collectibles;
                    break;
                case CategoryId.Timeshare:
                    Title = CategoryResources.Timeshare;
                    break;
                case CategoryId.Keys:
                    Title = CategoryResources.Keys;
                    break;
                case CategoryId.Guns:
                    Title = CategoryResources.Guns;
                    break;
                case CategoryId.SafeDepositBox:
                    Title = CategoryResources.SafeDepositBox;
                    break;
                case CategoryId.TravelRewards:
                    Title = CategoryResources.TravelRewards;
                    break;
                // Again, a base id and its Pro twin share one title.
                case CategoryId.FinancialInsuranceDisability:
                case CategoryId.FinancialInsuranceDisabilityPro:
                    Title = CategoryResources.DisabilityInsurance;
                    break;
                case CategoryId.FinancialInsuranceOffice:
                case CategoryId.FinancialInsuranceOfficePro:
                    Title = CategoryResources.OfficeInsurance;
                    break;
                case CategoryId.LastInstructions:
                    Title = CategoryResources.LastInstructions;
                    break;
                case CategoryId.DocumentsPassport:
                    Title = CategoryResources.Passport;
                    break;
                case CategoryId.DocumentsSocialSecurityCard:
                    Title = CategoryResources.SocialSecurityCard;
                    break;
                case CategoryId.Passwords:
                    Title = CategoryResources.Passwords;
                    break;
                case CategoryId.VideoTribute:
                    Title = CategoryResources.VideoTribute;
                    break;
                case CategoryId.Cemetery:
                    Title = CategoryResources.Cemetery;
                    break;
                case CategoryId.LovedOnes:
                    Title = CategoryResources.LovedOnes;
                    break;

                // Any CategoryId without a case lands here. An enum value added without a case
                // makes both constructors, and any later Id assignment, throw for that id.
                default:
                    // The exception carries no parameter name or message, so the failing id has to
                    // be traced from the call site.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

}
