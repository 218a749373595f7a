/*
 * Shows a popup where the user edits a meter reading, either by typing it or by stepping it with
 * buttons, and hands the result back to the caller when it closes. The constructor copies the
 * counter's formatted reading into both the editable Counter and a kept original, then binds the
 * popup to itself. The step buttons rewrite the entry text in a fixed format of six integer digits
 * and three decimals. Saving closes with Counter, or with the original if the entry is empty.
 * Cancelling closes with the original.
 */
namespace selmeRex.Maui.AppSource.Views.Controls;

/// <summary>
/// Окно ввода показаний счетчика
/// </summary>
public partial class ChangeCounterReadingsPopup : CommunityToolkit.Maui.Views.Popup
{
    /// <summary>
    /// Счетчик
    /// </summary>
    public Core.Models.CounterModel CounterModel
    {
        get;
        set;
    }

    /// <summary>
    /// Значения счетчика
    /// </summary>
    public double Counter { get; set; }

    /// <summary>
    /// Reading at the moment the popup opened. It is assigned only in the constructor and is the
    /// fallback for empty input, unparsable input and cancel.
    /// </summary>
    private double oldCounter;

    /// <summary>
    /// Окно ввода показаний счетчика
    /// </summary>
    /// <param name="width">Ширина</param>
    /// <param name="counterModel">Счетчик</param>
    public ChangeCounterReadingsPopup(double width, Core.Models.CounterModel counterModel)
    {
        InitializeComponent();
        CounterModel = counterModel;
        Counter = counterModel.Counter_Format;
        oldCounter = counterModel.Counter_Format;
        // Bindings in the markup resolve against this popup's own properties.
        BindingContext = this;
        rootGrid.WidthRequest = width;
    }

    // Увеличить на
    private void ConsButtonClicked(object sender, System.EventArgs e)
    {
        // Пустое или нечисловое поле считается прежними показаниями, как и при сохранении
        if (!double.TryParse(ChangeCounterReadingsEntry.Text, out _))
            ChangeCounterReadingsEntry.Text = string.Format("{0:000000.000}", oldCounter);
        // ClassId - строка с числом, на которое необходимо увеличить показания счетчика
        switch ((sender as Button).ClassId.ToString())
        {
            case "+100":
                // The format pads to six integer digits with three decimals, so 123.4 plus 100
                // shows 000223.400.
                ChangeCounterReadingsEntry.Text = string.Format("{0:000000.000}", Convert.ToDouble(ChangeCounterReadingsEntry.Text) + 100);
                break;
            case "+10":
                ChangeCounterReadingsEntry.Text = string.Format("{0:000000.000}", Convert.ToDouble(ChangeCounterReadingsEntry.Text) + 10);
                break;
            case "+1":
                ChangeCounterReadingsEntry.Text = string.Format("{0:000000.000}", Convert.ToDouble(ChangeCounterReadingsEntry.Text) + 1);
                break;
            case "+0.1":
                ChangeCounterReadingsEntry.Text = string.Format("{0:000000.000}", Convert.ToDouble(ChangeCounterReadingsEntry.Text) + 0.1);
                break;
            case "-100":
                // Subtraction has no lower limit, so 50 minus 100 shows -000050.000.
                ChangeCounterReadingsEntry.Text = string.Format("{0:000000.000}", Convert.ToDouble(ChangeCounterReadingsEntry.Text) - 100);
                break;
            case "-10":
                ChangeCounterReadingsEntry.Text = string.Format("{0:000000.000}", Convert.ToDouble(ChangeCounterReadingsEntry.Text) - 10);
                break;
            case "-1":
                ChangeCounterReadingsEntry.Text = string.Format("{0:000000.000}", Convert.ToDouble(ChangeCounterReadingsEntry.Text) - 1);
                break;
            case "-0.1":
                ChangeCounterReadingsEntry.Text = string.Format("{0:000000.000}", Convert.ToDouble(ChangeCounterReadingsEntry.Text) - 0.1);
                break;
        }
    }

    // Сохранить
    private async void AcceptButtonClicked(object sender, System.EventArgs e)
    {
        // Only an exactly empty entry falls back to the opening reading. Otherwise the current
        // value of Counter is returned.
        if (ChangeCounterReadingsEntry.Text == "")
        {
            Counter = oldCounter;
        }
        await CloseAsync(Counter);
    }

    // Отменить
    private async void AbordButtonClicked(object sender, System.EventArgs e)
    {
        // Cancel returns the opening reading whatever was edited, so the caller gets the value
        // back unchanged.
        await CloseAsync(oldCounter);
    }
}
