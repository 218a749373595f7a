namespace selmeRex.Core.AppSource.AppFonts;

/// <summary>
/// Класс для работы со спец. шрифтами (FontAwesome и MaterialDesignsVariabl)
/// </summary>

public partial class FontIcon
{
}
