using System.Collections.Generic;
using Microsoft.Maui.Controls;
using selmeRex.Core.Models;

namespace selmeRex.Maui.AppSource.Views.Controls;

/// <summary>
/// Оформление лицевого счёта для типа иллюстрации (время года и время суток).
/// </summary>
public class LskViewConfig
{
    /// <summary>
    /// Имена файлов иллюстраций по типу иллюстрации.
    /// </summary>
    private static readonly Dictionary<IllustrationConditionType, string> FlattenedFileNames = new()
    {
        [IllustrationConditionType.SpringDay] = "illustration_spring_day.png",
        [IllustrationConditionType.SpringNight] = "illustration_spring_night.png",
        [IllustrationConditionType.SummerDay] = "illustration_summer_day.png",
        [IllustrationConditionType.SummerNight] = "illustration_summer_night.png",
        [IllustrationConditionType.AutumnDay] = "illustration_autumn_day.png",
        [IllustrationConditionType.AutumnNight] = "illustration_autumn_night.png",
        [IllustrationConditionType.WinterDay] = "illustration_winter_day.png",
        [IllustrationConditionType.WinterNight] = "illustration_winter_night.png",
    };

    /// <summary>
    /// Иллюстрация одним изображением.
    /// </summary>
    public ImageSource Flattened { get; }

    private LskViewConfig(string flattenedFileName)
    {
        Flattened = ImageSource.FromFile(flattenedFileName);
    }

    /// <summary>
    /// Возвращает оформление для типа иллюстрации.
    /// </summary>
    /// <param name="type"> тип иллюстрации </param>
    /// <returns> оформление лицевого счёта </returns>
    public static LskViewConfig GetLskViewConfig(IllustrationConditionType type)
    {
        if (!FlattenedFileNames.TryGetValue(type, out var fileName))
        {
            fileName = FlattenedFileNames[IllustrationConditionType.SpringDay];
        }

        return new LskViewConfig(fileName);
    }
}
