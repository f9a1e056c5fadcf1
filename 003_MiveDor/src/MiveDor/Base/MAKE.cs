/*
 * Declares a public enumeration of make kinds, including an UNKNOWN member.
 */
using System.Data.SQLite;

namespace MiveDor.Base
{
    public enum MAKE { MK1, MK2, UNKNOWN }
}
