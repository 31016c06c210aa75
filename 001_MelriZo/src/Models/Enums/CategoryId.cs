/*
 * Numbers the categories as a short. Members from Pet through BusinessRentalUnits take implicit
 * values counting up from Pet = 1, so each number comes from declaration order, not from the
 * region the member sits in. That run ends at 74, and the explicit block resumes at Misc = 75.
 * Members from Misc on carry written-out values up to 114.
 */
namespace MelriZo.Models.Enums
{
    /// <summary>
    /// No member is 0, so default(CategoryId) and an unset field hold a value that has no name.
    /// </summary>
    public enum CategoryId : short
    {
        #region Level 1

        /// <summary>
        /// Counting starts here: Gifts is 2, Contact 3, and so on down the list.
        /// </summary>
        Pet = 1,

        Gifts,

        Contact,

        ContactBusiness,

        ContactAccountant,

        ContactAttorney,

        ContactExecutor,

        ContactFamilyFriends,

        ContactInsurance,

        ContactMilitary,

        ContactPhysician,

        Funeral,

        Documents,

        Business,

        FinancialInsuranceOffice,

        Financial,

        FinancialInsuranceDisability,

        LastInstructions,

        #endregion Level 1

        #region Level 2

        /// <summary>
        /// Implicit numbering carries on across region borders: FinancialBank follows
        /// LastInstructions (18) and so is 19.
        /// </summary>
        FinancialBank,

        FinancialBusiness,

        FinancialInsurance,

        FinancialRetirement,

        FinancialDebtsIOwe,

        LastWishes,

        #endregion Level 2

        #region Contacts

        
        /// <summary>
        /// ContactClergy is 25, after LastWishes (24), even though it sits apart from the other
        /// Contact members (3 to 11).
        /// </summary>
        ContactClergy,

        #endregion Contacts

        #region Financial

        FinancialDebtsOwedToMe,

        #endregion Financial

        #region Documents

        
        /// <summary>
        /// DocumentsWill is 27, and DocumentsWillPro further down is 99; they are separate members.
        /// </summary>
        DocumentsWill,

        #endregion Documents

        #region Passwords

        
        /// <summary>
        /// OnlineAccounts is 28; Passwords further down is a different member, 100.
        /// </summary>
        OnlineAccounts,

        #endregion Passwords

        #region Documents

        
        DocumentsMarriageBirthBaptismal,

        DocumentsPowerOfAttorney,

        DocumentsGovernment,

        DocumentsSafe,

        PersonalPropertyDocuments,

        DocumentsContracts,

        DocumentsMilitary,

        DocumentsTax,

        #endregion Documents

        #region Funeral

        FuneralDetails,

        FuneralInstructions,

        FuneralPallBearers,

        FuneralObituary,

        #endregion Funeral

        #region Level 3

        #region Financial

        #region Debts I Owe

        /// <summary>
        /// FinancialDebtsIOweCharge is 41; the card members that follow run from Visa at 49 to
        /// Discover at 55.
        /// </summary>
        FinancialDebtsIOweCharge,

        FinancialDebtsIOweBills,

        FinancialDebtsIOweLoans,

        FinancialDebtsIOweMortgage,

        #endregion Debts I Owe

        #region Insurance

        FinancialInsuranceAuto,

        FinancialInsuranceHomeRentalLandlord,

        FinancialInsuranceLife,

        FinancialInsuranceHealth,
        #endregion Insurance

        #region Credit Cards

        
        FinancialDebtsIOweChargeVisa,

        FinancialDebtsIOweChargeMasterCard,

        FinancialDebtsIOweChargeFuel,

        FinancialDebtsIOweChargeDiners,

        FinancialDebtsIOweChargeAmex,

        FinancialDebtsIOweChargeStore,

        FinancialDebtsIOweChargeDiscover,

        #endregion Credit Cards

        #region Retirement

        FinancialRetirementEmployee,

        FinancialRetirementAccounts,

        FinancialRetirementSocialSecurity,

        FinancialRetirementVeterans,

        FinancialRetirementInvestments,

        #endregion Retirement

        #endregion Financial

        #region Last Wishes

        LastWishesSpouse,

        LastWishesDaughter,

        LastWishesSon,

        LastWishesDoctor,

        LastWishesFriends,

        LastWishesParents,

        #endregion Last Wishes

        #region Business

        BusinessAR,

        BusinessContracts,

        BusinessCorporations,

        BusinessPartnerships,

        StorageUnits,

        BusinessEmployer,

        BusinessExpenses,

        /// <summary>
        /// BusinessRentalUnits is 74, the last implicit value. Adding, removing or moving any
        /// member above it shifts the later values, and can make the tail collide with Misc = 75 or
        /// leave a gap before it.
        /// </summary>
        BusinessRentalUnits,

        #endregion Business

        #endregion Level 3

        #region Higher Level Categories

        /// <summary>
        /// From here each value is written out, so these numbers stay fixed whatever changes above.
        /// </summary>
        Misc = 75,

        Collectibles = 76,

        Timeshare = 77,

        Keys = 78,

        Guns = 79,

        SafeDepositBox = 80,

        TravelRewards = 81,

        DocumentsMarriage = 82,

        DocumentsBirth = 83,

        DocumentsBaptismal = 84,

        DocumentsDivorce = 85,

        DocumentsPassport = 86,

        DocumentsSocialSecurityCard = 87,

        DocumentsWillLivingWillTrust = 88,

        DocumentsLivingWill = 89,

        DocumentsLivingTrust = 90,

        GeneralPowerOfAttorneyPro = 91,

        DurablePowerOfAttorneyPro = 92,

        LimitedPowerOfAttorneyPro = 93,

        SpringingDurablePowerOfAttorneyPro = 94,

        DocumentsPowerOfAttorneyPro = 95,

        DocumentsWillLivingWillTrustPro = 96,

        DocumentsLivingWillPro = 97,

        DocumentsLivingTrustPro = 98,

        DocumentsWillPro = 99,

        #endregion Higher Level Categories

        #region Individual Forms

        Passwords = 100,

        FinancialInsuranceDisabilityPro = 101,

        FinancialInsuranceAutoPro = 102,

        FinancialInsuranceHome = 103,

        FinancialInsuranceRental = 104,

        FinancialInsuranceLandlord = 105,

        FinancialInsuranceHomePro = 106,

        FinancialInsuranceRentalPro = 107,

        FinancialInsuranceLandlordPro = 108,

        FinancialInsuranceLifePro = 109,

        FinancialDebtsIOweMortgagePro = 110,

        FinancialInsuranceOfficePro = 111,

        #endregion Individual Forms

        #region Newest Items

        VideoTribute = 112,

        Cemetery = 113,
        
        /// <summary>
        /// LovedOnes, at 114, is the highest value, well inside the range a short can hold.
        /// </summary>
        LovedOnes = 114,

        #endregion Newest Items
    }
}
