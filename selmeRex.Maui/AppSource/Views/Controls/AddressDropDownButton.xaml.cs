/*
 * Shows a tappable frame whose label holds either the chosen address item's text or, while nothing
 * is chosen, the placeholder. A tap runs the bound command and then raises OpenPickerEvent.
 * Setting IsDisplayPickerControl to true opens an address picker popup for the current
 * AddressType, stores any choice in CurrentItem (whose change handler refreshes the label) and
 * then resets the flag to false.
 */
using selmeRex.Core.Models;
using System.Windows.Input;

namespace selmeRex.Maui.AppSource.Views.Controls;

public partial class AddressDropDownButton : Frame
{
    /// <summary>
    /// Must be set before CurrentItem changes and must name a public property of the item's runtime
    /// type, because the change handler reads that property by reflection; if it is blank, the
    /// label is not updated.
    /// </summary>
    public string DisplayMember { get; set; }


    public AddressDropDownButton()
    {
        InitializeComponent();
    }


    #region CurrentItem Property

    public static readonly BindableProperty CurrentItemProperty =
       BindableProperty.Create(
           nameof(CurrentItem),
           typeof(object),
           typeof(AddressDropDownButton),
           default,
           BindingMode.TwoWay,
           propertyChanged: CurrentItemPropertyChanged);

    private static void CurrentItemPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        AddressDropDownButton controls = (AddressDropDownButton)bindable;

        // A null item is skipped, so clearing CurrentItem leaves the previous text on the label
        // rather than restoring the placeholder.
        if (newValue is not null && !string.IsNullOrWhiteSpace(controls.DisplayMember))
        {
            // Reads the property named by DisplayMember from the item's runtime type and shows its
            // ToString result.
            controls.lblDropDown.Text = newValue.GetType().GetProperty(controls.DisplayMember).GetValue(newValue).ToString();
        }
    }

    public object CurrentItem
    {
        get { return GetValue(CurrentItemProperty); }
        set { SetValue(CurrentItemProperty, value); }
    }

    #endregion


    #region Placeholder Property

    public static readonly BindableProperty PlaceholderProperty =
        BindableProperty.Create(
            nameof(Placeholder),
            typeof(string),
            typeof(AddressDropDownButton),
            default,
            BindingMode.OneWay,
            propertyChanged: PlaceholderPropertyChanged);

    private static void PlaceholderPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        AddressDropDownButton controls = (AddressDropDownButton)bindable;

        // The placeholder only fills the label while no item is chosen, so changing it after a
        // selection keeps the item's text.
        if (controls.CurrentItem is null && newValue is not null)
        {
            controls.lblDropDown.Text = newValue.ToString();
        }
    }

    public string Placeholder
    {
        get { return (string)GetValue(PlaceholderProperty); }
        set { SetValue(PlaceholderProperty, value); }
    }

    #endregion


    #region AddressType Property

    /// <summary>
    /// Its value is handed to the picker view when the popup opens, so it decides which addresses
    /// are offered.
    /// </summary>
    public static readonly BindableProperty AddressTypeProperty =
        BindableProperty.Create(
            nameof(AddressType),
            typeof(AddressType),
            typeof(AddressDropDownButton),
            defaultValue: default(AddressType),
            BindingMode.OneWayToSource);

    public AddressType AddressType
    {
        get { return (AddressType)GetValue(AddressTypeProperty); }
        set { SetValue(AddressTypeProperty, value); }
    }

    #endregion


    #region OpenPickerEvent

    public event EventHandler<EventArgs> OpenPickerEvent;

    #endregion


    #region OpenPickerCommand

    public static readonly BindableProperty OpenPickerCommandProperty =
        BindableProperty.Create(
            nameof(OpenPickerCommand),
            typeof(ICommand),
            typeof(AddressDropDownButton),
            defaultValue: default,
            defaultBindingMode: BindingMode.TwoWay
            );

    public ICommand OpenPickerCommand
    {
        get { return (ICommand)GetValue(OpenPickerCommandProperty); }
        set { SetValue(OpenPickerCommandProperty, value); }
    }

    #endregion


    #region IsDisplayPickerControl Property

    public static readonly BindableProperty IsDisplayPickerControlProperty =
        BindableProperty.Create(
            nameof(IsDisplayPickerControl),
            typeof(bool),
            typeof(AddressDropDownButton),
            defaultValue: default,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: IsDisplayPickerControlPropertyChanged);

    private static async void IsDisplayPickerControlPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        AddressDropDownButton controls = (AddressDropDownButton)bindable;

        // Only a change to true opens the popup; the reset to false below re-enters this handler
        // but does nothing.
        if (newValue is not null && (bool)newValue)
        {
            // The handler is async void, so whoever set the flag does not wait for the popup to
            // close.
            var choice = await MauiPopup.PopupAction.DisplayPopup<object>(new AddressPickerControlView(controls.AddressType));

            // A null result leaves CurrentItem and the label unchanged.
            if (choice is not null)
            {
                controls.CurrentItem = choice;
            }

            // Property-changed callbacks fire only when the value differs, so without this reset a
            // second true would not reopen the picker; the TwoWay binding also pushes false back
            // to the source.
            controls.IsDisplayPickerControl = false;
        }
    }

    public bool IsDisplayPickerControl
    {
        get { return (bool)GetValue(IsDisplayPickerControlProperty); }
        set { SetValue(IsDisplayPickerControlProperty, value); }
    }

    #endregion


    #region Methods

    private void OpenPickerControl(object sender, TappedEventArgs e)
    {
        // Runs the command with a null parameter first, then raises the event with the tap's own
        // sender and arguments.
        OpenPickerCommand?.Execute(default);
        OpenPickerEvent?.Invoke(sender, e);
    }

    #endregion
}
