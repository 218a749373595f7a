/*
 * Shows the meter counters of the current personal account in a carousel and lets the user enter
 * new readings and submit them. Scroll and ItemsSource events keep only the centred carousel
 * item's image at full scale. Tapping a reading opens a popup, stores the entered value in the
 * view model's NewVolumes and shows the difference. Abort puts back the old value. Confirm sends
 * each counter's consumption through the REST service one at a time under a loading overlay,
 * collects the replies into Results, shows them in a popup and then reloads the counters.
 */
using SettingsStorage = selmeRex.Core.SettingsStorage;
using AiForms.Dialogs;
using CommunityToolkit.Maui.Views;
using selmeRex.Core;
using selmeRex.Core.Interfaces.Services;
using selmeRex.Core.Interfaces.ViewModels;
using selmeRex.Core.Models;
using selmeRex.Maui.AppSource.Models;
using selmeRex.Maui.AppSource.Views.Controls;
using System.Collections.Generic;

namespace selmeRex.Maui.AppSource.Views.Pages;
public partial class LskCountersPage : BaseContentPage
{
	public LskCountersPage(INavigationService navigationService, ILskCountersPageViewModel viewModel) : base(navigationService)
	{
		BindingContext = viewModel;

		_rest = SettingsStorage.SettingsApp.App_RestService;
		InitializeComponent();
		Results = new List<CountersResultsPopupModel>();
		SizeChanged += LskCountersPageSizeChanged;
	}

	private IRestService _rest;
	private ILskCountersPageViewModel viewModel => BindingContext as ILskCountersPageViewModel;
	private ApiResultModel resultModels = new ApiResultModel();
	/// <summary>
	/// Position of the counter now being sent during submission; reset to 0 after each confirm.
	/// </summary>
	private int counterIndex = 0;

	double lastCenterItemIndex;
	const double CounterValueChangeViewHeight = 130;
	public CounterModel CurrentCounter;
	private double dif;
	/// <summary>
	/// Per-counter send outcomes for the results popup; cleared after it closes so submissions
	/// don't pile up.
	/// </summary>
	private List<CountersResultsPopupModel> Results;

	/// <summary>
	/// Gives scale 1 to the item whose Position equals centerItemIndex and 0 to every other item,
	/// and only assigns when the value differs.
	/// </summary>
	private void UpdateImageScales(CarouselView carouselView, int centerItemIndex, bool animate = false)
	{
		foreach (var item in carouselView.ItemsSource)
		{
			if (item is CounterCarouselItemViewModel counter)
			{
				var imageScale = counter.Position == centerItemIndex ? 1 : 0;

				if (counter.IsImageScaleAnimated != animate)
				{
					counter.IsImageScaleAnimated = animate;
				}

				if (counter.ImageScale != imageScale)
				{
					
					counter.ImageScale = imageScale;
				}
			}
		}
	}

	protected override void OnSafeAreaChanged(Thickness safeArea)
	{
		titleLabel.Margin = new Thickness(0, safeArea.Top, 0, 0);
		// The bottom margin adds a fixed 69 to the safe-area inset.
		rootGrid.Margin = new Thickness(safeArea.Left, 0, safeArea.Right, safeArea.Bottom + 70 - 1);
	}

	protected override async void OnNavigatedTo(NavigatedToEventArgs args)
	{
		base.OnNavigatedTo(args);		

		titleLabel.Text = SettingsStorage.SettingsApp.Address_CurrentAddress;
		subTitleLabel.Text = $"Л/с №{SettingsStorage.SettingsApp.Address_CurrentLsk}, {SettingsStorage.SettingsApp.Address_CurrentCity}";
		ukNameLabel.Text = $"{SettingsStorage.SettingsApp.Address_UkName}";

		await Task.Delay(50);		
	}

	private void LskCountersPageSizeChanged(object sender, EventArgs e)
	{
		// A radius of half the width rounds the top edge into a full arc, e.g. width 400 gives
		// radius 200.
		var radius = Width / 2;
		roundRectangle.CornerRadius = new CornerRadius(radius, radius, 0, 0);
	}

	private void CarouselViewScrolled(object sender, ItemsViewScrolledEventArgs e)
	{
		var carousel = sender as CarouselView;	
		// Rescales only when the centred item actually changes, not on every scroll event.
		if (lastCenterItemIndex != e.CenterItemIndex)
		{
			UpdateImageScales(carousel, e.CenterItemIndex);
		}

		lastCenterItemIndex = e.CenterItemIndex;

		var vm = carousel.CurrentItem as CounterCarouselItemViewModel;
		CurrentCounter = vm.Counter;
	}

