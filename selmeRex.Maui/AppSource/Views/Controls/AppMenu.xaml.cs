/*
 * A menu overlay that stays hidden and transparent until Show is called. Show raises Presenting,
 * makes the view visible, tracks the window's safe-area insets as the root grid's margin, fills
 * the user name and email from app settings, and plays a staged entrance animation. Hide stops the
 * safe-area tracking and fades out; only an uncancelled fade makes the view invisible and raises
 * Hidden. Show aborts both named animations, so reopening during a fade-out wins. Logout clears
 * stored login and address settings, saves them and replaces the main page with the auth page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using SimpleToolkit.Core;

namespace selmeRex.Maui.AppSource.Views.Controls;

public partial class AppMenu : ContentView
{
    /// <summary>
    /// Names passed to Commit and AbortAnimation so a running show or hide can be cancelled by key.
    /// </summary>
    private const string ShowAnimationKey = "ShowAnimation";
    private const string HideAnimationKey = "HideAnimation";
    /// <summary>
    /// Milliseconds; the Add ranges in Show are fractions of this, e.g. the buttons' 0.35–0.55 slot
    /// runs from 315 to 495 ms.
    /// </summary>
    private const uint ShowAnimationLength = 900;

    public static readonly BindableProperty CurrentLskProperty = BindableProperty.Create(
        propertyName: nameof(CurrentLsk),
        returnType: typeof(selmeRex.Core.Models.Lsk),
        declaringType: typeof(AppMenu),
        defaultValue: null,
        defaultBindingMode: BindingMode.TwoWay,
        propertyChanged: OnCurrentLskChanged);

    public static readonly BindableProperty LsksProperty = BindableProperty.Create(
        propertyName: nameof(Lsks),
        returnType: typeof(IList<selmeRex.Core.Models.Lsk>),
        declaringType: typeof(AppMenu),
        defaultValue: null,
        defaultBindingMode: BindingMode.OneWay,
        propertyChanged: OnLsksChanged);

    public virtual selmeRex.Core.Models.Lsk CurrentLsk
    {
        get => (selmeRex.Core.Models.Lsk)GetValue(CurrentLskProperty);
        set => SetValue(CurrentLskProperty, value);
    }

    public virtual IList<selmeRex.Core.Models.Lsk> Lsks
    {
        get => (IList<selmeRex.Core.Models.Lsk>)GetValue(LsksProperty);
        set => SetValue(LsksProperty, value);
    }

    public event EventHandler Hidden;
    public event EventHandler Presenting;

    /// <summary>
    /// Subscriptions go straight to the button's own Clicked event, so this control keeps no
    /// handler list of its own.
    /// </summary>
    public event EventHandler ChangeUserInformationClicked
    {
        add => userInformationButton.Clicked += value;
        remove => userInformationButton.Clicked -= value;
    }

    /// <summary>
    /// Starting invisible and at zero opacity means the menu only appears through Show.
    /// </summary>
    public AppMenu()
    {
        Opacity = 0;
        IsVisible = false;
        InitializeComponent();
    }

    public void Show()
    {
        Presenting?.Invoke(this, EventArgs.Empty);

        IsVisible = true;

        // Paired with the unsubscribe in Hide, so each Show must be matched by a Hide.
        Application.Current.MainPage.Window.SubscribeToSafeAreaChanges(OnSafeAreaChanged);
        FillUserInfo();

        this.AbortAnimation(ShowAnimationKey);
        // A hide still running would make the menu invisible again when it ends.
        this.AbortAnimation(HideAnimationKey);

        Animation	animation = new();

        // Splits the stack's children: for ContentButton children the inner Content is animated
        // rather than the button, and every other child is treated as a separator line.
        List<View>	buttons = [.. buttonsStackLayout.Where(v => v is ContentButton).Cast<ContentButton>().Select(b => b.Content)],
                    lines = [.. buttonsStackLayout.Where(v => !(v is ContentButton)).Cast<View>()];

				// Reset to zero so every Show starts from the same state, even after an
				// interrupted run.
				buttons.ForEach(b => b.Opacity = 0);
				lines.ForEach(l => l.Opacity = 0);

				Opacity = 0;

				Animation showOpacityAnimation = new(d => Opacity = d, 0, 1);
				Animation showScalingAnimation = new(d => lsksAbsoluteLayout.Scale = d, 0.75, 1);
				Animation showButtonsAnimation = new(d =>
				{
					foreach (View b in buttons)
					{
						// At d = 0 a 40 px tall item sits 6 px lower (40 × 0.15) and slides up to
						// 0 as d reaches 1.
						b.TranslationY = b.Height * 0.15 * (1 - d);
						b.Opacity = d;
					}
				});
				Animation showLinesAnimation = new(d =>
				{
					foreach (View l in lines)
					{
						l.ScaleX = d;
						// Lines are fully opaque once d reaches 1/3, while their spring-eased
						// horizontal scale continues to 1.
						l.Opacity = Math.Min(d * 3, 1);
					}
				}, 0, 1, Easing.SpringOut);

				animation.Add(0, 0.4, showOpacityAnimation);
				animation.Add(0, 0.4, showScalingAnimation);
				animation.Add(0.35, 0.55, showButtonsAnimation);
				animation.Add(0.50, 1, showLinesAnimation);
				// The callback ignores its cancelled flag and snaps every animated value to its
				// end state.
				animation.Commit(this, ShowAnimationKey, length: ShowAnimationLength, finished: (d, b) =>
				{
						Opacity = 1;
						lsksAbsoluteLayout.Scale = 1;
						foreach (View button in buttons)
						{
								button.TranslationY = 0;
								button.Opacity = 1;
						}
						foreach (View l in lines)
						{
								l.ScaleX = 1;
								l.Opacity = 1;
						}
				});
		}

    public void Hide()
    {
        Application.Current.MainPage.Window.UnsubscribeFromSafeAreaChanges(OnSafeAreaChanged);
        this.AbortAnimation(HideAnimationKey);

        // A 250 ms fade from 1 to 0.
        new Animation(d => Opacity = d, 1, 0).Commit(this, HideAnimationKey, length: 250, finished: (d, b) =>
        {
            // The flag is true when the fade was cancelled, e.g. by Show; visibility is then left
            // alone so the reopened menu stays on screen.
            if (!b)
            {
                IsVisible = false;
                // Opacity is restored while the view is invisible; Show sets it back to 0 before
                // animating anyway.
                Opacity = 1;
                Hidden?.Invoke(this, EventArgs.Empty);
            }
        });
    }

    /// <summary>
    /// Keeps the menu content clear of notches and system bars.
    /// </summary>
    private void OnSafeAreaChanged(Thickness safeArea) => rootContentGrid.Margin = safeArea;

    private void CloseButtonClicked(object sender, EventArgs e) => Hide();

    private static void OnCurrentLskChanged(BindableObject bindable, object oldValue, object newValue)
    {
    }

    private static void OnLsksChanged(BindableObject bindable, object oldValue, object newValue)
    {
    }

    private void LsksGridContainerSizeChanged(object sender, EventArgs e)
    {
        double dimension = Math.Min(lsksAbsoluteLayout.Width, lsksAbsoluteLayout.Height);
        double marginVertical = (lsksAbsoluteLayout.Height - dimension) / 2;
        double marginHorizontal = (lsksAbsoluteLayout.Width - dimension) / 2;
    }

    /// <summary>
    /// An empty stored value falls back to a placeholder text.
    /// </summary>
    public void FillUserInfo()
    {
        // Устанавливаем имя пользователя
        if (Core.SettingsStorage.SettingsApp.User_Name != "")
        {
            userNameLabel.Text = Core.SettingsStorage.SettingsApp.User_Name;
        }
        else
        {
            userNameLabel.Text = "Ваше имя";
        }

        // Устанавливаем адрес эл. почты пользователя
        if (Core.SettingsStorage.SettingsApp.User_Email != "")
        {
            userEmailLabel.Text = Core.SettingsStorage.SettingsApp.User_Email;
        }
        else
        {
            userEmailLabel.Text = "Ваш Email";
        }
    }

		private void LogoutClicked(object sender, EventArgs e)
		{
			// Login and address fields are cleared and persisted before the main page is swapped,
			// so the auth page starts with no stored session.
			Core.SettingsStorage.SettingsApp.Auth_IsLoggedIn = false;
			Core.SettingsStorage.SettingsApp.Address_CurrentAddress = "";
			Core.SettingsStorage.SettingsApp.Address_CurrentCity = "";
			Core.SettingsStorage.SettingsApp.Address_CurrentFlsk = "";
			Core.SettingsStorage.SettingsApp.Address_FlatId = "";

			Core.SettingsStorage.SettingsApp.SaveSettings();
			Application.Current.MainPage = new Pages.AuthPage();
		}
}
