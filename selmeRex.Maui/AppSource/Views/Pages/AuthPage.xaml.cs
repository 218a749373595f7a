/*
 * Sets up the sign-in page and sizes its header to the page width. The constructor attaches an
 * auth view model, stores the popup width in device-independent units and saves settings, then
 * picks a header illustration from the current season and hour. Size-changed handlers keep the
 * header grids and image border in step with the page width and redraw the graphics view.
 */
using AndreasReitberger.Maui;
using CommunityToolkit.Maui.Core.Platform;
using selmeRex.Core;
using selmeRex.Core.Models;
using selmeRex.Maui.AppSource.ViewModels;
using selmeRex.Maui.AppSource.Views.Controls;
using OnScreenSizeMarkup.Maui.Helpers;
using selmeRex.Core.SettingsStorage;

namespace selmeRex.Maui.AppSource.Views.Pages;

public partial class AuthPage : ContentPage
{
    /// <summary>
    /// Re-evaluated on every read, so it follows the current Width; a page 400 wide on a medium
    /// screen gives 400 * 0.98 = 392.
    /// </summary>
    double headerHeight => OnScreenSizeHelpers.Instance.GetScreenSizeValue<double>(
                bigFHD: Width * 1.2,
                fHD: Width * 1.2,
                medium: Width * 0.98,
                lessMedium: Width * 1.14,
                small: Width * 1.2,
                verySmall: Width * 1.2
                );

    public AuthPage()
	{
        InitializeComponent();
        BindingContext = new AuthPageViewModel(Navigation);

        // Dividing physical pixels by density gives device-independent units, e.g. 1080 / 3 = 360.
        SettingsApp.App_PopupWidth = Microsoft.Maui.Devices.DeviceDisplay.Current.MainDisplayInfo.Width / Microsoft.Maui.Devices.DeviceDisplay.Current.MainDisplayInfo.Density;

        SettingsApp.SaveSettings();

        // Chosen only once, at construction, so the illustration stays as it is if the page stays
        // open past a season or hour boundary.
        headerImage.Source = LskViewConfig.GetLskViewConfig(GetIllustrationType()).Flattened;

        SizeChanged += AuthPageSizeChanged;
        headerGraphicsView.SizeChanged += HeaderGraphicsViewSizeChanged;
    }

    private void AuthPageSizeChanged(object? sender, EventArgs e)
    {
        grid.HeightRequest = headerHeight;
        headerGrid.HeightRequest = headerHeight;

        // The image border takes half the page width, e.g. 200 on a page 400 wide.
        headerImageBorder.WidthRequest = Width / 2;
    }

    private void HeaderGraphicsViewSizeChanged(object sender, EventArgs e)
    {
        // Forces the graphics view to redraw at its new size.
        headerGraphicsView.Invalidate();
    }

    private IllustrationConditionType GetIllustrationType()
    {
        // Months 1 to 12 are all covered below, so this default is always replaced.
        IllustrationConditionType illustrationType = IllustrationConditionType.SpringDay;

        // Если весна
        if (DateTime.Now.Month == 3 || DateTime.Now.Month == 4 || DateTime.Now.Month == 5)
        {
            // с 6:00 до 18:00
            if (DateTime.Now.Hour >= 6 && DateTime.Now.Hour <= 18)
            {
                illustrationType = IllustrationConditionType.SpringDay;
            }
            else // с 18:00 до 6:00
            {
                illustrationType = IllustrationConditionType.SpringNight;
            }
        }
        // Если лето
        else if (DateTime.Now.Month == 6 || DateTime.Now.Month == 7 || DateTime.Now.Month == 8)
        {
            // с 6:00 до 18:00
            if (DateTime.Now.Hour >= 6 && DateTime.Now.Hour <= 18)
            {
                illustrationType = IllustrationConditionType.SummerDay;
            }
            else // с 18:00 до 6:00
            {
                illustrationType = IllustrationConditionType.SummerNight;
            }
        }
        // Если осень
        else if (DateTime.Now.Month == 9 || DateTime.Now.Month == 10 || DateTime.Now.Month == 11)
        {
            // с 6:00 до 18:00
            if (DateTime.Now.Hour >= 6 && DateTime.Now.Hour <= 18)
            {
                illustrationType = IllustrationConditionType.AutumnDay;
            }
            else // с 18:00 до 6:00
            {
                illustrationType = IllustrationConditionType.AutumnNight;
            }
        }
        // Если зима
        else if (DateTime.Now.Month == 12 || DateTime.Now.Month == 1 || DateTime.Now.Month == 2)
        {
            // с 6:00 до 18:00
            if (DateTime.Now.Hour >= 6 && DateTime.Now.Hour <= 18)
            {
                illustrationType = IllustrationConditionType.WinterDay;
            }
            else // с 18:00 до 6:00
            {
                illustrationType = IllustrationConditionType.WinterNight;
            }
        }

        return illustrationType;
    }

    private void SignInUsernameEntryFocused(object sender, FocusEventArgs e)
    {
        // Only a blank entry gets the prefix; += appends, so whitespace-only text like "  "
        // becomes "  +7".
        if (string.IsNullOrWhiteSpace(((Entry)sender).Text))
        {
            ((Entry)sender).Text += "+7";
            ((Entry)sender).ShowKeyboardAsync();
        }
    }
}
