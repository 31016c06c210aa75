/*
 * Help content lookup: a list of titles with string ids, and the detail for one id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BelbeLor.Core.Data.Models;

namespace BelbeLor.Core.Data.Interfaces
{
    public interface IHelpDataService
    {
        Task<IList<HelpTitle>> GetHelpTitles();

        Task<HelpDetail> Get(string id);
    }
}
