using System;
using UnityEngine.Events;

namespace Torsatra
{
    [Serializable]
    public class CreateProjectEvent : UnityEvent<GalleryFile>
    {
    }
}
