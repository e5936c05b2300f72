using System;

namespace Torsatra.Pixabay
{
    public interface IEnterKeyDialogView
    {
        Action<string> OnDefineButtonClickDelegate { set; }
        void SetApiKey(string apiKey);
    }
}
