/*
 * An application exception base class and two subclasses whose Message getters return fixed
 * Georgian texts. Extensions.DisplayException shows these texts to the user.
 */
using System;
using Xamarin.Forms;

namespace DorvaTia.WebClient
{
    public class LanroZoException : Exception
    {
        public LanroZoException() : base()
        {

        }
        /// <summary>
        /// Plain LanroZoException instances keep the caller's message, and DisplayException shows
        /// it unchanged.
        /// </summary>
        public LanroZoException(string message) : base(message)
        {

        }

    } 

    public class NoInternetException : LanroZoException
    {
        /// <summary>
        /// Because the getter is overridden, the text is fixed whatever the base constructor
        /// received.
        /// </summary>
        public override string Message { get => "არ არის კავშირი ინტერნეტთან"; }

        public NoInternetException() : base()
        {           
        }
    }

    public class DriverDefaultException : LanroZoException
    {
        public override string Message { get => "მოხდა შეცდომა, სცადეთ მოგვიანებით"; }

        public DriverDefaultException() : base()
        {
        }
    }

}
