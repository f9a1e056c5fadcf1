/*
 * Declares DelegateInvalidPath, a delegate type for methods taking no arguments and returning
 * nothing.
 */
using System.Security.Cryptography;


namespace GARRALIA.SharedClasses.Helpers
{
    public delegate void DelegateInvalidPath();

}
