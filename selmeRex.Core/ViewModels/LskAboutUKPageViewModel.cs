/*
 * Loads information about the servicing organisation for an account on first navigation and
 * exposes it to bindings. A background task fetches the list through the REST service. It lifts
 * the organisation entry out into caption and name properties, publishes the remaining entries,
 * and sets the button visibility flags from which contact entries are present. CurrentState moves
 * from Loading to Empty, Success or Error, so the view can choose what to display.
 */
using System.Collections.ObjectModel;
using selmeRex.Core.Interfaces.Services;
using selmeRex.Core.Interfaces.ViewModels;
using selmeRex.Core.Models;
using selmeRex.Core.ViewModels.Parameters;

namespace selmeRex.Core.ViewModels
{
    public class LskAboutUKPageViewModel : BasePageViewModel, ILskAboutUKPageViewModel
    {
        /// <summary>
        /// Starts as Loading so the view shows progress before the first request. The view tells
        /// the states apart by these exact strings.
        /// </summary>
        string currentState = "Loading";
        public string CurrentState
        {
            get => currentState;
            set
            {
                currentState = value;
                OnPropertyChanged();
            }
        }

        string orgCaption;
        public string OrgCaption
        {
            get => orgCaption;
            set
            {
                orgCaption = value;
                OnPropertyChanged();
            }
        }

        string orgName;
        public string OrgName
        {
            get => orgName;
            set
            {
                orgName = value;
                OnPropertyChanged();
            }
        }

        bool isPhoneButtonVisible;
        public bool IsPhoneButtonVisible
        {
            get => isPhoneButtonVisible;
            set
            {
                isPhoneButtonVisible = value;
                OnPropertyChanged();
            }
        }

        bool isEmailButtonVisible;
        public bool IsEmailButtonVisible
        {
            get => isEmailButtonVisible;
            set
            {
                isEmailButtonVisible = value;
                OnPropertyChanged();
            }
        }

        bool isSiteButtonVisible;
        public bool IsSiteButtonVisible
        {
            get => isSiteButtonVisible;
            set
            {
                isSiteButtonVisible = value;
                OnPropertyChanged();
            }
        }

        ObservableCollection<AboutUKModel> infoUK;
        public ObservableCollection<AboutUKModel> InfoUK
        {
            get => infoUK;
            set
            {
                infoUK = value;
                OnPropertyChanged();
            }
        }

        readonly IRestService restService;

        public LskAboutUKPageViewModel(IRestService restService, INavigationService navigationService)
        {
            this.restService = restService;
        }

        public override void OnApplyFirstParameters(IParameters parameters)
        {
            base.OnApplyFirstParameters(parameters);

            // Only LskPageParameters carry the account id, so any other parameter type skips
            // loading and leaves the state unchanged.
            if (parameters is not LskPageParameters lskParameters)
                return;

            // Reset to Loading so that a repeated call shows progress again.
            CurrentState = "Loading";

            // The request runs on a pool thread and is not awaited, so the method returns at once
            // and the setters below raise change notifications from that thread.
            _ = Task.Run(async () =>
            {
                try
                {
                    // Список дополняется до публикации, чтобы привязка не читала его во время изменения
                    var infoUK = await restService.GetUKInfo(lskParameters.lskId);

                    // Caption and name come from the same entry, matched by its exact label. If no
                    // entry matches, both stay null.
                    OrgCaption = infoUK.Where(x => x.Label == "Обслуживающая организация").FirstOrDefault()?.Label;
                    OrgName = infoUK.Where(x => x.Label == "Обслуживающая организация").FirstOrDefault()?.Value;
                    // Removing the entry means the organisation appears only through OrgCaption
                    // and OrgName. When no such entry exists, Remove receives null, finds nothing
                    // and returns false.
                    infoUK.Remove(infoUK.Where(x => x.Label == "Обслуживающая организация").FirstOrDefault());
                    InfoUK = infoUK;

                    // Each button flag is true only when an entry with that exact label remains in
                    // the list.
                    IsPhoneButtonVisible = InfoUK.Where(x => x.Label == "Телефон обсл. организации").FirstOrDefault() is not null;
                    IsEmailButtonVisible = InfoUK.Where(x => x.Label == "E-mail обсл. организации").FirstOrDefault() is not null;
                    IsSiteButtonVisible = InfoUK.Where(x => x.Label == "Сайт обсл. организации").FirstOrDefault() is not null;
                
                    // Count is checked after the removal, so a response holding only the
                    // organisation entry yields Empty rather than Success.
                    if (InfoUK.Count == 0)
                    {
                        CurrentState = "Empty";
                    }
                    else
                    {
                        CurrentState = "Success";
                    }
                }
                catch (Exception)
                {
                    // Ошибка запроса (например, нет связи) показывается, а не бесконечная загрузка
                    CurrentState = "Error";
                }
            });  
        }
    }
}
