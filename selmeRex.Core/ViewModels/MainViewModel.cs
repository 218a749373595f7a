/*
 * Backs the main screen. It loads the user's accounts, picks the current one, and offers commands
 * to reload the list, delete the current address and open technical support. The saved flat id in
 * SettingsApp decides the first selection, and a successful deletion sets and saves a settings
 * flag before the list is reloaded. It also sets a snowfall flag from the current month and gives
 * each snow particle its starting state.
 */
using selmeRex.Core.Interfaces.Repositories;
using selmeRex.Core.Interfaces.Services;
using selmeRex.Core.Interfaces.ViewModels;
using selmeRex.Core.Models;
using selmeRex.Core.Particle;
using selmeRex.Core.Particle.Commands;
using selmeRex.Core.SettingsStorage;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace selmeRex.Core.ViewModels;

public class MainViewModel : BaseViewModel, IMainViewModel
{
    #region Fields

    private Lsk currentLsk;
    private IList<Lsk> lsks;
	private INavigation navigation { get; set; }

	private readonly IRestService restService;
    private readonly ILskService lskService;
    private readonly INavigationService navigationService;
	private bool _isSnowing;

    private ApiResultModel resultModels = new ApiResultModel();

    #endregion

    #region Properties

    public Lsk CurrentLsk
    {
        get => currentLsk;
        set
        {
            currentLsk = value;
            OnPropertyChanged(nameof(CurrentLsk));
        }
    }

    public IList<Lsk> Lsks
    {
        get => lsks;
        set
        {
            lsks = value;
            OnPropertyChanged(nameof(Lsks));
        }
    }

	public bool IsSnowing
	{
		get => _isSnowing;
		set => SetProperty(ref _isSnowing, value);
	}
	#endregion

	#region Commands
	public ICommand HelpCommand { get; init; }
    public ICommand TechnicalSupportCommand { get; init; }
    public ICommand AboutThisAppCommand { get; init; }
    public ICommand DeleteCurrentAddressCommand { get; init; }
    public ICommand GetLsksCommand { get; init; }
	#endregion

	public ICommand InitParticleCommand { get; }

	#region Constructors

	public MainViewModel(IRestService restService, ILskService lskService, INavigationService navigationService)
    {
        this.restService = restService;
        this.lskService = lskService;
        this.navigationService = navigationService;

        // The accounts are loaded synchronously, so Lsks is filled before the constructor returns.
        Lsks = lskService.GetLsks();

        if (SettingsApp.Address_FlatId == "")
        {
            CurrentLsk = Lsks.FirstOrDefault();
        }
        else
        {
            // If several accounts share the saved flat, the last match wins. With no match it
            // falls back to the first account, and with no accounts at all it gives null.
            CurrentLsk = Lsks.Where(t => t.AddressId == SettingsApp.Address_FlatId).LastOrDefault() ?? Lsks.FirstOrDefault();
        }

		#region Schnee fällt im Winter
		var currentMonth = DateTime.Now.Month;
		// True in the month equal to Month.December or any month from Month.January to
		// Month.February, and false otherwise. The value reflects the month at construction only.
		if (currentMonth == (int)Month.December || (int)Month.January <= currentMonth && currentMonth <= (int)Month.February)
		{
			IsSnowing = true;
		}
		else
		{
			IsSnowing = false;
		}
		#endregion

		#region Commands
		GetLsksCommand = new RelayCommand(() => GetLsks());

        HelpCommand = new RelayCommand(() => 
        {
        });
        TechnicalSupportCommand = new RelayCommand(() => { navigationService.GoTo(PageType.TechnicalSupportPage, null); });
        AboutThisAppCommand = new RelayCommand(() =>
        {
        });

        DeleteCurrentAddressCommand = new RelayCommand(() =>
        {
            // Blocks on the REST call. error_code 1 stops here with nothing changed, and any other
            // code counts as success.
            resultModels = restService.DeleteAddress(CurrentLsk.AddressId).Result;

            if (resultModels.error_code == "1")
            { //Error
                return;
            }
            else
            {
                // The flag is persisted with SaveSettings right away, before the list is reloaded.
                SettingsApp.App_IsDeleting = true;
                SettingsApp.SaveSettings();

                GetLsks();
            }            
        });

        #endregion

        InitParticleCommand = new GenericActionCommand<Particle.Controls.Particle>(
		(p) =>
		{
			// Initialize to random position at the top of the view
			p.Position.X = RandomData.GetDouble(400);
			p.Position.Y = 0;

			// Start particle in a downwards motion
			p.Velocity.Y = Math.Abs(p.Velocity.Y);

			// Make particle more transparent
			p.Color = p.Color.WithAlpha((float)RandomData.GetDouble(0.5, 0.9));
		});
	}


    /// <summary>
    /// Reloads the accounts and always selects the first one, without consulting Address_FlatId as
    /// the constructor does.
    /// </summary>
    public void GetLsks()
    {
        Lsks = lskService.GetLsks();

        CurrentLsk = Lsks.FirstOrDefault();
	}
	#endregion
}
