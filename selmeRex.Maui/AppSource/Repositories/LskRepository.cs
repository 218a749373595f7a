/*
 * Fetches the account's addresses through the REST service and caches them as Lsk items, each
 * stamped with a seasonal day or night illustration. GetLsks refills the cache, and GetLsk only
 * searches what the last GetLsks call left, so GetLsks must run first.
 */
using selmeRex.Core.Interfaces.Repositories;
using selmeRex.Core.Interfaces.Services;
using selmeRex.Core.Models;
using selmeRex.Core.SettingsStorage;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace selmeRex.Maui.AppSource.Repositories
{
    public class LskRepository : ILskRepository
    {
        protected IRestService _rest { get; set; }
        /// <summary>
        /// Holds the items from the latest GetLsks, and callers get this same list instance, which
        /// the next fetch clears.
        /// </summary>
        private IList<Lsk> list = new List<Lsk>();
        public LskRepository(IRestService restService)
        {
            _rest = restService;
        }

        public Lsk GetLsk(string lskId)
        {
            // Matches on AddressId, which comes from the address's V field, and with no match or
            // an empty cache the result is null.
            return list.Where(x => x.AddressId == lskId).FirstOrDefault()!;
        }

        public IList<Lsk> GetLsks()
        {
            // The cache is refilled from the fetched addresses on every call, so an address is never
            // held twice.
            list.Clear();
            // Waits for the address request here, so a failed request surfaces as an exception.
            var addressListResp = new ObservableCollection<AccountAddressModel>(_rest.GetAddressesList().Result);
            if (addressListResp.Count != 0)
            {
                foreach (AccountAddressModel address in addressListResp)
                {
                    // Flsk fills both Flsk and AddressLsk, and the clock is read again for each
                    // address.
                    list.Add(new Lsk
                    {
                        Type = GetIllustrationType(),
                        Title = address.City,
                        Address = address.Address,
                        AddressId = address.V,
                        Flsk = address.Flsk,
                        AddressLsk = address.Flsk,
                        UkName = address.UkName
                    });
                }
            }
            // Runs even when no addresses came back, clearing the deleting flag and persisting
            // settings.
            SettingsApp.App_IsDeleting = false;
            SettingsApp.SaveSettings();
            return list;
        }

        private IllustrationConditionType GetIllustrationType()
        {
            IllustrationConditionType result = IllustrationConditionType.SpringDay; // Резервные данные (что то пошло не так)
            // Months map to seasons in three-month blocks, with December through February as
            // winter, and hours 6 through 18 inclusive count as day, so 18:59 in July gives
            // SummerDay and 19:00 gives SummerNight.
            switch (DateTime.Now.Month)
            {
                case 3:
                case 4:
                case 5:
                    if ((DateTime.Now.Hour >= 6) && (DateTime.Now.Hour <= 18)) result = IllustrationConditionType.SpringDay;
                    else result = IllustrationConditionType.SpringNight;
                    break;
                case 6:
                case 7:
                case 8:
                    if ((DateTime.Now.Hour >= 6) && (DateTime.Now.Hour <= 18)) result = IllustrationConditionType.SummerDay;
                    else result = IllustrationConditionType.SummerNight;
                    break;
                case 9:
                case 10:
                case 11:
                    if ((DateTime.Now.Hour >= 6) && (DateTime.Now.Hour <= 18)) result = IllustrationConditionType.AutumnDay;
                    else result = IllustrationConditionType.AutumnNight;
                    break;
                case 12:
                case 1:
                case 2:
                    if ((DateTime.Now.Hour >= 6) && (DateTime.Now.Hour <= 18)) result = IllustrationConditionType.WinterDay;
                    else result = IllustrationConditionType.WinterNight;
                    break;
            }
            return result;
        }
    }
}
