/*
 * Declares callbacks for setting up and advancing a progress bar.
 */
using System;


namespace MiveDor.Update
{
    public delegate void DelegateUpdateProgressBar(Int32 value);
    public delegate void DelegateSetupProgressBar(Int32 min, Int32 max, Int32 value);
}
