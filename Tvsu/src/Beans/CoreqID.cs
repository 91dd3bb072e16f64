/*
 * Empty serializable type with no state and only a parameterless constructor.
 */
using System;

namespace Tvsu.Beans
{
    [Serializable]
    public class CoreqID
    {
        public CoreqID()
        {
        }
    }
}