	private void CarouselViewPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		var carousel = sender as CarouselView;
		if (e.PropertyName == CarouselView.ItemsSourceProperty.PropertyName)
		{
			// A new ItemsSource has fresh item objects, so scales are reapplied from the view
			// model's current index.
			UpdateImageScales(carousel, viewModel.CurrentCounterIndex);
		}
	}

	private async void ChangeCounterReadingsTapped(object sender, TappedEventArgs e)
	{
		await ChangeCounterReadings(sender);
	}

	public async Task ChangeCounterReadings(object sender)
	{
		var consEntry = sender as Label;
		// The related labels and the abort border are looked up by name two parents above the
		// tapped label.
		var difLabel = consEntry.Parent.Parent.FindByName<Label>("difLabel");
		var consumptionLabel = consEntry.Parent.Parent.FindByName<Label>("consumptionLabel");
		var abordButtonBorder = consEntry.Parent.Parent.FindByName<Border>("abordButtonBorder");

		var popup = new ChangeCounterReadingsPopup(Math.Min(SettingsStorage.SettingsApp.App_PopupWidth - 60, 400), viewModel.CurrentCounter);

		var result = await this.ShowPopupAsync(popup);

		if (result is double newReading)
		{
			viewModel.NewVolumes[consEntry.ClassId] = newReading.ToString();

			// Shows six integer digits and three decimals, e.g. 125.5 becomes 000125.500.
			consEntry.Text = string.Format("{0:000000.000}", newReading);


			// Example: stored counter 120, new reading 125.5 gives dif 5.5, shown as "+5.50" in
			// green with the abort button visible.
			dif = newReading - viewModel.CurrentCounter.Counter;
			if (dif > 0)
			{
				difLabel.Text = string.Format("+{0:f2}", dif);
				difLabel.TextColor = Colors.Green;
				abordButtonBorder.IsVisible = true;
			}
			else if (dif == 0)
			{
				difLabel.Text = "";
				abordButtonBorder.IsVisible = false;
				consumptionLabel.IsVisible = false;
			}
			else if (dif < 0)
			{
				difLabel.Text = string.Format("{0:f2}", dif);
				difLabel.TextColor = Colors.Red;
				abordButtonBorder.IsVisible = true;
			}
		}
	}

	private void AbordClicked(object sender, EventArgs e)
	{
		var contentButton = sender as SimpleToolkit.Core.ContentButton;
		var abordButton = contentButton.Parent.FindByName<Border>("abordButtonBorder");
		var consEntry = contentButton.Parent.FindByName<Label>("consEntry");
		var difLabel = contentButton.Parent.FindByName<Label>("difLabel");
		var consumptionLabel = contentButton.Parent.Parent.FindByName<Label>("consumptionLabel");

		// Subtracting the shown difference from the shown reading gives back the reading that was
		// there before the edit.
		consEntry.Text = string.Format("{0:000000.000}", Convert.ToDouble(consEntry.Text) - Convert.ToDouble(difLabel.Text));
		// Отменённые показания не передаются: остаются прежние
		viewModel.NewVolumes[consEntry.ClassId] = viewModel.Volumes[consEntry.ClassId];
		difLabel.Text = "";
		abordButton.IsVisible = false;
	}

	private async void OnConfirmTapped(object sender, EventArgs e)
	{
		await SetCountersValues();
		
		var popup = new CountersResultPopup(Math.Min(SettingsStorage.SettingsApp.App_PopupWidth - 60, 400), Results);
		await this.ShowPopupAsync(popup);

		// After the results popup closes, the counters are reloaded and the send index and results
		// are reset for the next submission.
		await Task.Delay(500);
		viewModel.ReloadCounters();
		counterIndex = 0;
		Results.Clear();
	}

	private async Task SetCountersValues()
	{
		await Task.Run(async () =>
		{
			await Loading.Instance.StartAsync(async (progress) =>
			{
				await Task.Delay(1);
				progress.Report(0);
				Loading.Instance.SetMessage("Идет передача показаний");
				foreach (var counter in viewModel.CounterModels)

				{
					var cons = GetCons(counter.Counter_id);
					// The second argument is the number of counters still to send, counting this
					// one, e.g. 3 counters give 3, 2, 1.
					resultModels = await _rest.SetCounters(cons, viewModel.CounterModels.Count - counterIndex, counter.Crc, counter.Counter_id);

					Results.Add(new CountersResultsPopupModel()
					{
						CounterId = counter.Counter_number,
						Volume = cons.Replace(",","."),
						Error_Msg = resultModels.error_msg
					});

					// Reports progress as a fraction from 0 to 1: with 4 counters, finishing the
					// second reports 0.5.
					progress.Report((100.0 / viewModel.CounterModels.Count * (counterIndex + 1)) * 0.01);
					await Task.Delay(1);

					counterIndex++;
				}
			});
		});
	}
	string GetCons(string key)
	{
		// Consumption is the new volume minus the stored one, e.g. 125.5 − 120 = 5.5, rounded to
		// two decimals and formatted with the current culture, which is why the caller swaps
		// commas for dots. Copying NewVolumes into Volumes afterwards means a later submission
		// without edits sends 0.
		var consumption = Convert.ToDouble(viewModel.NewVolumes[key]) - Convert.ToDouble(viewModel.Volumes[key]);
		viewModel.Volumes[key] = viewModel.NewVolumes[key];
		return Math.Round(consumption, 2).ToString();
	}
}
