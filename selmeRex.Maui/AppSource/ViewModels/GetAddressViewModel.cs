/*
 * Backs an address picker for a street, house or flat. GetDataByType records the type, sets the
 * display word and starts a background load through the REST service taken from app settings. The
 * loaded list becomes both Searches and the unfiltered source allSearchSuggestions. Setting
 * SearchTerm re-filters that source by name prefix into SearchSuggestions, while ResetSearches
 * filters it by substring. Every property setter raises PropertyChanged for bindings.
 */
using selmeRex.Core.Interfaces.Services;
using selmeRex.Core.Models;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using static selmeRex.Core.SettingsStorage.SettingsApp;
namespace selmeRex.Maui.AppSource.ViewModels
{
    public class GetAddressViewModel : INotifyPropertyChanged
    {
        #region Переменные и свойства

        Core.Interfaces.Services.IRestService _rest;
        /// <summary>
        /// Set by GetDataByType and read inside GetAddress's task; if GetAddress runs first, the
        /// request uses the enum's default value.
        /// </summary>
        AddressType AddressType;
        bool isBusy;
        /// <summary>
        /// Unfiltered source for both filters; it holds the same collection instance as Searches,
        /// and filtering always builds new collections, so it is never narrowed.
        /// </summary>
        private ObservableCollection<AddressModel> allSearchSuggestions;
        private ObservableCollection<AddressModel> searchSuggestions;
        private ObservableCollection<AddressModel> searches;
        private string searchTerm;
        private string currentAddressType;
        public bool IsBusy
        {
            get => isBusy;
            set
            {
                isBusy = value;
                OnPropertyChanged();
            }
        }
        public ObservableCollection<AddressModel> SearchSuggestions { 
            get => searchSuggestions; 
            set
            {
                searchSuggestions = value;
                OnPropertyChanged();
            }
        }
        public ObservableCollection<AddressModel> Searches
        {
            get => searches;
            set
            {
                searches = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// The setter filters before raising its own change, so SearchSuggestions is already
        /// updated when bindings see the new term.
        /// </summary>
        public string SearchTerm { get => searchTerm; 
            set
            {
                searchTerm = value;
                UpdateSearchSuggestions();
                OnPropertyChanged();
            }
        }
        public string CurrentAddressType { get => currentAddressType; 
            set 
            { 
              currentAddressType = value;
              OnPropertyChanged();
            } 
        }
        #endregion

        #region Конструкторы
        public GetAddressViewModel()
        {
            _rest = App_RestService;
        }
        #endregion

        #region Методы
        /// <summary>
        /// Must run before GetAddress so the request and the caption use the same type.
        /// </summary>
        public void GetDataByType(AddressType addressType)
        {
            AddressType = addressType;
            CurrentAddressType = GetCurrentAddressType(addressType);
            GetAddress();
        }
        /// <summary>
        /// Gives the Russian word for the chosen type, or null for any other enum value.
        /// </summary>
        private string GetCurrentAddressType(AddressType addressType)
        {
            switch (addressType)
            {
                case AddressType.Street: return "улицу";
                case AddressType.House: return "дом";
                case AddressType.Flat: return "квартиру";
            }

            return null;
        }
        /// <summary>
        /// Получить данные
        /// </summary>
        public void GetAddress()
        {
            IsBusy = true;
            // The load runs on a pool task that is not awaited, so the caller returns at once with
            // IsBusy true; IsBusy turns false after the response is assigned or the request fails.
            _ = Task.Run(async () =>
            {
                try
                {
                    await Task.Delay(500);
                    // These setters run on the pool thread, so PropertyChanged is raised off the
                    // UI thread.
                    Searches = await _rest.GetAddress(AddressType);
                    allSearchSuggestions = Searches;
                    SearchSuggestions = allSearchSuggestions;
                    IsBusy = false;
                }
                catch (Exception)
                {
                    // No network, say: the list loads when the picker opens again.
                    IsBusy = false;
                }
            });
        }

        public void UpdateSearchSuggestions()
        {
            // Before the first load completes there is nothing to filter, and SearchSuggestions
            // keeps its current value.
            if (allSearchSuggestions == null)
                return;

            // Prefix match, case-insensitive: the term "le" keeps "Lenina" but drops "Ulitsa
            // Lenina".
            var filteredSearches = allSearchSuggestions
                .Where(s => s.name.ToLower().StartsWith(SearchTerm.ToLower()))
                .ToList();

            SearchSuggestions = new ObservableCollection<AddressModel>(filteredSearches);
        }
        public void ResetSearches()
        {
            // Unlike UpdateSearchSuggestions this matches anywhere in the name, so the term "le"
            // keeps "Ulitsa Lenina" too.
            SearchSuggestions = new ObservableCollection<AddressModel>(GetSearches(SearchTerm).ToList());
        }
        public IEnumerable<AddressModel> GetSearches(string searchTerm = null)
        {
            IEnumerable<AddressModel> query = allSearchSuggestions;

            // With a null term the source collection itself is returned unfiltered, and it is null
            // until a load succeeds.
            if (searchTerm != null)
                query = new ObservableCollection<AddressModel>(query.Where(s => s.name.ToLower().Contains(searchTerm.ToLower())).ToList());

            return query;
        }
        #endregion

        #region Для привязки через биндинг
        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters call this without
        /// arguments.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
