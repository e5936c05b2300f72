using System;

namespace Torsatra.Pixabay
{
    public interface ICellContextOption
    {
        void Set(string optionName, Action callback);
    }
}
