/*
 * Holds app-wide persisted settings as static properties of one class, which any code reads and
 * writes directly. Each MauiSetting attribute ties a property to a stored key and a default value,
 * and the MauiSettings base class writes the current values when SaveSettings is called, as
 * MainViewModel does after deleting an address. Because the state is static, every view model sees
 * the same values at once.
 */
using AndreasReitberger.Maui;
using AndreasReitberger.Maui.Attributes;
using selmeRex.Core.Interfaces.Services;

namespace selmeRex.Core.SettingsStorage;

/// <summary>
/// Every key Name equals its property name. Changing a Name leaves values saved under the old key
/// unread.
/// </summary>
public class SettingsApp : MauiSettings<SettingsApp>
{
    [MauiSetting(Name = "Auth_IsLoggedIn", DefaultValue = false)]
    public static bool Auth_IsLoggedIn { get; set; }

    [MauiSetting(Name = "Auth_AuthId", DefaultValue = "")]
    public static string Auth_AuthId { get; set; }

    [MauiSetting(Name = "User_Name", DefaultValue = "")]
    public static string User_Name { get; set; }

    [MauiSetting(Name = "User_Email", DefaultValue = "")]
    public static string User_Email { get; set; }

    /// <summary>
    /// default(bool) is false, the same default the properties marked false explicitly use.
    /// </summary>
    [MauiSetting(Name = "Address_IsFirstTimeAddAddress", DefaultValue = default(bool))]
    public static bool Address_IsFirstTimeAddAddress { get; set; }

    [MauiSetting(Name = "Address_StreetId", DefaultValue = "")]
    public static string Address_StreetId { get; set; }

    [MauiSetting(Name = "Address_HouseId", DefaultValue = "")]
    public static string Address_HouseId { get; set; }

    /// <summary>
    /// An empty string means no flat is stored. MainViewModel then selects the first account
    /// instead of matching by AddressId.
    /// </summary>
    [MauiSetting(Name = "Address_FlatId", DefaultValue = "")]
    public static string Address_FlatId { get; set; }

    [MauiSetting(Name = "Address_FlatIdForPaymentWOReg", DefaultValue = "")]
    public static string Address_FlatIdForPaymentWOReg { get; set; }

    [MauiSetting(Name = "Address_UkName", DefaultValue = "")]
    public static string Address_UkName { get; set; }

    [MauiSetting(Name = "Address_CurrentAddress", DefaultValue = "")]
    public static string Address_CurrentAddress { get; set; }

    [MauiSetting(Name = "Address_CurrentCity", DefaultValue = "")]
    public static string Address_CurrentCity { get; set; }

    [MauiSetting(Name = "Address_CurrentFlsk", DefaultValue = "")]
    public static string Address_CurrentFlsk { get; set; }

    [MauiSetting(Name = "Address_CurrentLsk", DefaultValue = "")]
    public static string Address_CurrentLsk { get; set; }

    [MauiSetting(Name = "Address_IsAddressChanged", DefaultValue = false)]
    public static bool Address_IsAddressChanged { get; set; }

    [MauiSetting(Name = "App_Theme", DefaultValue = "Deep")]
    public static string App_Theme { get; set; }

    [MauiSetting(Name = "App_IsCountersButtonsVisible", DefaultValue = default(bool))]
    public static bool App_IsCountersButtonsVisible { get; set; }

    [MauiSetting(Name = "App_PopupWidth", DefaultValue = null)]
    public static double App_PopupWidth { get; set; }

    [MauiSetting(Name = "App_IsAddNewAddress", DefaultValue = default(bool))]
    public static bool App_IsAddNewAddress { get; set; }

    /// <summary>
    /// MainViewModel sets this to true and saves it after the server accepts an address deletion.
    /// </summary>
    [MauiSetting(Name = "App_IsDeleting", DefaultValue = default(bool))]
    public static bool App_IsDeleting { get; set; }

    [MauiSetting(Name = "App_NewAddress", DefaultValue = "")]
    public static string App_NewAddress { get; set; }

    [MauiSetting(Name = "App_RestService", DefaultValue = null)]
    public static IRestService App_RestService { get; set; }
}
