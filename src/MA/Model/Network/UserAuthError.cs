using MA.Utility;
using System.Net.Sockets;
using MA.Model.Network;


namespace MA.Model.Network
{
	/// <summary>
	/// Values follow declaration order from zero, so UserAuthErrorNoError is the default for an
	/// unset field.
	/// </summary>
	public enum UserAuthError { 
        UserAuthErrorNoError,           //no error 
        UserAuthErrorGeneric,           //generic error
        UserAuthErrorNotExistant,       //the user does not exist
        UserAuthErrorPasswordNotValid,  //the password is not correct
        UserAuthErrorAccountExpired,    //the account is expired
        UserAuthErrorAccountFull        //the account is full
    };
}
