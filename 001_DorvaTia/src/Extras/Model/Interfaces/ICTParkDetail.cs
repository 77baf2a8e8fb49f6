/*
 * Internal read-only contract for one parking record as displayed. All members are strings except
 * the amount to pay (a double), a paid flag and a color tied to how critical the record is.
 */
using System;
using Xamarin.Forms;

namespace DorvaTia.Extras.Model.Interfaces
{
    interface ICtParkDetail
    {
        string IQvitariNumber { get; }
        string IMigebisTarigi { get; }
        string IStatus { get; }
        string IDaysLeft { get; }
        string IEvakuirebuli { get; }
        string IParkingi { get; }
        string IQucha { get; }
        string ISaxlNomeri { get; }
        string ILokacia { get; }
        string IMwarmoebeli { get; }
        string IKomentrari { get; }
        string IDargveva { get; }
        string IJarima { get; }
        string IMuxli { get; }
        string IMiwodebisForma { get; }
        Double IAmountToPay { get; }
        bool IIsPaid { get; }
        Color ICriticalColor { get; }
    }
}
