/*
 * Carries a process's input, the requested and deferred updates, and its output list between the
 * caller and the process; it does nothing with them itself.
 */
using System;
using System.Collections;
using Tvsu.Beans;

namespace Tvsu.Engine.Process
{
    /// <summary>
    /// What a process is asked to do and what it answers.
    /// </summary>
    public class Session
    {
        private Update[] updateRequest;
        private Update[] deferredUpdates;
        /// <summary>
        /// An untyped list, which stays null until a process or its caller sets one.
        /// </summary>
        private ArrayList updateResponse;

        public Session()
        {
        }

        public Update[] UpdateRequest
        {
            get { return updateRequest; }
            set { updateRequest = value; }
        }

        public Update[] DeferredUpdates
        {
            get { return deferredUpdates; }
            set { deferredUpdates = value; }
        }

        public ArrayList UpdateResponse
        {
            get { return updateResponse; }
            set { updateResponse = value; }
        }
    }
}
