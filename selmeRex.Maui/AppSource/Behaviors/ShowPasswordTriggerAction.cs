using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace selmeRex.Maui.AppSource.Behaviors
{
    /// <summary>
    /// Показывает или скрывает пароль по нажатию кнопки. Поле пароля привязывает IsPassword
    /// к <see cref="HidePassword"/>, а иконка кнопки меняется на <see cref="ShowIcon"/> или
    /// <see cref="HideIcon"/>.
    /// </summary>
    public class ShowPasswordTriggerAction : TriggerAction<VisualElement>, INotifyPropertyChanged
    {
        private bool hidePassword = true;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Иконка, когда пароль виден (нажатие скроет его).
        /// </summary>
        public string ShowIcon { get; set; }

        /// <summary>
        /// Иконка, когда пароль скрыт (нажатие покажет его).
        /// </summary>
        public string HideIcon { get; set; }

        /// <summary>
        /// Скрыт ли пароль. По умолчанию true.
        /// </summary>
        public bool HidePassword
        {
            get => hidePassword;
            set
            {
                if (hidePassword == value)
                {
                    return;
                }
                hidePassword = value;
                OnPropertyChanged();
            }
        }

        protected override void Invoke(VisualElement sender)
        {
            HidePassword = !HidePassword;

            var iconName = HidePassword ? HideIcon : ShowIcon;
            if (string.IsNullOrEmpty(iconName))
            {
                return;
            }

            // Иконка — содержимое кнопки; у неё меняется свойство Source.
            var icon = sender is IContentView contentView
                ? contentView.Content as BindableObject
                : (sender as IVisualTreeElement)?.GetVisualChildren().OfType<BindableObject>().FirstOrDefault();

            if (icon is Image image)
            {
                image.Source = iconName;
            }
            else
            {
                icon?.GetType().GetProperty("Source")?.SetValue(icon, ImageSource.FromFile(iconName));
            }
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
