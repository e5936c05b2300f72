using System.Collections.Generic;

namespace Torsatra.Pixabay
{
    public interface ICellData
    {
        int Id { get; }
        int ThumbnailWidth { get; }
        int ThumbnailHeight { get; }
        string ThumbnailUrl { get; }
        IList<IDownloadData> DownloadData { get; }
    }
}
