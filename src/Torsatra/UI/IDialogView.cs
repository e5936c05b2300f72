using System;

namespace Torsatra.UI
{
    public interface IDialogView : IDisposable
    {
        Action OnFirstButtonClickDelegate { set; }
        Action OnSecondButtonClickDelegate { set; }
        void SetTitle(string text);
        void SetMessage(string text);
        void SetFirstButton(string text);
        void SetSecondButton(string text);
        void ShowWindow();
    }
}
