using System;

namespace Torsatra.UI
{
    public interface IOneDialogButtonDialogMessageBuilder : IDialogWindowConstructor
    {
        IOneDialogButtonDialogMessageBuilder SetButtonData(string name, Action action);
    }
}
