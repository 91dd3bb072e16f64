using System;
using System.Collections;
using Tvsu.Beans;

namespace Tvsu.Coreq
{
    /// <summary>
    /// Puts every update's coreqs that are in the list before it; the other updates keep their
    /// order. A coreq that is not in the list is left out, and a coreq loop is broken where it
    /// closes.
    /// </summary>
    public class OrderOfInstallProcessor : CoreqEngine
    {
        public override Update[] ProcessUpdates(Update[] updates)
        {
            ArrayList ordered = new ArrayList();
            ArrayList visiting = new ArrayList();
            foreach (Update update in updates)
            {
                Place(update, updates, ordered, visiting);
            }
            return (Update[])ordered.ToArray(typeof(Update));
        }

        private void Place(Update update, Update[] updates, ArrayList ordered, ArrayList visiting)
        {
            if (ordered.Contains(update) || visiting.Contains(update))
            {
                return;
            }
            visiting.Add(update);
            if (update.Detector != null && update.Detector.CoreqUpdates != null)
            {
                foreach (Update coreq in update.Detector.CoreqUpdates)
                {
                    if (Array.IndexOf(updates, coreq) >= 0)
                    {
                        Place(coreq, updates, ordered, visiting);
                    }
                }
            }
            ordered.Add(update);
        }
    }
}
