using System.Security.Cryptography;
using Microsoft.Office.Interop.Word;


namespace GARRALIA.SharedClasses.Helpers
{
    public delegate void DelegateInvalidPath();

}
