/*
 * Chooses the web page address to show for the requested policy mode and exposes it as an
 * observable Url property that a view can bind to.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using selmeRex.Core.Interfaces.Services;
using selmeRex.Core.Interfaces.ViewModels;
using selmeRex.Core.Models;

namespace selmeRex.Maui.AppSource.ViewModels
{
    public partial class PolicyViewModel : ObservableObject
    {
        /// <summary>
        /// The toolkit generates the public Url property, with change notification, from this
        /// field.
        /// </summary>
        [ObservableProperty]
        string url;
        public PolicyViewModel(PolicyMode policyMode)
        {
            // Any other mode leaves Url null.
            switch (policyMode)
            {
                case PolicyMode.PrivacyPolicy:
                    Url = "https://www.utility-portal.example/info/org/politics.htm";
                    break;
                case PolicyMode.ContractOffer:
                    Url = "https://www.utility-portal.example/info/org/agreement.htm";
                    break;
            }
        }
    }
}
