using System;

namespace Tvsu.Util
{
    /// <summary>
    /// An update as the screens list it.
    /// </summary>
    public class UpdateDetails
    {
    }
}
