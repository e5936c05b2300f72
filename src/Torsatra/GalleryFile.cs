using UnityEngine;

namespace Torsatra
{
    public class GalleryFile
    {
        public string projectName;
        public Texture2D projectTexture;
        public string texturePath;
    }
}
