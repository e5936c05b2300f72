using System;

namespace Torsatra.UI
{
    public interface ITwoButtonDialogWindowBuilder : IDialogWindowConstructor
    {
        ITwoButtonDialogWindowBuilder SetButtonData(int index, string name, Action action);
    }
}
