using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using selmeRex.Core.Models;

namespace selmeRex.Maui.AppSource.Views.Controls;

/// <summary>
/// Карточки лицевых счетов с иллюстрациями. Нажатие на карточку делает её лицевой счёт текущим
/// и вызывает событие <see cref="Closing"/>.
/// </summary>
public class IllustrationsCarouselView : ContentView
{
    private readonly VerticalStackLayout cardsLayout;
    private readonly IndicatorView indicatorView;
    private readonly Grid rootGrid;

    /// <summary>
    /// Кнопки карточек по лицевым счетам.
    /// </summary>
    private readonly Dictionary<Lsk, Button> cardButtons = new();

    public static readonly BindableProperty CurrentLskProperty = BindableProperty.Create(
        propertyName: nameof(CurrentLsk),
        returnType: typeof(Lsk),
        declaringType: typeof(IllustrationsCarouselView),
        defaultValue: null,
        defaultBindingMode: BindingMode.TwoWay,
        propertyChanged: OnCurrentLskChanged);

    public static readonly BindableProperty LsksProperty = BindableProperty.Create(
        propertyName: nameof(Lsks),
        returnType: typeof(IList<Lsk>),
        declaringType: typeof(IllustrationsCarouselView),
        defaultValue: null,
        defaultBindingMode: BindingMode.OneWay,
        propertyChanged: OnLsksChanged);

    /// <summary>
    /// Текущий лицевой счёт.
    /// </summary>
    public Lsk CurrentLsk
    {
        get => (Lsk)GetValue(CurrentLskProperty);
        set => SetValue(CurrentLskProperty, value);
    }

    /// <summary>
    /// Лицевые счета, по одной карточке на каждый.
    /// </summary>
    public IList<Lsk> Lsks
    {
        get => (IList<Lsk>)GetValue(LsksProperty);
        set => SetValue(LsksProperty, value);
    }

    /// <summary>
    /// Вызывается после выбора карточки (нужно открыть лицевой счёт <see cref="CurrentLsk"/>).
    /// </summary>
    public event EventHandler Closing;

    /// <summary>
    /// Вызывается, когда карточки начинают скрываться.
    /// </summary>
    public event EventHandler Hiding;

    /// <summary>
    /// Вызывается, когда карточки начинают показываться.
    /// </summary>
    public event EventHandler Presenting;

    public IllustrationsCarouselView()
    {
        cardsLayout = new VerticalStackLayout
        {
            Spacing = 20,
            Padding = new Thickness(20, 80, 20, 20)
        };

        indicatorView = new IndicatorView
        {
            HeightRequest = 6,
            Margin = new Thickness(0, 10)
        };

        rootGrid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Auto)
            }
        };
        rootGrid.Add(new ScrollView { Content = cardsLayout }, 0, 0);
        rootGrid.Add(indicatorView, 0, 1);

        Content = rootGrid;
    }

    /// <summary>
    /// Показывает карточки.
    /// </summary>
    public void Show()
    {
        Presenting?.Invoke(this, EventArgs.Empty);

        rootGrid.IsVisible = true;
    }

    /// <summary>
    /// Скрывает карточки.
    /// </summary>
    public Task Hide()
    {
        Hiding?.Invoke(this, EventArgs.Empty);

        rootGrid.IsVisible = false;

        return Task.CompletedTask;
    }

    /// <summary>
    /// Задаёт индикатору число лицевых счетов и индекс текущего по переданной карусели;
    /// если число карточек уже не совпадает со списком (список изменён на месте), карточки пересоздаются.
    /// </summary>
    /// <param name="carouselView"> карусель, по которой считаются карточки </param>
    public void SetIndicatorViewCount(IllustrationsCarouselView carouselView)
    {
        var lsks = carouselView?.Lsks;

        if (carouselView != null && carouselView.cardButtons.Count != (lsks?.Count ?? 0))
            carouselView.CreateCards();

        indicatorView.Count = lsks?.Count ?? 0;
        indicatorView.CurrentIndex = lsks != null && carouselView.CurrentLsk != null
            ? lsks.IndexOf(carouselView.CurrentLsk)
            : -1;
    }

    private static void OnCurrentLskChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var view = (IllustrationsCarouselView)bindable;

        view.MarkCurrentCard();
        view.SetIndicatorViewCount(view);
    }

    private static void OnLsksChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var view = (IllustrationsCarouselView)bindable;

        view.CreateCards();
        view.SetIndicatorViewCount(view);
    }

    /// <summary>
    /// Пересоздаёт карточки по <see cref="Lsks"/>.
    /// </summary>
    private void CreateCards()
    {
        cardsLayout.Children.Clear();
        cardButtons.Clear();

        if (Lsks == null)
        {
            return;
        }

        foreach (var lsk in Lsks)
        {
            if (lsk == null || cardButtons.ContainsKey(lsk))
            {
                continue;
            }

            var image = new Image
            {
                Source = LskViewConfig.GetLskViewConfig(lsk.Type).Flattened,
                Aspect = Aspect.AspectFill,
                HeightRequest = 150
            };
            var imageTap = new TapGestureRecognizer();
            imageTap.Tapped += (sender, e) => SelectLsk(lsk);
            image.GestureRecognizers.Add(imageTap);

            var button = new Button
            {
                Text = $"{lsk.Address}\nЛ/с №{lsk.AddressLsk}, {lsk.Title}",
                LineBreakMode = LineBreakMode.WordWrap
            };
            button.Clicked += (sender, e) => SelectLsk(lsk);

            cardButtons[lsk] = button;
            cardsLayout.Children.Add(new VerticalStackLayout
            {
                Children = { image, button }
            });
        }

        MarkCurrentCard();
    }

    /// <summary>
    /// Выделяет карточку текущего лицевого счёта.
    /// </summary>
    private void MarkCurrentCard()
    {
        foreach (var (lsk, button) in cardButtons)
        {
            var isCurrent = lsk == CurrentLsk;

            button.FontAttributes = isCurrent ? FontAttributes.Bold : FontAttributes.None;
            button.BorderWidth = isCurrent ? 2 : 0;
        }
    }

    /// <summary>
    /// Делает лицевой счёт текущим и вызывает <see cref="Closing"/>.
    /// </summary>
    /// <param name="lsk"> выбранный лицевой счёт </param>
    private void SelectLsk(Lsk lsk)
    {
        CurrentLsk = lsk;

        Closing?.Invoke(this, EventArgs.Empty);
    }
}
