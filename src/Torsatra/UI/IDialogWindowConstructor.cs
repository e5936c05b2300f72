using System;

namespace Torsatra.UI
{
    public interface IDialogWindowConstructor
    {
        IDialogWindowConstructor SetTitle(string text);
        IDialogWindowConstructor SetMessage(string text);
        IDisposable Show();
    }
}
