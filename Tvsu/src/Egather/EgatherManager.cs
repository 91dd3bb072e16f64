using System;

namespace Tvsu.Egather
{
    /// <summary>
    /// Keeps the last inventory report, so that checks in a row read the system once.
    /// </summary>
    public class EgatherManager
    {
        private static EgatherParser egather = null;

        /// <summary>
        /// Runs the complete inventory when no report is cached.
        /// </summary>
        public static EgatherParser Egather
        {
            get
            {
                if (egather == null)
                {
                    egather = new EgatherExecutor().ExecuteEgatherComplete();
                }
                return egather;
            }
        }

        /// <summary>
        /// Drops the cached report, so the next read runs the inventory again.
        /// </summary>
        public static void InvalidateEgather()
        {
            egather = null;
        }
    }
}
