using System;

namespace Tvsu.Beans
{
    /// <summary>
    /// PRELOAD packages are installed from ServerURL as they are; DOWNLOADED packages from the
    /// files downloaded into LocalPath.
    /// </summary>
    public enum RepositoryTypes
    {
        PRELOAD,
        DOWNLOADED
    }
}
