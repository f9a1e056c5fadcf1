/*
 * Declares callbacks for passing text messages and update-check results.
 */
using System;

namespace MiveDor
{
    public delegate void DelegateMessage(String message);
    public delegate void CheckUpdateStatus(DumpForm.UpdateCheck updateCheck);
}
