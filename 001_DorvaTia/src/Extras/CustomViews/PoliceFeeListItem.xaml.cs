/*
 * A list cell showing one police fee that raises events when its video image or pay area is
 * tapped, passing along the fee it is bound to.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DorvaTia.Extras.Model.Interfaces;
using DorvaTia.Extras.Settings;

namespace DorvaTia.Extras.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PoliceFeeListItem : ViewCell
    {
        public event EventHandler<IPoliceFee> OnFeePayRequested;
        public event EventHandler<IPoliceFee> OnVideoImgClicked;

        public PoliceFeeListItem()
        {
            InitializeComponent();
            // Platforms other than Android get 5 units of vertical margin around the outer grid.
            if (!InstanceHolder.PlatformSpecifics.IsDroid)
            {
                outerGrid.Margin = new Thickness(0, 5, 0, 5);
            }

            videoBtn.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(()=>{ 
                    // The fee is read from BindingContext at tap time, so a context that isn't an
                    // IPoliceFee sends null.
                    OnVideoImgClicked?.Invoke(this, BindingContext as IPoliceFee);
                })
            });
        }

        void payViewBoxTapped(object sender, EventArgs e)
        {
            var fee = (this.BindingContext as IPoliceFee);
            // A paid fee raises no pay request.
            if (fee.IsPaid) return;

             OnFeePayRequested?.Invoke(this, fee);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The pay area's height is reset to 40 each time the cell appears.
            payOrNotPayTheQuestionIs.HeightRequest = 40;
        }
    }
}
