namespace Torritix.Tribbles.Plugins.Warranty.Repositories
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using Torritix.Tribbles.Plugins.Warranty.Contracts;

    /// <summary>
    /// the interface of warranty information repository
    /// </summary>
    public interface IWarrantyInfoRepository
    {
        /// <summary>
        /// call service to get warranty
        /// </summary>
        /// <param name="serviceTag">the tag of machine</param>
        /// <returns>the raw warranty info</returns>
        Task<IEnumerable<WarrantyInfo>> GetWarranties(string serviceTag);
    }
}
