/*
 * A parking-fee list cell that raises OnFeePayRequested with its bound fee when the pay area is
 * tapped, unless the fee is already settled.
 */
using System;

using Xamarin.Forms;

using DorvaTia.Extras.Model.Interfaces;
using DorvaTia.Extras.Settings;

namespace DorvaTia.Extras.CustomViews
{
    public partial class CTParkFineListItem : ViewCell
    {
        public event EventHandler<ICTParkFee> OnFeePayRequested;

        public CTParkFineListItem()
        {
            InitializeComponent();

            // Only non-Android platforms get the vertical 5-unit margin.
            if (!InstanceHolder.PlatformSpecifics.IsDroid) {
                this.outerGrid.Margin = new Thickness(0, 5, 0, 5);
            }
        }

        void payViewBoxTapped(object sender, EventArgs e)
        {
            var ctPark = this.BindingContext as ICTParkFee;

            // Fees whose IsAllOk is true ignore taps.
            if (ctPark.IsAllOk) {
                return;
            }

            // Raised only when a handler is attached.
            if (OnFeePayRequested != null) {
                OnFeePayRequested(this, ctPark);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The row height is reset to 40 each time the cell appears.
            payOrNotPayTheQuestionIs.Height = 40;
        }

    }
}
