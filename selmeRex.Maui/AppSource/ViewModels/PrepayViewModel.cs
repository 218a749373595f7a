using System.Collections.ObjectModel;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using selmeRex.Core.Interfaces.Services;
using selmeRex.Core.Models;
using selmeRex.Core.SettingsStorage;

namespace selmeRex.Maui.AppSource.ViewModels
{
    /// <summary>
    /// Модель представления страницы предоплаты: распределение суммы по периодам и договорам и оплата
    /// </summary>
    public partial class PrepayViewModel : ObservableObject
    {
        readonly IRestService _rest;
        readonly string[] periods;
        readonly string[] exts;

        [ObservableProperty] ObservableCollection<PrepayGroup> prepayModels;
        [ObservableProperty] decimal totalSum;
        [ObservableProperty] string paymentType;

        public PrepayViewModel(ObservableCollection<PayDebtModel> payDebtModels, string sum, string[] periods, string[] exts)
        {
            _rest = SettingsApp.App_RestService;
            this.periods = periods;
            this.exts = exts;
            TotalSum = Convert.ToDecimal(sum, System.Globalization.CultureInfo.InvariantCulture);
            PrepayModels = new ObservableCollection<PrepayGroup>((payDebtModels ?? new ObservableCollection<PayDebtModel>())
                .GroupBy(model => model.Period)
                .Select(group => new PrepayGroup(group.Key, group)));
            SaveChangesCommand = new RelayCommand(() => { });
        }

        /// <summary>
        /// Выбранные периоды (для назначения платежа)
        /// </summary>
        public string SelectedPeriodString => string.Join(", ", periods.Concat(exts));

        /// <summary>
        /// Идентификатор услуги (не выбирается на этой странице)
        /// </summary>
        public int ServiceId { get; set; }

        public ICommand SaveChangesCommand { get; }

        /// <summary>
        /// Получает ссылку на оплату выбранных периодов и договоров и открывает её в браузере
        /// </summary>
        public async Task SendPay(string json, CancellationToken cancellationToken)
        {
            var paymentLink = await _rest.SetMkPay(TotalSum, PaymentType, periods, exts);
            if (paymentLink?.link != null)
                await Browser.Default.OpenAsync(paymentLink.link);
        }
    }

    /// <summary>
    /// Группа распределения предоплаты: период (или "999999" для договоров) и его сумма
    /// </summary>
    public class PrepayGroup : Grouping<string, PayDebtModel>
    {
        public PrepayGroup(string name, IEnumerable<PayDebtModel> items) : base(name, items) { }

        public double Sum => Enumerable.Sum(this, model => model.Sum);
    }
}
