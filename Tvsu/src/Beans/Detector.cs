using System;

namespace Tvsu.Beans
{
    /// <summary>
    /// What the detection found for an update: the updates it must be installed with.
    /// </summary>
    public class Detector
    {
        private Update[] coreqUpdates;

        public Detector()
        {
        }

        /// <summary>
        /// Null when the update has no coreqs.
        /// </summary>
        public Update[] CoreqUpdates
        {
            get { return coreqUpdates; }
            set { coreqUpdates = value; }
        }
    }
}
