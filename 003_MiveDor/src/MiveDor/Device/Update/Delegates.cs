/*
 * Declares callbacks for reporting progress text, progress bar setup and position, thread
 * completion, and status bar text.
 */
using System;


namespace MiveDor.Device.Update
{
    public delegate void DelegateProcessInfo(String s);
    public delegate void DelegateUpdateProgressBar(Int32 value);
    public delegate void DelegateSetupProgressBar(Int32 min, Int32 max, Int32 value);
    public delegate void DelegateThreadFinished();
    public delegate void DelegateStatusBarText(String s);
}
