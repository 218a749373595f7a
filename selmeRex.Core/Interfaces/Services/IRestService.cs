using System.Collections.ObjectModel;
using selmeRex.Core.Models;

namespace selmeRex.Core.Interfaces.Services;

public interface IRestService
{
	/// <summary>
	/// Авторизация
	/// </summary>
	/// <param name="login">email</param>
	/// <param name="password">пароль</param>
	Task<SignResultModel> SignIn(string login, string password);

	/// <summary>
	/// Регистрация пользователя
	/// </summary>
	/// <param name="login">email</param>
	/// <param name="password">пароль</param>
	Task<SignResultModel> SignUp(string login, string password);

	/// <summary>
	/// Получение access token,
	/// чтобы последующие запросы, к серверу API, имели корректные данные
	/// </summary>
	Task<AccessTokenModel> GetAccessToken();

	/// <summary>
	/// Получить access token, для возможности оплаты без регистрации
	/// </summary>
	Task<AccessTokenModel> GetAccessTokenForPaymentWOReg();

	/// <summary>
	/// Получить список адресов выбранного типа
	/// </summary>
	/// <param name="addressType">Тип получаемых данных</param>
	Task<ObservableCollection<AddressModel>?> GetAddress(AddressType addressType);

	/// <summary>
	/// Добавить адрес
	/// </summary>
	/// <param name="password">пароль лицевого счёта</param>
	Task<ApiResultModel> AddAddress(string password);

	/// <summary>
	/// Удалить адрес (лицевой счёт)
	/// </summary>
	/// <param name="flatId">квартира</param>
	Task<ApiResultModel> DeleteAddress(string flatId);

	/// <summary>
	/// Получить список родительсских адресов(улица-дом-квартира) и дочерних адресов
	/// </summary>
	Task<ObservableCollection<AccountAddressModel>?> GetAddressesList();

	/// <summary>
	/// Получить список счетов для оплаты(долги)
	/// </summary>
	/// <param name="lskId">id лицевого счета</param>
	Task<ObservableCollection<DebtModel>?> GetDebts(string lskId);

	/// <param name="lskId">id лицевого счета</param>
	Task<ObservableCollection<CountModel>?> GetCounts(string lskId);

	/// <summary>
	/// Получить список счетчиков
	/// </summary>
	/// <param name="lskId">id лицевого счёта</param>
	/// <returns>Возвращает список счётчиков </returns>
	Task<ObservableCollection<CounterModel>?> GetCounters(string lskId);

	/// <summary>
	/// Подать показания
	/// </summary>
	/// <param name="volume">объём</param>
	/// <param name="num">какой по номеру 1...7 тариф</param>
	/// <param name="counterId">id счетчика</param>
	Task<ApiResultModel> SetCounters(string volume, int num, string crc, string counterId);

	/// <summary>
	/// Уставноить сумму предоплаты
	/// </summary>
	/// <param name="sum">сумма</param>
	/// <param name="periods">периоды</param>
	/// <param name="exts">Дополнительные доп. параметры для счетов УК. ("/" for doc parse as string[])</param>
	Task<ObservableCollection<PayDebtModel>?> SetPrepay(string sum, string[]? periods = null, string[]? exts = null);

	Task<ObservableCollection<PayDebtModel>?> SetPrepayForPaymentWOReg(string sum);

	/// <param name="lskId">id лицевого счёта</param>
	Task<ObservableCollection<PayHistoryModel>?> GetPaysHistory(string lskId);

	/// <summary>
	/// Получить ссылку на оплату
	/// </summary>
	/// <param name="sum">сумма</param>
	/// <param name="paymentType">тип оплаты картой</param>
	/// <param name="periods">периоды</param>
	/// <param name="exts">Дополнительные доп. параметры для счетов УК. ("/" for doc parse as string[])</param>
	Task<PaymentLinkModel?> SetMkPay(decimal? sum, string paymentType, string[]? periods = null, string[]? exts = null);

	/// <summary>
	/// Получить ссылку на оплату без регистрации
	/// </summary>
	/// <param name="sum">сумма</param>
	/// <param name="paymentType">тип оплаты картой</param>
	Task<PaymentLinkModel?> SetMkPayForPaymentWOReg(decimal? sum, string paymentType);

	/// <summary>
	/// Получить ссылку на скачивание VPAY формы
	/// </summary>
	/// <param name="sum">сумма</param>
	/// <param name="optype">фиксированный тип оплаты - 1</param>
	Task<VpayModel?> GetVpay(string sum, string optype);

	Task<ObservableCollection<AboutUKModel>?> GetUKInfo(string lskId);

	/// <summary>
	/// Получить список для оплаты
	/// </summary>
	/// <param name="lskId">id лицевого счёта</param>
	/// <returns>Возвращает список для оплаты</returns>
	Task<ObservableCollection<PayDebtModel>?> GetPayDebt(string lskId);

	/// <summary>
	/// Отправка имени пользователя на сервер
	/// </summary>
	Task<ApiResultModel> SetUserName(string userName);

	/// <summary>
	/// Отправка email пользователя на сервер
	/// </summary>
	/// <param name="userEmail">email пользователя</param>
	Task<ApiResultModel> SetUserEmail(string userEmail);

	/// <summary>
	/// Отправка сообщения на сервер
	/// </summary>
	/// <param name="message">сообщение</param>
	/// <param name="userName">Имя отправителя</param>
	/// <param name="userEmail">Email отправителя</param>
	Task<ApiResultModel> SetMessage(string message, string? userName = null, string? userEmail = null);
}
