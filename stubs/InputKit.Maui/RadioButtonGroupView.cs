// Stand-in for the InputKit.Maui package, used because no registry here serves it.
// RadioButtonGroupView: a StackLayout whose RadioButtons, at any depth, form one group: at most
// one of them is checked.
namespace InputKit.Shared.Controls;

public class RadioButtonGroupView : StackLayout
{
    /// <summary>
    /// Unchecks every RadioButton of the group except the given one.
    /// </summary>
    internal void Select(RadioButton selected)
    {
        foreach (var radioButton in RadioButtons(this))
            if (radioButton != selected)
                radioButton.IsChecked = false;
    }

    static IEnumerable<RadioButton> RadioButtons(IVisualTreeElement element)
    {
        foreach (var child in element.GetVisualChildren())
        {
            if (child is RadioButton radioButton)
                yield return radioButton;
            else
                foreach (var nested in RadioButtons(child))
                    yield return nested;
        }
    }
}
