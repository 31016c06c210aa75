/*
 * Wraps one user search result for display. It keeps the raw result in Result and exposes its Name
 * and an AccountType glyph string picked from the text of the result's Id.
 */
using System;
using BelbeLor.Core.Data.Models.Users;
using BelbeLor.Core.UI.ViewModels;

namespace MelriZo.UI.Sponsors.Edit
{
    public class AdminUserSearchResultsViewModel : BaseViewModel
    {
        string name;
        string accountType;

        public AdminUserSearchResultsViewModel(UserSearchResult result)
        {
            Result = result;
            // The checks are independent, not else-if, so an Id containing several of these
            // markers ends with the last match. An Id containing none of them leaves AccountType
            // null.
            if (result.Id.Contains("facebook"))
            {
                AccountType = "\uf09a";
            }
            if (result.Id.Contains("google"))
            {
                AccountType = "\uf1a0";
            }
            if (result.Id.Contains("windowslive"))
            {
                AccountType = "\uf3ca";
            }
            Name = result.Name;
        }

        public string Name
        {
            get { return name; }
            set
            {
                if (!value.Equals(name))
                {
                    name = value;
                    OnPropertyChanged(nameof(Name));
                }
            }
        }

        public string AccountType
        {
            get { return accountType; }
            set
            {
                if (!value.Equals(accountType))
                {
                    accountType = value;
                    OnPropertyChanged(nameof(AccountType));
                }
            }
        }

        public UserSearchResult Result { get; set; }
    }
}
