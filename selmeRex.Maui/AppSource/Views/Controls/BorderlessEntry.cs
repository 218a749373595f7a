/*
 * Subclasses the MAUI Entry control, declaring only an empty constructor.
 */
using Microsoft.Maui.Controls;

namespace selmeRex.Maui.AppSource.Views.Controls
{
    public class BorderlessEntry : Entry
    {
        public BorderlessEntry()
        {


        }


    }
}
